/*
 * Builds a CSV file name from year-month-day, then hour-minute-second, then model and serial,
 * joined by underscores, so names sort by creation time to the second.
 */
using System;

namespace DalveVo
   {
   class LogFileName
   {
   public static void GetNewLogFileName(string strModel, string strSerNum, out string strFileName)
      {
      string  strName;
      DateTime   now     = DateTime.Now.ToLocalTime();
      DateTime   today   = now.Date;

      strName = String.Format("{0:D4}-{1:D2}-{2:D2}_{3:D2}-{4:D2}-{5:D2}_{6}_{7}", today.Year, today.Month, today.Day,
                              now.Hour, now.Minute, now.Second, strModel, strSerNum);
      strFileName = strName + ".csv";
      }
   }
   }
