/*
 * One row of logged readings, kept as six strings and written out as a comma-separated record. The
 * first constructor formats a float reading, a units byte and a timestamp. The second stores six
 * already formatted fields as given.
 */
using System;
using System.Globalization;

namespace DalveVo
   {
   class LoggedReadingsItem
   {
   string   _model;
   string   _serial;
   string   _reading;
   string   _units;
   string   _time;
   string   _date;

   public string Model   { get { return _model;   } }
   public string Serial  { get { return _serial;  } }
   public string Reading { get { return _reading; } }
   public string Units   { get { return _units;   } }
   public string Time    { get { return _time;    } }
   public string Date    { get { return _date;    } }

   public LoggedReadingsItem(string strModel, string strSerial, float fReading, byte bUnits, DateTime dtRdng)
      {
      _model   = strModel;
      _serial  = strSerial;
      // Uses four decimals, so 23.5 becomes "23.5000", always with a point, so a comma
      // separator can't split the field.
      _reading = String.Format(CultureInfo.InvariantCulture, "{0:0.0000}", fReading);
      // A units byte of 0 maps to "C"; any other value maps to "F".
      _units   = (bUnits == 0) ? "C" : "F";
      _time    = String.Format("{0:D2}:{1:D2}:{2:D2}", dtRdng.Hour, dtRdng.Minute, dtRdng.Second);
      // Date is month first, then day, then a four-digit year; the time above uses the 24-hour
      // Hour field.
      _date    = String.Format("{0:D2}/{1:D2}/{2:D4}", dtRdng.Month, dtRdng.Day, dtRdng.Year);
      }

   public LoggedReadingsItem(string strModel, string strSerial, string strReading, string strUnits, string strTime, string strDate)
      {
      _model   = strModel;
      _serial  = strSerial;
      _reading = strReading;
      _units   = strUnits;
      _time    = strTime;
      _date    = strDate;
      }

   public string  GetRecord()
      {
      try
         {
         return String.Format("{0},{1},{2},{3},{4},{5}", _model, _serial, _reading, _units, _time, _date);
         }
      catch (Exception exc)
         {
         System.Diagnostics.Debug.WriteLine(String.Format("Exception in LoggedReadingsItem GetRecord {0}", exc.Message));
         // The fallback keeps six fields, matching the column count of a normal record.
         return "ERR DATA,,,,,";
         }
      }
   }
   }
