/*
 * Wraps a DeviceInformation from device enumeration and pulls the Bluetooth address out of its
 * property bag, both as text and as a number. The constructor copies Id and Name, and the property
 * setters turn null into an empty string. It then reads the AEP device address property and parses
 * it with Utilities.BleAddrStringToULong. Update applies a DeviceInformationUpdate to the wrapped
 * object and refreshes the address the same way when the update carries it.
 */
using Windows.Devices.Enumeration;

namespace DalveVo
   {
   public class FoundDeviceInformation
      {
      /// <summary>
      /// Property key read by both the constructor and Update; its string value is the text parsed
      /// into AddrInt.
      /// </summary>
      const string strAepDevAddrProperty = "System.Devices.Aep.DeviceAddress";
      private string _Name = "";

      public DeviceInformation DevInfo { get; private set; }
      public string Id {
         get {
            return _Id;
            }
         set {  if ( value != null)
                   _Id = value;
                else
                   _Id = "";
               }
         }
      private string  _Id = "";

      public string Name {
         get {
            return _Name;
            }
         set {  if ( value != null)
                   _Name = value;
                else
                   _Name = "";
               }
         }
      public string Address { get; private set; }
      public ulong  AddrInt { get; private set; }

      public FoundDeviceInformation(DeviceInformation devInfoNew)
         {
         ulong ulValue = 0;
         DevInfo = devInfoNew;
         Id      = devInfoNew.Id;
         Name    = devInfoNew.Name;

         // If the property is missing, null or not a string, Address stays null and AddrInt stays 0.
         // AddrInt also stays 0 when the text fails to parse.
         try {
            if (devInfoNew.Properties.TryGetValue(strAepDevAddrProperty, out object value))
               {
               if ((value != null) && (value.GetType() == typeof(string)))
                  {
                  Address = (string)value;

                  if (Utilities.BleAddrStringToULong(Address, ref ulValue))
                     AddrInt = ulValue;
                  }
               else
                  System.Diagnostics.Debug.WriteLine("\tFAIL FoundDeviceInformation no address");
               }
            else
               System.Diagnostics.Debug.WriteLine("FoundDeviceInformation - TryGetValue returned false. " + devInfoNew.Id);
            }
         catch (System.ArgumentNullException error)
            {
            System.Diagnostics.Debug.WriteLine(string.Format("\tEXCEPTION FoundDeviceInformation TryGetValue {0}", error.Message));
            }
         }

      public void Update(DeviceInformationUpdate devInfoUpd)
         {
         ulong ulValue = 0;
         // DevInfo.Update merges the changed properties into the wrapped object, but the Id and
         // Name copies held here are not refreshed.
         DevInfo.Update(devInfoUpd);

         // A missing or null address in the update is skipped without a message and leaves the
         // previous Address and AddrInt in place.
         if (  devInfoUpd.Properties.TryGetValue(strAepDevAddrProperty, out object value) && (value != null) )
            {
            if (value.GetType() == typeof(string))
               {
               Address = (string)value;

               // Address is replaced before the parse, and AddrInt changes only when the parse
               // succeeds; otherwise it keeps its previous value.
               if (Utilities.BleAddrStringToULong(Address, ref ulValue))
                  AddrInt = ulValue;
               }
            else
               System.Diagnostics.Debug.WriteLine(string.Format("\tFAIL Update no address"));
            }
         }
      }
   }
