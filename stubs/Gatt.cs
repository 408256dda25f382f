// Stand-in for the Windows Bluetooth API (Windows.Devices.Bluetooth.GenericAttributeProfile):
// the TL3's custom GATT service, and the TL3 side of one connection (Tl3Link).
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using Windows.StandIn;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattCommunicationStatus
    {
        Success,
        Unreachable,
        ProtocolError,
        AccessDenied
    }

    public enum GattClientCharacteristicConfigurationDescriptorValue
    {
        None,
        Notify,
        Indicate
    }

    public class GattDeviceServicesResult
    {
        internal GattDeviceServicesResult(GattCommunicationStatus status, IReadOnlyList<GattDeviceService> services)
        {
            Status = status;
            Services = services;
        }

        public GattCommunicationStatus Status { get; }
        public IReadOnlyList<GattDeviceService> Services { get; }
    }

    public class GattCharacteristicsResult
    {
        internal GattCharacteristicsResult(GattCommunicationStatus status, IReadOnlyList<GattCharacteristic> characteristics)
        {
            Status = status;
            Characteristics = characteristics;
        }

        public GattCommunicationStatus Status { get; }
        public IReadOnlyList<GattCharacteristic> Characteristics { get; }
    }

    public class GattReadResult
    {
        internal GattReadResult(GattCommunicationStatus status, IBuffer value)
        {
            Status = status;
            Value = value;
        }

        public GattCommunicationStatus Status { get; }
        public IBuffer Value { get; }
    }

    public class GattValueChangedEventArgs
    {
        internal GattValueChangedEventArgs(IBuffer value)
        {
            CharacteristicValue = value;
        }

        public IBuffer CharacteristicValue { get; }
    }

    public class GattDeviceService
    {
        private Tl3Link mLink;

        internal GattDeviceService(Tl3Link link)
        {
            mLink = link;
        }

        public Task<GattCharacteristicsResult> GetCharacteristicsForUuidAsync(Guid characteristicUuid)
        {
            return Task.Run(() =>
            {
                List<GattCharacteristic> found = new List<GattCharacteristic>();
                if (mLink.Closed)
                {
                    return new GattCharacteristicsResult(GattCommunicationStatus.Unreachable, found);
                }
                if (Array.IndexOf(Tl3Link.CharUuids, characteristicUuid) >= 0)
                {
                    found.Add(new GattCharacteristic(mLink, characteristicUuid));
                }
                return new GattCharacteristicsResult(GattCommunicationStatus.Success, found);
            });
        }
    }

    /// <summary>
    /// Model and Serial are read, ContPt is written, Notif notifies; any other use is refused
    /// with ProtocolError, and every use after the device is closed with Unreachable.
    /// </summary>
    public class GattCharacteristic
    {
        private Tl3Link mLink;
        private Guid mUuid;

        internal GattCharacteristic(Tl3Link link, Guid uuid)
        {
            mLink = link;
            mUuid = uuid;
        }

        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

        public Task<GattReadResult> ReadValueAsync()
        {
            return Task.Run(() =>
            {
                string strValue = mLink.Read(mUuid);
                if (strValue == null)
                {
                    return new GattReadResult(mLink.Closed ? GattCommunicationStatus.Unreachable : GattCommunicationStatus.ProtocolError, null);
                }
                // ASCII, padded with NULs to 16 bytes
                byte[] barrValue = new byte[Math.Max(16, strValue.Length)];
                Encoding.ASCII.GetBytes(strValue).CopyTo(barrValue, 0);
                return new GattReadResult(GattCommunicationStatus.Success, new StandInBuffer(barrValue));
            });
        }

        public Task<GattCommunicationStatus> WriteValueAsync(IBuffer value)
        {
            // In this stub any IBuffer that is not a StandInBuffer throws InvalidCastException,
            // while Windows accepts any IBuffer.
            return Task.Run(() => mLink.WriteContPt(mUuid, ((StandInBuffer)value).Bytes));
        }

        public Task<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue)
        {
            // Indicate is treated like None in this stub, so it turns notifications off, unlike
            // Windows, where it enables indications.
            return Task.Run(() => mLink.SetNotify(this, mUuid, clientCharacteristicConfigurationDescriptorValue == GattClientCharacteristicConfigurationDescriptorValue.Notify));
        }

        internal void Notify(byte[] barrValue)
        {
            ValueChanged?.Invoke(this, new GattValueChangedEventArgs(new StandInBuffer(barrValue)));
        }
    }
}

namespace Windows.Devices.Bluetooth
{
    /// <summary>
    /// The TL3 side of one connection. With notifications on and ContPt 1 it notifies one reading
    /// a second from the start of its list, stamped with its own clock, then stays silent.
    /// </summary>
    internal class Tl3Link
    {
        public static readonly Guid ServiceUuid = new Guid("393ce512-2d1f-11ea-978f-2e728ce88125");
        private static readonly Guid ContPtUuid = new Guid("393ce7c4-2d1f-11ea-978f-2e728ce88125");
        private static readonly Guid NotifUuid = new Guid("393ce936-2d1f-11ea-978f-2e728ce88125");
        private static readonly Guid ModelUuid = new Guid("393cebd4-2d1f-11ea-978f-2e728ce88125");
        private static readonly Guid SerialUuid = new Guid("393cea8a-2d1f-11ea-978f-2e728ce88125");
        public static readonly Guid[] CharUuids = { ContPtUuid, NotifUuid, ModelUuid, SerialUuid };

        private readonly object mLock = new object();
        private StandInDevice mDevice;
        private GattCharacteristic mNotifChar;
        private bool mbRunning;
        private int miNext;
        private Timer mTimer;

        public Tl3Link(StandInDevice device)
        {
            mDevice = device;
        }

        public bool Closed { get; private set; }

        public string Read(Guid uuid)
        {
            if (Closed)
            {
                return null;
            }
            return uuid == ModelUuid ? mDevice.Model : uuid == SerialUuid ? mDevice.Serial : null;
        }

        public GattCommunicationStatus WriteContPt(Guid uuid, byte[] barrValue)
        {
            lock (mLock)
            {
                if (Closed)
                {
                    return GattCommunicationStatus.Unreachable;
                }
                if (uuid != ContPtUuid || barrValue.Length != 1 || barrValue[0] > 1)
                {
                    return GattCommunicationStatus.ProtocolError;
                }
                if (barrValue[0] == 1 && !mbRunning)
                {
                    miNext = 0;
                }
                mbRunning = (barrValue[0] == 1);
                Update();
                return GattCommunicationStatus.Success;
            }
        }

        public GattCommunicationStatus SetNotify(GattCharacteristic notifChar, Guid uuid, bool bOn)
        {
            lock (mLock)
            {
                if (Closed)
                {
                    return GattCommunicationStatus.Unreachable;
                }
                if (uuid != NotifUuid)
                {
                    return GattCommunicationStatus.ProtocolError;
                }
                mNotifChar = bOn ? notifChar : null;
                Update();
                return GattCommunicationStatus.Success;
            }
        }

        public void Close()
        {
            lock (mLock)
            {
                Closed = true;
                Update();
            }
        }

        private void Update()
        {
            bool bSend = mNotifChar != null && mbRunning && !Closed;
            if (bSend && mTimer == null)
            {
                mTimer = new Timer(Tick, null, 1000, 1000);
            }
            else if (!bSend && mTimer != null)
            {
                mTimer.Dispose();
                mTimer = null;
            }
        }

        private void Tick(object state)
        {
            lock (mLock)
            {
                if (mTimer == null || miNext >= mDevice.Values.Count)
                {
                    return;
                }
                mNotifChar.Notify(mDevice.MakeReading(miNext++, DateTime.Now + mDevice.ClockOffset));
            }
        }
    }
}
