/*
 * Static helpers for Bluetooth LE work: shortening a UUID to 16 bits, copying a WinRT IBuffer into
 * a byte array, and turning address text into a 64-bit number in two ways. BleAddrStringToULong
 * walks the characters and accumulates hex digits. BleAddrStringToByteArray splits the text into
 * six word tokens and packs them big-endian. Both return success as a bool and pass the number
 * back through a ref parameter.
 */
using System;
using System.Text.RegularExpressions;
using Windows.Storage.Streams;

namespace DalveVo
   {
   public static class Utilities
   {
   public static UInt16 ConvertUuidToShortId(Guid uuid)
      {
      // Get the short Uuid
      byte[] uuidBytes = uuid.ToByteArray();
      // Guid.ToByteArray stores the first four-byte group little-endian, so bytes 0 and 1 are its
      // low 16 bits; 0000180f-0000-1000-8000-00805f9b34fb gives 0x180F.
      return (UInt16)(uuidBytes[0] | (uuidBytes[1] << 8));
      }

   public static byte[] ReadBufferToBytes(IBuffer buffer)
      {
      byte[] data = new byte[buffer.Length];

      using (DataReader dataReader = DataReader.FromBuffer(buffer))
      {
      dataReader.ReadBytes(data);
      }
      return data;
      }

   public static bool BleAddrStringToULong(string strAddr, ref ulong ulAddr)
      {
      int      iLen;
      char[]   chArr;
      byte     byDigitMin, byDigitMax, byHexMax, byHexMin, byColon;
      bool     bGood = true;

      iLen = strAddr.Length;
      // Requires at least 17 characters, the length of six two-digit pairs with five colons;
      // longer input is accepted.
      if (iLen < 17)
         return false;

      byDigitMin = System.Convert.ToByte('0');  // Numerals '0' - '9'
      byDigitMax = System.Convert.ToByte('9');
      byHexMin   = System.Convert.ToByte('A');
      byHexMax   = System.Convert.ToByte('F');  // Hex digits   'A' - 'F' 
      byColon    = System.Convert.ToByte(':');   // colon

      chArr = strAddr.ToUpper().ToCharArray();
      try
         {
         for (var i = 0; i < iLen; i++)
            {
            var b = System.Convert.ToByte(chArr[i]);
            if ((b <= byDigitMax) && (b >= byDigitMin))
               {
               // Digits accumulate onto the incoming ulAddr, so callers start it at 0. For "0A:1B"
               // the value runs 0x0, 0xA, 0xA1, then 0xA1B.
               ulAddr *= 16;
               ulAddr += (ulong)b - byDigitMin;
               }
            else if ((b <= byHexMax) && (b >= byHexMin))
               {
               ulAddr *= 16;
               ulAddr += (((ulong)b - byHexMin) + 10);
               }
            else
               if (b != byColon)   { bGood = false; } // a colon is just ignored
            }
         }
      catch (System.OverflowException error)
         {
         System.Diagnostics.Debug.WriteLine(string.Format("Error converting char to byte {0}", error.Message));
         bGood = false;
         }
      return  bGood;
      }

   public static bool BleAddrStringToByteArray(string strAddr, ref ulong ulAddr)
      {
      // Word tokens split on colons, dashes or spaces, so "AA:BB:CC:DD:EE:FF" gives six tokens.
      Regex           regexBleAddr = new Regex(@"\b\w+\b", RegexOptions.Compiled | RegexOptions.IgnoreCase);
      int             i = 0;
      byte[]          AddrByteArr = new byte[8];
      bool            bGood = true;

      if (strAddr == null)
         {
         System.Diagnostics.Debug.WriteLine(string.Format("{0} ERROR BleAddrStringToByteArray - null input string", i));
         return false;
         }
      MatchCollection matches = regexBleAddr.Matches(strAddr);

      if (matches.Count == 6)
         {
         foreach (Match result in matches)
            {
            if (i < 6)
               {
               if (result.Value.Length < 3)
                  {
                  try
                     {
                     // Each token of one or two hex digits fills bytes 2 to 7, leaving bytes 0 and
                     // 1 zero; a token such as "GG" throws and counts as a failure.
                     AddrByteArr[i+2] = (byte)System.Convert.ToInt16(result.Value, 16);
                     }
                  catch (Exception error)
                     {
                     System.Diagnostics.Debug.WriteLine(string.Format("{0} ERROR  catch exception - converting {1} to int {2}", i, result.Value, error.Message));
                     bGood = false;
                     }
                  }
               else
                  {
                  System.Diagnostics.Debug.WriteLine(string.Format("{0} ERROR BleAddrStringToByteArray invalid input string", i));
                  bGood = false;
                  }
               i++;
               }
            if (!bGood)
               break;
            }
         // Reversing on little-endian hosts makes ToUInt64 read the array big-endian, so
         // AA:BB:CC:DD:EE:FF gives 0x0000AABBCCDDEEFF.
         if (BitConverter.IsLittleEndian)
            Array.Reverse(AddrByteArr);
         ulAddr = BitConverter.ToUInt64(AddrByteArr, 0);
         }
      else
         {
         System.Diagnostics.Debug.WriteLine(string.Format("{0} ERROR BleAddrStringToByteArray invalid input string", i));
         ulAddr = 0;
         bGood = false;
         }
      return bGood;
      }

   }
}
