/*
 * Keeps a three-byte date (year, month, day) behind a one-slot semaphore so that SetDate and
 * GetDate never interleave. Each call waits up to SemWaitMs for the lock, then returns false and
 * writes a debug message if the wait times out.
 */
using System.Threading;
using System.Diagnostics;

namespace DalveVo
{
  /// <summary>
  /// Synchronized access to TP's internal clock's date
  /// </summary>
  class TL3Date
  {
    private SemaphoreSlim msemDate = null;
    private byte[] mbarrDate;
    private const int SemWaitMs = 100;

    public TL3Date()
    {
      msemDate = new SemaphoreSlim(1);
      // Reads as all zeros until the first successful SetDate.
      mbarrDate = new byte[3];
    }
    ~TL3Date()
    {
      msemDate.Dispose();
      mbarrDate = null;
    }

    public bool SetDate(byte[] barrDate)
    {
      bool bSuccess = false;

      // barrDate needs at least three bytes. A date equal to the stored one returns true without
      // taking the semaphore.
      if ((barrDate[0]==mbarrDate[0]) && (barrDate[1]==mbarrDate[1]) &&
          (barrDate[2]==mbarrDate[2]))
      {
        bSuccess = true;
      }
      else
      {
        if (msemDate.Wait(SemWaitMs))
        {
          mbarrDate[0] = barrDate[0];
          mbarrDate[1] = barrDate[1];
          mbarrDate[2] = barrDate[2];
          bSuccess = true;
          msemDate.Release();
        }
        else
        {
          Debug.WriteLine("ERROR: msemDate in SetDate");
        }
      }

      return bSuccess;
    }

    /// <summary>
    /// On timeout the ref arguments keep their incoming values.
    /// </summary>
    public bool GetDate(ref byte bYear, ref byte bMonth, ref byte bDay)
    {
      bool bSuccess = false;

      if (msemDate.Wait(SemWaitMs))
      {
        bYear  = mbarrDate[0];
        bMonth = mbarrDate[1];
        bDay   = mbarrDate[2];
        bSuccess = true;
        msemDate.Release();
      }
      else
      {
        Debug.WriteLine("ERROR: msemDate in GetDate");
      }

      return bSuccess;
    }
  }
}
