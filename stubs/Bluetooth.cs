// Stand-in for the Windows Bluetooth API (Windows.Devices.Bluetooth): the default adapter and a
// BLE device opened by its id.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using Windows.StandIn;

namespace Windows.Devices.Bluetooth
{
    public enum BluetoothConnectionStatus
    {
        Disconnected,
        Connected
    }

    public class BluetoothAdapter
    {
        public bool IsLowEnergySupported
        {
            // Always true in this stub, unlike Windows, which reports whether the adapter supports
            // Bluetooth LE.
            get { return true; }
        }

        // null when BLE_STANDIN names no file
        public static Task<BluetoothAdapter> GetDefaultAsync()
        {
            return Task.Run(() => StandInWorld.Devices == null ? null : new BluetoothAdapter());
        }
    }

    /// <summary>
    /// Connects on the first GATT request, as the real stack does, and disconnects when disposed.
    /// </summary>
    public class BluetoothLEDevice : IDisposable
    {
        private StandInDevice mDevice;
        private readonly Tl3Link mLink;

        private BluetoothLEDevice(StandInDevice device)
        {
            mDevice = device;
            mLink = new Tl3Link(device);
        }

        public string Name
        {
            get { return mDevice.Name; }
        }

        public BluetoothConnectionStatus ConnectionStatus { get; private set; } = BluetoothConnectionStatus.Disconnected;

        public event TypedEventHandler<BluetoothLEDevice, object> ConnectionStatusChanged;

        // null for an id that is not in range
        public static Task<BluetoothLEDevice> FromIdAsync(string deviceId)
        {
            return Task.Run(() =>
            {
                StandInDevice device = StandInWorld.Find(deviceId);
                return device == null ? null : new BluetoothLEDevice(device);
            });
        }

        public Task<GattDeviceServicesResult> GetGattServicesForUuidAsync(Guid serviceUuid)
        {
            return Task.Run(() =>
            {
                if (mLink.Closed)
                {
                    return new GattDeviceServicesResult(GattCommunicationStatus.Unreachable, new List<GattDeviceService>());
                }
                if (ConnectionStatus == BluetoothConnectionStatus.Disconnected)
                {
                    ConnectionStatus = BluetoothConnectionStatus.Connected;
                    ConnectionStatusChanged?.Invoke(this, null);
                }
                List<GattDeviceService> services = new List<GattDeviceService>();
                if (mDevice.IsTl3 && serviceUuid == Tl3Link.ServiceUuid)
                {
                    services.Add(new GattDeviceService(mLink));
                }
                return new GattDeviceServicesResult(GattCommunicationStatus.Success, services);
            });
        }

        public void Dispose()
        {
            mLink.Close();
            ConnectionStatus = BluetoothConnectionStatus.Disconnected;
        }
    }
}
