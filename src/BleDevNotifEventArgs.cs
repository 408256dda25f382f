using System;

namespace DalveVo
{
  /// <summary>
  /// BLE device notification
  /// </summary>
  public class BleDevNotifEventArgs : EventArgs
  {
    private byte[] mbarrRdng;

    /// <summary>
    /// BLE device notification
    /// </summary>
    /// <param name="barrRdng">Notification data</param>
    public BleDevNotifEventArgs(byte[] barrRdng)
    {
      // Copies the notification into a private array, so later changes to the caller's buffer do
      // not affect it.
      mbarrRdng = new byte[barrRdng.Length];
      for (int i=0; i<barrRdng.Length; i++)
        mbarrRdng[i] = barrRdng[i];
    }

    /// <summary>
    /// Get notification data
    /// </summary>
    /// <param name="barrRdng">Reference to buffer to contain notif data</param>
    public int GetRdng(byte[] barrRdng)
    {
      int len = barrRdng.Length;
      for (int i=0; i<mbarrRdng.Length; i++)
      {
        if (i < len)
          barrRdng[i] = mbarrRdng[i];
      }
      return Math.Min(len, mbarrRdng.Length);
    }
  }
}
