/*
 * Appends text lines to a log file and decides from a config file whether logging is on.
 * LogFileOpenWrite must run before LogFileWriteData, which otherwise returns false with a message.
 * LogFileCloseWrite releases the stream. Open and write failures come back as strings through out
 * parameters.
 */
using System;
using System.IO;

namespace DalveVo
   {
   class LogFile
   {
   /// <summary>
   /// This is a relative path, so it resolves against the process's current working directory.
   /// </summary>
   const string strCfgFileName = "logging.cfg";
   StreamWriter   mstrmWrite;
   bool           mbWrite;
   string         mstrLogFileDir  = "";
   string         mstrLogFileName = "";

   public LogFile(string strLogFileDir, string strLogFileName, bool bWrite)
      {
      mstrLogFileDir  = strLogFileDir;
      mstrLogFileName = strLogFileName;
      mbWrite         = bWrite;
      }

   public static bool CheckLogSettings()
      {
      bool  bSettingIsOn = false;
      string strLine;

      try
         {
         using (var sr = new StreamReader(strCfgFileName, System.Text.Encoding.ASCII))
         {
         strLine =  sr.ReadLine();
         sr.Close();
         // Only the first line counts, and logging is on when it contains "log" anywhere. An empty
         // file makes ReadLine return null, so logging stays off.
         if ( (strLine != null) && (strLine.Length != 0) && strLine.Contains("log") )
            bSettingIsOn = true;
         }
         }
      catch (FileNotFoundException error)
         {
         // Only a missing file is caught here; other read errors reach the caller.
         if (Program.TpKeepLog)
            Program.TpFcns.AddErrLogEntry("LogFile CheckLogSettings", error.Message);
         bSettingIsOn = false;
         }
      return bSettingIsOn;
      }

   public bool LogFileOpenWrite(out string strOpenedFilePath, out string strError)
      {
      bool bSuccess = true;

      // The path is set before the open is tried, so the caller gets it even when the open fails.
      strOpenedFilePath = mstrLogFileDir + "\\" + mstrLogFileName;
      System.Diagnostics.Debug.Assert(mbWrite);
      try
      {
      // Append mode keeps an existing file's content and creates the file if it is absent.
      // AutoFlush pushes each WriteLine out of the writer's buffer right away.
      mstrmWrite = new StreamWriter(strOpenedFilePath, true, System.Text.Encoding.ASCII);
      mstrmWrite.AutoFlush = true;
      strError = String.Format("Successfully created log file {0}", strOpenedFilePath);
      bSuccess = true;
      }
   catch (Exception error)
      {
      strError = String.Format("File open error: {0}", error.Message);
      bSuccess = false;
      }
      return bSuccess;
      }

   public bool LogFileWriteData(string strData, out string strError)
      {
      bool bSuccess = true;
      strError = "none";

      if (!mbWrite)
         { strError = "File write wasn't initialized";  return false; }

      if (mstrmWrite == null)
         { strError = "File wasn't opened";   return false; }

      try
         {
         mstrmWrite.WriteLine(strData);
         bSuccess = true;
         }
      catch (IOException error)
         { strError  = String.Format("File IO Error {0}", error.Message);
            bSuccess = false;
         }

      catch (ObjectDisposedException error)
         { strError  = String.Format("File stream closed {0}", error.Message);
            bSuccess = false;
         }

      catch (Exception error)
         { strError  = String.Format("File write error {0}", error.Message);
            bSuccess = false;
            }
      return bSuccess;
      }

   public void LogFileCloseWrite()
      {
      if (!mbWrite)
         return;

      if (mstrmWrite == null)
         return;

      // A disk that filled up keeps the last lines in the stream, and Close throws as it
      // pushes them out. LogFileWriteData has reported them already.
      try
         {
         mstrmWrite.Close();
         }
      catch (IOException)
         {
         }
      // Clearing the field makes later writes report "File wasn't opened" and lets
      // LogFileOpenWrite be called again.
      mstrmWrite = null;
      }
   }
}
