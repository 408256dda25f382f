// Stand-in for the Windows Bluetooth API (Windows.Devices.Enumeration): the device watcher over
// the devices of the BLE_STANDIN file, and pairing through Pairing.Custom.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.StandIn;

namespace Windows.Devices.Enumeration
{
    public enum DeviceInformationKind
    {
        Unknown,
        DeviceInterface,
        DeviceContainer,
        Device,
        DeviceInterfaceClass,
        AssociationEndpoint
    }

    public enum DeviceWatcherStatus
    {
        Created,
        Started,
        EnumerationCompleted,
        Stopping,
        Stopped,
        Aborted
    }

    [Flags]
    public enum DevicePairingKinds : uint
    {
        None = 0,
        ConfirmOnly = 1,
        DisplayPin = 2,
        ProvidePin = 4,
        ConfirmPinMatch = 8
    }

    public enum DevicePairingProtectionLevel
    {
        Default,
        None,
        Encryption,
        EncryptionAndAuthentication
    }

    public enum DevicePairingResultStatus
    {
        Paired,
        AlreadyPaired,
        RejectedByHandler,
        OperationAlreadyInProgress,
        Failed
    }

    public enum DeviceUnpairingResultStatus
    {
        Unpaired,
        AlreadyUnpaired,
        OperationAlreadyInProgress,
        Failed
    }

    public class DeviceInformation
    {
        private Dictionary<string, object> mProperties = new Dictionary<string, object>();

        internal DeviceInformation(StandInDevice device)
        {
            Id = device.Id;
            Name = device.Name;
            Pairing = new DeviceInformationPairing(this, device);
            mProperties["System.Devices.Aep.DeviceAddress"] = device.AddressText;
            mProperties["System.Devices.Aep.IsPaired"] = device.IsPaired;
        }

        public string Id { get; }
        public string Name { get; }
        public DeviceInformationKind Kind
        {
            // Always AssociationEndpoint in this stub, whatever way the device was found; Windows
            // reports the kind the information was actually enumerated as.
            get { return DeviceInformationKind.AssociationEndpoint; }
        }
        public DeviceInformationPairing Pairing { get; }
        public IReadOnlyDictionary<string, object> Properties
        {
            get { return mProperties; }
        }

        public void Update(DeviceInformationUpdate updateInfo)
        {
            foreach (KeyValuePair<string, object> prop in updateInfo.Properties)
            {
                mProperties[prop.Key] = prop.Value;
            }
        }

        public static DeviceWatcher CreateWatcher(string aqsFilter, IEnumerable<string> additionalProperties, DeviceInformationKind kind)
        {
            // All three arguments are ignored in this stub; Windows filters the watched devices by
            // the AQS string and kind and fetches the extra properties named.
            return new DeviceWatcher();
        }

        // the stand-in takes a device id as the filter
        public static Task<DeviceInformationCollection> FindAllAsync(string aqsFilter)
        {
            return Task.Run(() =>
            {
                List<DeviceInformation> found = new List<DeviceInformation>();
                StandInDevice device = StandInWorld.Find(aqsFilter);
                if (device != null)
                {
                    found.Add(new DeviceInformation(device));
                }
                return new DeviceInformationCollection(found);
            });
        }
    }

    public sealed class DeviceInformationCollection : ReadOnlyCollection<DeviceInformation>
    {
        internal DeviceInformationCollection(IList<DeviceInformation> list) : base(list)
        {
        }
    }

    /// <summary>
    /// No constructor sets these, so Id and Properties are always null in this stub; Windows fills
    /// them from the change it reports.
    /// </summary>
    public class DeviceInformationUpdate
    {
        public string Id { get; }
        public IReadOnlyDictionary<string, object> Properties { get; }
    }

    /// <summary>
    /// Start reports Added for each device and then EnumerationCompleted, Stop reports Stopped,
    /// all in order on another thread. The stand-in's devices don't change while watched, so
    /// Updated and Removed are never raised.
    /// </summary>
    public class DeviceWatcher
    {
        private Task mTask = Task.CompletedTask;

        public DeviceWatcherStatus Status { get; private set; } = DeviceWatcherStatus.Created;

#pragma warning disable CS0067
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Updated;
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Removed;
#pragma warning restore CS0067
        public event TypedEventHandler<DeviceWatcher, DeviceInformation> Added;
        public event TypedEventHandler<DeviceWatcher, object> EnumerationCompleted;
        public event TypedEventHandler<DeviceWatcher, object> Stopped;

        public void Start()
        {
            List<StandInDevice> devices = StandInWorld.Devices;
            if (devices == null)
            {
                Status = DeviceWatcherStatus.Aborted;
                return;
            }
            Status = DeviceWatcherStatus.Started;
            mTask = Task.Run(() =>
            {
                foreach (StandInDevice device in devices)
                {
                    if (Status != DeviceWatcherStatus.Started)
                    {
                        return;
                    }
                    Added?.Invoke(this, new DeviceInformation(device));
                }
                if (Status == DeviceWatcherStatus.Started)
                {
                    Status = DeviceWatcherStatus.EnumerationCompleted;
                    EnumerationCompleted?.Invoke(this, null);
                }
            });
        }

        public void Stop()
        {
            Status = DeviceWatcherStatus.Stopping;
            mTask = mTask.ContinueWith(task =>
            {
                Status = DeviceWatcherStatus.Stopped;
                Stopped?.Invoke(this, null);
            });
        }
    }

    public class DeviceInformationPairing
    {
        private StandInDevice mDevice;

        internal DeviceInformationPairing(DeviceInformation devInfo, StandInDevice device)
        {
            mDevice = device;
            Custom = new DeviceInformationCustomPairing(devInfo, device);
        }

        public bool IsPaired
        {
            get { return mDevice.IsPaired; }
        }

        public DeviceInformationCustomPairing Custom { get; }

        public Task<DeviceUnpairingResult> UnpairAsync()
        {
            return Task.Run(() =>
            {
                DeviceUnpairingResult result = new DeviceUnpairingResult(mDevice.IsPaired ? DeviceUnpairingResultStatus.Unpaired : DeviceUnpairingResultStatus.AlreadyUnpaired);
                mDevice.IsPaired = false;
                return result;
            });
        }
    }

    /// <summary>
    /// PairAsync raises PairingRequested with the simplest ceremony offered, ConfirmOnly before
    /// ConfirmPinMatch, and pairs once the handler accepts.
    /// </summary>
    public class DeviceInformationCustomPairing
    {
        private static readonly Random mRandom = new Random();
        private DeviceInformation mDevInfo;
        private StandInDevice mDevice;

        internal DeviceInformationCustomPairing(DeviceInformation devInfo, StandInDevice device)
        {
            mDevInfo = devInfo;
            mDevice = device;
        }

        public event TypedEventHandler<DeviceInformationCustomPairing, DevicePairingRequestedEventArgs> PairingRequested;

        /// <summary>
        /// ProtectionLevelUsed in the result is always the requested minimum in this stub, while
        /// Windows reports the protection level actually reached.
        /// </summary>
        public Task<DevicePairingResult> PairAsync(DevicePairingKinds pairingKindsSupported, DevicePairingProtectionLevel minProtectionLevel)
        {
            return Task.Run(() =>
            {
                if (mDevice.IsPaired)
                {
                    return new DevicePairingResult(DevicePairingResultStatus.AlreadyPaired, minProtectionLevel);
                }
                DevicePairingRequestedEventArgs args;
                if ((pairingKindsSupported & DevicePairingKinds.ConfirmOnly) != 0)
                {
                    args = new DevicePairingRequestedEventArgs(mDevInfo, DevicePairingKinds.ConfirmOnly, "");
                }
                else if ((pairingKindsSupported & DevicePairingKinds.ConfirmPinMatch) != 0)
                {
                    args = new DevicePairingRequestedEventArgs(mDevInfo, DevicePairingKinds.ConfirmPinMatch, mRandom.Next(1000000).ToString("D6"));
                }
                else
                {
                    return new DevicePairingResult(DevicePairingResultStatus.Failed, minProtectionLevel);
                }
                PairingRequested?.Invoke(this, args);
                if (!args.Accepted)
                {
                    return new DevicePairingResult(DevicePairingResultStatus.RejectedByHandler, minProtectionLevel);
                }
                mDevice.IsPaired = true;
                return new DevicePairingResult(DevicePairingResultStatus.Paired, minProtectionLevel);
            });
        }
    }

    public class DevicePairingRequestedEventArgs
    {
        internal DevicePairingRequestedEventArgs(DeviceInformation devInfo, DevicePairingKinds kind, string strPin)
        {
            DeviceInformation = devInfo;
            PairingKind = kind;
            Pin = strPin;
        }

        internal bool Accepted { get; private set; }
        public DeviceInformation DeviceInformation { get; }
        public DevicePairingKinds PairingKind { get; }
        public string Pin { get; }

        public void Accept()
        {
            Accepted = true;
        }

        public void Accept(string pin)
        {
            Accepted = (pin == Pin);
        }
    }

    public class DevicePairingResult
    {
        internal DevicePairingResult(DevicePairingResultStatus status, DevicePairingProtectionLevel protectionLevel)
        {
            Status = status;
            ProtectionLevelUsed = protectionLevel;
        }

        public DevicePairingResultStatus Status { get; }
        public DevicePairingProtectionLevel ProtectionLevelUsed { get; }
    }

    public class DeviceUnpairingResult
    {
        internal DeviceUnpairingResult(DeviceUnpairingResultStatus status)
        {
            Status = status;
        }

        public DeviceUnpairingResultStatus Status { get; }
    }
}
