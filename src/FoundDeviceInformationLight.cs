/*
 * Fixed set of a device name, a numeric address and a DeviceInformation, assigned once in the
 * constructor without any checks.
 */
using Windows.Devices.Enumeration;

namespace DalveVo
   {
   public class FoundDeviceInformationLight
      {
      public string          Name    { get; }
      public ulong           AddrInt { get; }
      public DeviceInformation DevInfo { get; }

      public FoundDeviceInformationLight(string strName, ulong ulAddr, DeviceInformation devInfo)
         {
         Name    = strName;
         AddrInt = ulAddr;
         DevInfo = devInfo;
         }
      }
   }
