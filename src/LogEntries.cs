namespace DalveVo
   {
   /// <summary>
   /// A fixed-capacity FIFO of log lines in a circular array. When full, new entries are dropped
   /// rather than overwriting old ones.
   /// </summary>
   class LogEntries
   {
   int      iMaxRdngs;       // maximum size of list - constant - specify in constructor
   int      iListLen;        // current length of list
   int      iWrIdx, iRdIdx;  // circular buffer - write index and read index
   string[] strarrEntries;   // array to hold a list of subsequent readings

   public LogEntries(int iNumRdngs)  // constructor
      {
      if (strarrEntries != null)
         strarrEntries = null;

      iMaxRdngs     = iNumRdngs;
      strarrEntries = new string[iNumRdngs];
      iWrIdx        = 0;
      iRdIdx        = 0;
      iListLen      = 0;
      }

   public void Clear()
      {
      for (int i=0; i < iMaxRdngs; i++)
         strarrEntries[i] = "";
      iWrIdx        = 0;
      iRdIdx        = 0;
      iListLen      = 0;
      }


   // Write method - writes a log entry into the log array
   public int Write(string strEntry)     
      {
      // Returns the number of unread entries. If this equals capacity before the call, the entry
      // was discarded.
      if (iListLen < iMaxRdngs)  // If we have storage left then write the data, else discard
         {
         strarrEntries[iWrIdx++]  = strEntry;
         if (iWrIdx == iMaxRdngs)
            iWrIdx = 0;
         iListLen++;
         }
      else  // Else list is full, discard the new entry
         return iListLen;
      return iListLen;
      }

   // Read method -  Reads a log entry.  Returns the length of the array containing
   // how many log entries have been written but not read out yet
   public int Read(out string strEntry)                  
      {
      // When empty, returns 0 and sets strEntry to "".
      if (iListLen > 0)  // If we have log entries left, read the next one
         {
         strEntry = strarrEntries[iRdIdx++];
         if (iRdIdx == iMaxRdngs)
            iRdIdx = 0;
         iListLen--;
         }
      else              // Else list is empty
         strEntry = "";

      return iListLen;
      }
   }
   }
