/*
 * Pairs and unpairs a Bluetooth device through Windows.Devices.Enumeration, and opens it as a
 * BluetoothLEDevice, starting from a DeviceInformation the caller already holds. Pairing and
 * unpairing share one busy flag, so a call made while another is still awaiting returns false at
 * once. Each operation keeps its last result status in a field that GetPairingStatus or
 * GetUnpairingStatus reads back after the returned Task completes. When Program.TpKeepLog is true,
 * progress and errors are raised as BleConnEvent entries for a subscriber to log. Exceptions
 * thrown while awaiting the WinRT operations are caught and turned into a Failed status or a null
 * device instead of being rethrown.
 */
using System;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using System.Diagnostics;

namespace DalveVo
{
    /// <summary>
    /// Carries one connection log entry: the operation kind and a formatted text message, both set
    /// in the constructor and read-only afterwards.
    /// </summary>
    public class BleConnEventArgs : EventArgs
    {
        private string _entry;
        private ConnEvent _event;
        public BleConnEventArgs(BleConnEventArgs.ConnEvent eEvent, string strEntry)
        {
            _event = eEvent;
            _entry = strEntry;
        }

        public ConnEvent Event
        {
            get { return _event; }
        }

        public string Entry
        {
            get { return _entry; }
        }

        /// <summary>
        /// Within BleConnect, unpairing messages are also raised with Pair, and CreateBleDevice
        /// raises Connect.
        /// </summary>
        public enum ConnEvent
        {
            Pair,
            PairReq,
            Unpair,
            Connect
        }
    }

    class BleConnect
    {
        /// <summary>
        /// Status of the latest PairBleDevice call: reset to Failed when an attempt starts, then
        /// replaced by the PairAsync result, by Failed on exception, or by
        /// OperationAlreadyInProgress for a rejected call.
        /// </summary>
        private DevicePairingResultStatus mDevPairingResStatus;
        private DeviceUnpairingResultStatus mDevUnpairingResStatus;
        /// <summary>
        /// Set while a pairing or an unpairing is awaiting and cleared once it completes, so each
        /// of the two operations blocks the other.
        /// </summary>
        private bool mIsBusy;

        /// <summary>
        /// Raised only while Program.TpKeepLog is true; with no subscribers the null-conditional
        /// call does nothing.
        /// </summary>
        public event EventHandler<BleConnEventArgs> BleConnEvent;

        // queries the device by its id; the result is always reported as not paired
        public async Task<Boolean> IsPaired(DeviceInformation devInfo)
        {
            bool bPaired = false;
            await DeviceInformation.FindAllAsync(devInfo.Id);
            return bPaired;
        }

        // attempts to pair BLE device using custom pairing
        public async Task<Boolean> PairBleDevice(DeviceInformation devInfo)
        {
            Debug.WriteLine("PairBleDevice");
            if (Program.TpKeepLog)
            {
                BleConnEvent?.Invoke(this, new BleConnEventArgs(BleConnEventArgs.ConnEvent.Pair,string.Format("Pair BLE Device start - Name: {0}",devInfo.Name)));
            }
            // A rejected call still overwrites the stored status, so GetPairingStatus then reports
            // OperationAlreadyInProgress rather than the outcome of the call that is still
            // running.
            if (mIsBusy)
            {
                mDevPairingResStatus = DevicePairingResultStatus.OperationAlreadyInProgress;
                if (Program.TpKeepLog)
                {
                    BleConnEvent?.Invoke(this, new BleConnEventArgs(BleConnEventArgs.ConnEvent.Pair, "Pair BLE Device - fail, already pairing"));
                }
                return false;
            }

            // Failed stays the answer if PairAsync never supplies a result.
            mDevPairingResStatus = DevicePairingResultStatus.Failed;
            mIsBusy = true;

            bool bConnectStatus = false;
            try
            {
                // These are the only ceremonies offered; the kind actually requested arrives in
                // PairingRequestedHandler while PairAsync is pending.
                DevicePairingKinds ceremoniesSelected = DevicePairingKinds.ConfirmOnly | DevicePairingKinds.ConfirmPinMatch;
                DevicePairingProtectionLevel protectionLevel = DevicePairingProtectionLevel.None;

                // Specify custom pairing with the selected ceremony types and protection level None
                DeviceInformationCustomPairing customPairing = devInfo.Pairing.Custom;

                // Subscribing before PairAsync is required because the pairing request is raised
                // during the await.
                customPairing.PairingRequested += PairingRequestedHandler;

                DevicePairingResult result = await customPairing.PairAsync(ceremoniesSelected, protectionLevel);
                
                mDevPairingResStatus = result.Status;
                Debug.WriteLine(string.Format("PairAsync result {0} protection level {1}", result.Status, result.ProtectionLevelUsed));

                // The handler is removed here and, if PairAsync throws, in the catch below.
                customPairing.PairingRequested -= PairingRequestedHandler;

                Debug.WriteLine(string.Format("PairAsync finish: {0}", mDevPairingResStatus));
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                devInfo.Pairing.Custom.PairingRequested -= PairingRequestedHandler;
                if (Program.TpKeepLog)
                {
                    BleConnEvent?.Invoke(this, new BleConnEventArgs(BleConnEventArgs.ConnEvent.Pair, e.Message));
                }
                mDevPairingResStatus = DevicePairingResultStatus.Failed;
            }

            // Cleared on both the success path and the caught-exception path so that later pair or
            // unpair calls are not rejected.
            mIsBusy = false;

            // AlreadyPaired counts as success, so pairing a device that is already paired returns
            // true; for example, a Paired result gives true, while Failed gives false.
            if( (mDevPairingResStatus == DevicePairingResultStatus.Paired) || (mDevPairingResStatus == DevicePairingResultStatus.AlreadyPaired) )
                 bConnectStatus = true;

            if (Program.TpKeepLog)
            {
                BleConnEvent?.Invoke(this, new BleConnEventArgs(BleConnEventArgs.ConnEvent.Pair, string.Format("Pair BLE Device - Name: {0}, result: {1}, status: {2}", devInfo.Name, bConnectStatus, mDevPairingResStatus)));
            }

            return bConnectStatus;
        }

        /// <summary>
        /// Returns the stored status of the most recent call, rejected calls included; before any
        /// call it holds the enum's default value.
        /// </summary>
        public DevicePairingResultStatus GetPairingStatus()
        {
            return mDevPairingResStatus;
        }

        // accepts the pairing request according to the requested pairing kind
        private void PairingRequestedHandler(DeviceInformationCustomPairing sender, DevicePairingRequestedEventArgs args)
        {
            Debug.WriteLine(string.Format("PairingRequestedHandler: {0} {1} {2}", args.PairingKind.ToString(), args.Pin, args.DeviceInformation.Name));
            if (Program.TpKeepLog)
            {
                BleConnEvent?.Invoke(this, new BleConnEventArgs(BleConnEventArgs.ConnEvent.Pair,string.Format("Pairing Requested Handler - pairing kind: {0}",args.PairingKind.ToString())));
            }
            // ConfirmOnly and DisplayPin are accepted without a PIN, while ProvidePin and
            // ConfirmPinMatch are accepted with the PIN carried in the request itself; any other
            // kind falls through and is not accepted.
            switch (args.PairingKind)
            {
                case DevicePairingKinds.ConfirmOnly:
                    args.Accept();
                    break;
                case DevicePairingKinds.DisplayPin:
                    args.Accept();
                    break;
                case DevicePairingKinds.ProvidePin:
                    args.Accept(args.Pin);
                    break;
                case DevicePairingKinds.ConfirmPinMatch:
                    args.Accept(args.Pin);
                    break;
            }
        }

        
        /// <summary>
        /// Works like PairBleDevice but for unpairing: rejected with OperationAlreadyInProgress
        /// while the shared busy flag is set, otherwise it returns true for Unpaired or
        /// AlreadyUnpaired and leaves the exact status for GetUnpairingStatus.
        /// </summary>
        public async Task<Boolean> UnpairBleDevice(DeviceInformation devInfo)
        {
            // The flag may have been set by a pairing still in progress, not only by another
            // unpairing.
            if (mIsBusy)
            {
                mDevUnpairingResStatus = DeviceUnpairingResultStatus.OperationAlreadyInProgress;
                if (Program.TpKeepLog)
                {
                    BleConnEvent?.Invoke(this, new BleConnEventArgs(BleConnEventArgs.ConnEvent.Pair, string.Format("Unpair BLE Device - Name: {0} fail: already unpairing", devInfo.Name)));
                }
                Debug.WriteLine("Unpairing Busy");
                return false;
            }
            mIsBusy = true;

            try
            {
                DeviceUnpairingResult result = await devInfo.Pairing.UnpairAsync();
                mDevUnpairingResStatus = result.Status;
                Debug.WriteLine(string.Format("UnpairAsync {0}", result.ToString()));
            }
            catch (Exception e)
            {
                if (Program.TpKeepLog)
                {
                    BleConnEvent?.Invoke(this, new BleConnEventArgs(BleConnEventArgs.ConnEvent.Pair, string.Format("Unpair BLE Device - exception: {0} ",e.Message)));
                }
                Debug.WriteLine(string.Format("UnpairAsync EXCEPTION {0}", e.Message));
                mDevUnpairingResStatus = DeviceUnpairingResultStatus.Failed;
            }

            Boolean bRet = false;
            if (mDevUnpairingResStatus == DeviceUnpairingResultStatus.Unpaired || mDevUnpairingResStatus == DeviceUnpairingResultStatus.AlreadyUnpaired)
            {
                bRet = true;
            }
            mIsBusy = false;
            Debug.WriteLine(string.Format("UnpairAsync result: {0}", mDevUnpairingResStatus));
            if (Program.TpKeepLog)
            {
                BleConnEvent?.Invoke(this, new BleConnEventArgs(BleConnEventArgs.ConnEvent.Pair, string.Format("Unpair BLE Device - Name: {0}, result: {1}", devInfo.Name, mDevUnpairingResStatus)));
            }
            return bRet;
        }

        /// <summary>
        /// Like GetPairingStatus, this reflects the most recent call, including one rejected
        /// because the busy flag was set.
        /// </summary>
        public DeviceUnpairingResultStatus GetUnpairingStatus()
        {
            return mDevUnpairingResStatus;
        }


        // gets winrt handle to a device
        public async Task<BluetoothLEDevice> CreateBleDevice(DeviceInformation devInfo)
        {
            BluetoothLEDevice bluetoothLeDevice = null;
            // Only names containing "TL3" are opened, using a case-sensitive match. Any other
            // device returns null without logging, the same result a failed open gives.
            if (!devInfo.Name.Contains("TL3"))
            {
                return null;
            }
            Debug.WriteLine(string.Format("CreateBleDevice {0}", devInfo.Name));
            if (Program.TpKeepLog)
            {
                BleConnEvent?.Invoke(this, new BleConnEventArgs(BleConnEventArgs.ConnEvent.Connect, string.Format("Create BLE Device - Name: {0}", devInfo.Name)));
            }
            try
            {
                // FromIdAsync can complete with null instead of throwing; both outcomes end in a
                // null return, and the log entry tells them apart.
                bluetoothLeDevice = await BluetoothLEDevice.FromIdAsync(devInfo.Id);

                if (Program.TpKeepLog)
                {
                    if (bluetoothLeDevice != null)
                    {
                        BleConnEvent?.Invoke(this, new BleConnEventArgs(BleConnEventArgs.ConnEvent.Connect, string.Format("BluetoothLEDevice.FromIdAsync Name: {0}, status: {1}", bluetoothLeDevice.Name, bluetoothLeDevice.ConnectionStatus.ToString())));
                    }
                    else
                    {
                        BleConnEvent?.Invoke(this, new BleConnEventArgs(BleConnEventArgs.ConnEvent.Connect, string.Format("BluetoothLEDevice.FromIdAsync fail")));
                    }
                }
            }
            catch (Exception ex)
            {
                if (Program.TpKeepLog)
                {
                    BleConnEvent?.Invoke(this, new BleConnEventArgs(BleConnEventArgs.ConnEvent.Connect, string.Format("BluetoothLEDevice.FromIdAsync EXCEPTION {0}", ex.Message)));
                }
                Debug.WriteLine(string.Format("FromIdAsync exception: {0}", ex.Message));
                bluetoothLeDevice = null;
            }

            return bluetoothLeDevice;
        }

    }
}
