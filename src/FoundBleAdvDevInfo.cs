/*
 * Holds one found Bluetooth LE device: the enumeration DeviceInformation plus the local name,
 * numeric address and signal strength given at construction. Id, Kind and IsPaired read through to
 * DevInfo on each access, so they need a non-null DevInfo.
 */
using Windows.Devices.Enumeration;

namespace DalveVo
   {
   public class FoundBleAdvDevInfo
      {
      public DeviceInformation DevInfo { get; private set; }
      public string  Id   { get { return DevInfo.Id; } }
      public DeviceInformationKind  Kind { get { return DevInfo.Kind; } }
      public bool IsPaired { get { return DevInfo.Pairing.IsPaired; } }
      public string  LocalName    { get; private set; }
      public ulong   AddrInt      { get; private set; }
      public short   Rssi         { get; private set; }

      public FoundBleAdvDevInfo(DeviceInformation devInfoIn, string strName, ulong iAddrInt, short iRssi)
         {
         DevInfo   = devInfoIn;
         LocalName = strName;
         AddrInt   = iAddrInt;
         Rssi      = iRssi;
         }
      }
   }
