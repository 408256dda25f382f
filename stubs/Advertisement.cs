// Stand-in for the Windows Bluetooth API (Windows.Devices.Bluetooth.Advertisement): the
// advertisement watcher, which hears each device of the BLE_STANDIN file about once a second.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Windows.Foundation;
using Windows.StandIn;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth.Advertisement
{
    public enum BluetoothLEScanningMode
    {
        Passive,
        Active
    }

    public enum BluetoothLEAdvertisementWatcherStatus
    {
        Created,
        Started,
        Stopping,
        Stopped,
        Aborted
    }

    public enum BluetoothLEAdvertisementType
    {
        ConnectableUndirected,
        ConnectableDirected,
        ScannableUndirected,
        NonConnectableUndirected,
        ScanResponse
    }

    public static class BluetoothLEAdvertisementDataTypes
    {
        public static byte CompleteLocalName
        {
            get { return 0x09; }
        }
    }

    public class BluetoothLEAdvertisementDataSection
    {
        internal BluetoothLEAdvertisementDataSection(byte dataType, IBuffer data)
        {
            DataType = dataType;
            Data = data;
        }

        public byte DataType { get; }
        public IBuffer Data { get; }
    }

    public class BluetoothLEAdvertisement
    {
        public string LocalName { get; internal set; } = "";
        public IList<Guid> ServiceUuids { get; } = new List<Guid>();

        /// <summary>
        /// In this stub only a complete local name section is ever returned, and only for a
        /// non-empty name, whereas Windows returns every advertised section of the requested type.
        /// </summary>
        public IReadOnlyList<BluetoothLEAdvertisementDataSection> GetSectionsByType(byte type)
        {
            List<BluetoothLEAdvertisementDataSection> sections = new List<BluetoothLEAdvertisementDataSection>();
            if (type == BluetoothLEAdvertisementDataTypes.CompleteLocalName && LocalName.Length > 0)
            {
                sections.Add(new BluetoothLEAdvertisementDataSection(type, new StandInBuffer(Encoding.UTF8.GetBytes(LocalName))));
            }
            return sections;
        }
    }

    public class BluetoothLEAdvertisementReceivedEventArgs
    {
        internal BluetoothLEAdvertisementReceivedEventArgs(StandInDevice device)
        {
            Timestamp = DateTimeOffset.Now;
            BluetoothAddress = device.Address;
            RawSignalStrengthInDBm = device.Rssi;
            Advertisement = new BluetoothLEAdvertisement { LocalName = device.Name };
            if (device.IsTl3)
            {
                Advertisement.ServiceUuids.Add(Tl3Link.ServiceUuid);
            }
        }

        public DateTimeOffset Timestamp { get; }
        /// <summary>
        /// Always ConnectableUndirected in this stub, unlike Windows, which reports the type of
        /// each received packet, scan responses included.
        /// </summary>
        public BluetoothLEAdvertisementType AdvertisementType
        {
            get { return BluetoothLEAdvertisementType.ConnectableUndirected; }
        }
        public ulong BluetoothAddress { get; }
        public short RawSignalStrengthInDBm { get; }
        public BluetoothLEAdvertisement Advertisement { get; }
    }

    /// <summary>
    /// Received comes on a timer thread. Stop waits for a running report, so none comes after it.
    /// </summary>
    public class BluetoothLEAdvertisementWatcher
    {
        private readonly object mLock = new object();
        private Timer mTimer;

        /// <summary>
        /// Ignored by this stub; on Windows, Active mode also requests scan responses.
        /// </summary>
        public BluetoothLEScanningMode ScanningMode { get; set; }
        public BluetoothLEAdvertisementWatcherStatus Status { get; private set; } = BluetoothLEAdvertisementWatcherStatus.Created;

        public event TypedEventHandler<BluetoothLEAdvertisementWatcher, BluetoothLEAdvertisementReceivedEventArgs> Received;

        public void Start()
        {
            lock (mLock)
            {
                List<StandInDevice> devices = StandInWorld.Devices;
                if (devices == null)
                {
                    Status = BluetoothLEAdvertisementWatcherStatus.Aborted;
                    return;
                }
                Status = BluetoothLEAdvertisementWatcherStatus.Started;
                mTimer = new Timer(Advertise, devices, 0, 1000);
            }
        }

        public void Stop()
        {
            lock (mLock)
            {
                mTimer?.Dispose();
                mTimer = null;
                Status = BluetoothLEAdvertisementWatcherStatus.Stopped;
            }
        }

        private void Advertise(object state)
        {
            lock (mLock)
            {
                if (mTimer == null)
                {
                    return;
                }
                foreach (StandInDevice device in (List<StandInDevice>)state)
                {
                    Received?.Invoke(this, new BluetoothLEAdvertisementReceivedEventArgs(device));
                }
            }
        }
    }
}
