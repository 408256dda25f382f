/*
 * Data carriers for events: connection state, a received advertisement, a reading notification
 * with its timestamp fields, and an item describing an advertising device. Each type takes its
 * values in the constructor and exposes them through getters, except IsConnected, which callers
 * set after construction.
 */
using System;
using Windows.Devices.Enumeration;
namespace DalveVo
   {
   public class TpBleConnStatEventArgs : EventArgs
   {
   public bool IsConnected {get; set;}
      // constructor
   public TpBleConnStatEventArgs() {}
   }

   public class TpAdvRecvEventArgs : EventArgs
   {
   public ulong _address;
   string  _name;
   int     _rssi;
   /// <summary>
   /// Rssi is an int here but a short in TpBleAdvItem and the Found classes, so those values pass
   /// in without a cast.
   /// </summary>
   public TpAdvRecvEventArgs(ulong ulAddress, string strName, int iRssi) 
      {
      _address     = ulAddress;
      _name        = strName;
      _rssi        = iRssi;
      }
   public ulong Address       { get { return _address;       } }
   public string Name        { get { return _name;           } }
   public int    Rssi        { get { return _rssi;           } }
   }

   public class TpBleRdngNotifEventArgs : EventArgs
   {
   float _rdng;
   /// <summary>
   /// Units is passed through unchanged; LoggedReadingsItem turns 0 into "C" and any other value
   /// into "F".
   /// </summary>
   byte  _units;
   /// <summary>
   /// Year is one byte, so it can hold only 0 to 255, not a four-digit year.
   /// </summary>
   byte  _yr;
   byte  _mo;
   byte  _day;
   byte  _hr;
   byte  _min;
   byte  _sec;

   // The event arg constructor
   public TpBleRdngNotifEventArgs(float rdng, byte units, byte yr, byte mo, byte day, byte hr, byte min, byte sec)
      {
      _rdng  = rdng;
      _units = units;
      _yr    = yr;
      _mo    = mo;
      _day   = day;
      _hr    = hr;
      _min   = min;
      _sec   = sec;
      }

   public float  Reading { get { return _rdng; } }
   public byte   Units   { get { return _units; } }
   public byte   Year    { get { return _yr; } }
   public byte   Month   { get { return _mo; } }
   public byte   Day     { get { return _day; } }
   public byte   Hour    { get { return _hr; } }
   public byte   Minute  { get { return _min; } }
   public byte   Second  { get { return _sec; } }
   }

   public class TpBleAdvItem
   {
   ulong    _address;
   string   _name;
   short    _rssi;
   string   _devId;
   bool     _isPaired;
   DeviceInformationKind _devKind;

   public ulong   Address     { get { return _address;  } }
   public string  Name        { get { return _name;     } }
   public short   Rssi        { get { return _rssi;     } }
   
   public string GetDevId()    { return _devId;         }
   public DeviceInformationKind GetDevKind()  { return _devKind; }
   public bool   GetIsPaired()   { return _isPaired;    }

   /// <summary>
   /// Takes plain values (Id, kind, paired flag) rather than the DeviceInformation itself, so the
   /// item keeps no reference to the enumeration object and does not change after it is built.
   /// </summary>
   public TpBleAdvItem(ulong ulAddress, string strName, short shRssi, string strDevId, DeviceInformationKind devInfoKind, bool bIsPaired) 
      {
      _address     = ulAddress;
      _name        = strName;
      _rssi        = shRssi;
      _devId       = strDevId;
      _devKind     = devInfoKind;
      _isPaired    = bIsPaired;
      }
   }

}
