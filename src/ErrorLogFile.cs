/*
 * Appends text lines to a log file whose directory, name and write flag are fixed by the
 * constructor. LogFileOpenWrite must run first to open the stream. FileWriteData returns false
 * while the flag is off or no stream is open. FileCloseWrite closes the stream and clears it.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;

namespace DalveVo
{
  class ErrorLogFile
  {
    StreamWriter mstrmWrite;
    bool mbWrite = false;

    string mstrErrFileDir = "";
    string mstrErrFileName = "BLE_ERR_LOG_FILE.txt";

    public ErrorLogFile(string strLogFileDir, string strFileName, bool bWrite)
    {
      mbWrite = bWrite;
      mstrErrFileDir = strLogFileDir;
      mstrErrFileName = strFileName;
    }

    public bool LogFileOpenWrite(out string strError)
    {
      bool bSuccess = true;
      // The directory and name are joined with a backslash, so directory "D" and name "f.txt" give
      // "D\f.txt".
      string strFileFullName = mstrErrFileDir + "\\" + mstrErrFileName;

      Debug.Assert(mbWrite);

      try
      {
        // Append mode keeps earlier content, and ASCII encoding writes non-ASCII characters as
        // '?'. AutoFlush pushes each line to disk at once.
        mstrmWrite = new StreamWriter(strFileFullName, true, Encoding.ASCII);
        mstrmWrite.AutoFlush = true;
        // The message is set on success too, so the caller always gets text to show.
        strError = String.Format("Successfully created log file {0}", strFileFullName);
        bSuccess = true;
      }
      catch (Exception ex)
      {
        strError = String.Format("Error opening the error log file - error: {0}", ex.Message);
        bSuccess = false;
      }
      return bSuccess;
    }

    public bool FileWriteData(string strData)
    {
      bool bSuccess = true;

      if (mbWrite == false)
      {
        return false;
      }

      if (mstrmWrite == null)
      {
        return false;
      }

      try
      {
        mstrmWrite.WriteLine(strData);
        bSuccess = true;
      }
      catch
      {
        bSuccess = false;
      }
      return bSuccess;
    }

    public void FileCloseWrite()
    {
      if (mbWrite == false)
      {
        return;
      }

      if (mstrmWrite == null)
      {
        return;
      }

      mstrmWrite.Close();
      // Clearing the stream makes later writes return false and makes a second close do nothing.
      mstrmWrite = null;
    }
  }
}
