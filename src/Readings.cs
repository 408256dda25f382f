using System;

namespace DalveVo
   {
   /// <summary>
   /// A circular buffer of fixed 12-byte timestamped readings. Unlike LogEntries, a write when full
   /// overwrites the slot at the write index and keeps the length at capacity.
   /// </summary>
   class Readings
   {
   public const int RdngLen = 12;

   int      iMaxRdngs;       // maximum size of list - constant - specify in constructor
   int      iListLen;        // current length of list
   int      iWrIdx, iRdIdx;  // circular buffer - write index and read index
   byte[,]  barrRdngs;       // array to hold a list of subsequent readings

   public Readings(int iNumRdngs)  // constructor
      {
      if (barrRdngs != null)
         barrRdngs = null;

      iMaxRdngs = iNumRdngs;
      barrRdngs = new byte[iNumRdngs, RdngLen];
      iWrIdx    = 0;
      iRdIdx    = 0;
      iListLen  = 0;
      }

   public void Clear()
      {
      for (int i=0; i < iMaxRdngs; i++)
         for (int j=0; j < RdngLen; j++)
            barrRdngs[i,j] = 0;

      iWrIdx    = 0;
      iRdIdx    = 0;
      iListLen  = 0;
      }


   //  Write method - receives an array containing a timestamped reading of length (RdngLen),
   //  returns a bool - false if the input array is too short
   public bool Write(byte[] barrRdng)     
      {
      // Only the first RdngLen bytes are copied, so longer arrays are accepted.
      if (barrRdng.Length < RdngLen)
      {
      System.Diagnostics.Debug.WriteLine("barrRdng.Length < RdngLen");
      return false;
      }

      int i;
      for (i=0; i < RdngLen; i++) // Copy the input reading into the array
         barrRdngs[iWrIdx,i] = barrRdng[i];

      if (++iWrIdx == iMaxRdngs)  // Increment the write index
         iWrIdx = 0;

      if (iListLen < iMaxRdngs)  // Increment the list length if not full already
         iListLen++;
      // The trace prints bytes 8, 9 and 10 of the reading as a time.
      System.Diagnostics.Debug.WriteLine(String.Format("WRITE list len: {0} idx: {1} {2:D2}:{3:D2}:{4:D2}", iListLen, iWrIdx, barrRdng[8], barrRdng[9], barrRdng[10]));

      return true;
      }

   // Read method - receives a byte array of size readings, returns a bool indicating whether
   // it found a reading that it loaded into the array to pass back 
   public bool Read(ref byte[] barrRdng)                  
      {
      bool  bReadSuccess = false;

      // The caller's array must hold at least RdngLen bytes. Only those bytes are filled; extra
      // bytes are left as they were.
      if (barrRdng.Length < RdngLen)
         return false;

      if (iListLen > 0)  // If we have readings left, read the next one
      {
         if( iListLen == iMaxRdngs)  // If the list is completely full, a new reading
           {                         // overwrote the oldest reading and we point to the oldest one left
           // When full, the oldest reading is the one the next write overwrites. For example,
           // capacity 4 with iWrIdx 3 gives iRdIdx 3.
           iRdIdx = iWrIdx;
           }
         iListLen--;

         int i;
         for (i=0; i < RdngLen; i++)
            barrRdng[i] = barrRdngs[iRdIdx,i];
         if (++iRdIdx == iMaxRdngs)
            iRdIdx = 0;

      System.Diagnostics.Debug.WriteLine(String.Format("READ list len: {0} idx: {1} {2:D2}:{3:D2}:{4:D2}", iListLen, iRdIdx, barrRdng[8], barrRdng[9], barrRdng[10]));
         bReadSuccess = true;
      }
      else              // Else reading list is empty
         System.Diagnostics.Debug.WriteLine("READ list empty");

      return bReadSuccess;
      }

   }
}
