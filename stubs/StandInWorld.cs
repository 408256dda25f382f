// Stand-in for the Windows Bluetooth API: the adapter and the devices in range. They are read
// from the plain text file named by the environment variable BLE_STANDIN; no such file means no
// adapter. The format is explained at the top of ble-standin.txt and in the README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Windows.StandIn
{
    /// <summary>
    /// One device of the file. A TL3 has the custom service, its model, serial, clock offset and
    /// the readings it sends once started; any other device only advertises.
    /// </summary>
    internal class StandInDevice
    {
        public string Name;
        public string AddressText;
        public ulong Address;
        public short Rssi;
        public bool IsTl3;
        public string Model = "";
        public string Serial = "";
        public TimeSpan ClockOffset;
        public List<float> Values = new List<float>();
        public List<byte> Units = new List<byte>();
        public bool IsPaired;

        public string Id
        {
            get { return "BluetoothLE#BluetoothLE00:1a:7d:da:71:0b-" + AddressText; }
        }

        // 12 bytes: the value as a little-endian float, units, year - 2000, month, day, hour,
        // minute, second of the TL3's own clock, and a zero
        public byte[] MakeReading(int iIdx, DateTime dtClock)
        {
            byte[] barrRdng = new byte[12];
            BitConverter.GetBytes(Values[iIdx]).CopyTo(barrRdng, 0);
            barrRdng[4] = Units[iIdx];
            barrRdng[5] = (byte)(dtClock.Year - 2000);
            barrRdng[6] = (byte)dtClock.Month;
            barrRdng[7] = (byte)dtClock.Day;
            barrRdng[8] = (byte)dtClock.Hour;
            barrRdng[9] = (byte)dtClock.Minute;
            barrRdng[10] = (byte)dtClock.Second;
            return barrRdng;
        }
    }

    internal static class StandInWorld
    {
        private static readonly object mLock = new object();
        private static string mstrPath;
        private static List<StandInDevice> mDevices;

        /// <summary>
        /// The devices in range, or null when there is no adapter. The file is read again when
        /// BLE_STANDIN names another one; pairing state lives here meanwhile.
        /// </summary>
        public static List<StandInDevice> Devices
        {
            get
            {
                lock (mLock)
                {
                    string strPath = Environment.GetEnvironmentVariable("BLE_STANDIN");
                    if (strPath != mstrPath)
                    {
                        mstrPath = strPath;
                        mDevices = (strPath != null && File.Exists(strPath)) ? Load(strPath) : null;
                    }
                    return mDevices;
                }
            }
        }

        public static StandInDevice Find(string strId)
        {
            return Devices?.Find(dev => dev.Id == strId);
        }

        private static List<StandInDevice> Load(string strPath)
        {
            List<StandInDevice> devices = new List<StandInDevice>();
            foreach (string strLine in File.ReadAllLines(strPath, Encoding.UTF8))
            {
                if (strLine.Trim().Length == 0 || strLine.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                string[] parts = strLine.Split('|');
                StandInDevice dev = new StandInDevice();
                dev.Name = parts[0].Trim();
                dev.AddressText = parts[1].Trim().ToLowerInvariant();
                dev.Address = ulong.Parse(dev.AddressText.Replace(":", ""), NumberStyles.HexNumber);
                dev.Rssi = short.Parse(parts[2].Trim(), CultureInfo.InvariantCulture);
                if (parts.Length >= 7)
                {
                    dev.IsTl3 = true;
                    dev.Model = parts[3].Trim();
                    dev.Serial = parts[4].Trim();
                    dev.ClockOffset = TimeSpan.FromHours(double.Parse(parts[5].Trim(), CultureInfo.InvariantCulture));
                    foreach (string strRdng in parts[6].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        char chUnits = char.ToUpperInvariant(strRdng[strRdng.Length - 1]);
                        dev.Values.Add(float.Parse(strRdng.Substring(0, strRdng.Length - 1), CultureInfo.InvariantCulture));
                        dev.Units.Add((byte)(chUnits == 'C' ? 0 : 1));
                    }
                }
                devices.Add(dev);
            }
            return devices;
        }
    }
}
