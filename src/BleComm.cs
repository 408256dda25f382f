/*
 * Drives one TL3 over Bluetooth LE. StartAsync finds the custom service and its four
 * characteristics, subscribes to the notify characteristic and writes the start byte to the
 * control point. After that, each notified packet goes unchanged to NotifEvent. StopAsync undoes
 * the last two steps in reverse order, and Close detaches the status handler and disposes the
 * device. Each GATT step is reported through LogEvent, and a failed step leaves a message for
 * GetLastError; the public methods themselves only return false or null. ConnStatEvent passes on
 * every connection status change from construction until Close.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Security.Cryptography;

namespace DalveVo
{
    /// <summary>
    /// Talks to a connected TL3 through its custom GATT service: starts and stops the readings,
    /// reads model and serial, and hands on each notified reading and each connection status
    /// change. Each step raises a CommEvent entry when Program.TpKeepLog is set.
    /// </summary>
    class BleComm
    {
        /// <summary>
        /// The one-byte command written to the control point: 1 starts the readings and 0 stops
        /// them.
        /// </summary>
        private const byte ContPtStart = 1;
        private const byte ContPtStop = 0;

        private BluetoothLEDevice mBleDevice;
        private GattCharacteristic mContPtChar;
        private GattCharacteristic mNotifChar;
        private GattCharacteristic mModelChar;
        private GattCharacteristic mSerialChar;
        /// <summary>
        /// Holds the message of the most recent failed step. A later success never clears it, so it
        /// only means something right after a call returned false or null.
        /// </summary>
        private string mstrError = "";

        /// <summary>
        /// Raised only while Program.TpKeepLog is set; NotifEvent and ConnStatEvent are raised
        /// either way.
        /// </summary>
        public event EventHandler<BleCommLogEventArgs> CommEvent;
        public event EventHandler<BleDevNotifEventArgs> NotifEvent;
        public event EventHandler<BleDevConnStatEventArgs> ConnStatEvent;

        public BleComm(BluetoothLEDevice bleDevice)
        {
            mBleDevice = bleDevice;
            // Subscribes at once, so a ConnStatEvent handler attached before StartAsync also sees
            // a connect caused by its first GATT request.
            mBleDevice.ConnectionStatusChanged += BleDevice_ConnectionStatusChanged;
        }

        public string GetLastError()
        {
            return mstrError;
        }

        // gets the custom service and its characteristics, turns notifications on and starts the readings
        public async Task<bool> StartAsync()
        {
            GattDeviceServicesResult svcResult = await mBleDevice.GetGattServicesForUuidAsync(TpCustomUuids.TpCustSvcUuid);
            LogEvent(BleCommLogEventArgs.CommEvent.GetTpCustSvc, string.Format("Get TP custom service - status: {0}, found: {1}", svcResult.Status, svcResult.Services.Count));
            // A Success reply that lists no service is treated as a failure too. When more than
            // one service matches, only the first is used.
            if (svcResult.Status != GattCommunicationStatus.Success || svcResult.Services.Count == 0)
            {
                mstrError = string.Format("TL3 service not found - GATT status: {0}", svcResult.Status);
                return false;
            }
            GattDeviceService tpCustSvc = svcResult.Services[0];
            // All four lookups run even after one fails, and each failure overwrites mstrError, so
            // GetLastError names the last characteristic that was missing.
            mContPtChar = await GetCharacteristicAsync(tpCustSvc, TpCustomUuids.TpCustSvcContPtUuid, "ContPt");
            mNotifChar = await GetCharacteristicAsync(tpCustSvc, TpCustomUuids.TpCustSvcNotifUuid, "Notif");
            mModelChar = await GetCharacteristicAsync(tpCustSvc, TpCustomUuids.TpCustSvcModelUuid, "Model");
            mSerialChar = await GetCharacteristicAsync(tpCustSvc, TpCustomUuids.TpCustSvcSerialUuid, "Serial");
            if (mContPtChar == null || mNotifChar == null || mModelChar == null || mSerialChar == null)
            {
                return false;
            }

            // The handler is attached before notifications are turned on, so a packet sent right
            // after the descriptor write still has a receiver.
            mNotifChar.ValueChanged += NotifChar_ValueChanged;
            if (!await WriteNotifAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify, BleCommLogEventArgs.CommEvent.SetNotifOn))
            {
                return false;
            }
            // Start is written only after notifications were turned on. If this write fails,
            // notifications stay on until StopAsync turns them off.
            return await WriteContPtAsync(ContPtStart, BleCommLogEventArgs.CommEvent.SetContPtStart);
        }

        // stops the readings and turns notifications off
        public async Task StopAsync()
        {
            // The null checks let StopAsync follow a StartAsync that failed part way. Failed
            // writes here are only logged and stored in mstrError, never returned.
            if (mContPtChar != null)
            {
                await WriteContPtAsync(ContPtStop, BleCommLogEventArgs.CommEvent.SetContPtStop);
            }
            if (mNotifChar != null)
            {
                await WriteNotifAsync(GattClientCharacteristicConfigurationDescriptorValue.None, BleCommLogEventArgs.CommEvent.SetNotifOff);
                // The handler is detached only after the descriptor write, so a packet arriving
                // while notifications are being turned off still reaches NotifEvent.
                mNotifChar.ValueChanged -= NotifChar_ValueChanged;
            }
        }

        public void Close()
        {
            // Unsubscribing before disposing ensures no status change is passed on after Close.
            mBleDevice.ConnectionStatusChanged -= BleDevice_ConnectionStatusChanged;
            mBleDevice.Dispose();
        }

        // ASCII, padded with NULs as the TL3 sends it; null when the read fails
        public Task<string> ReadModelAsync()
        {
            return ReadStringAsync(mModelChar, BleCommLogEventArgs.CommEvent.GetModel);
        }

        /// <summary>
        /// Like ReadModelAsync but for the serial characteristic. Both need a StartAsync that found
        /// all characteristics, since they read the fields it set.
        /// </summary>
        public Task<string> ReadSerialAsync()
        {
            return ReadStringAsync(mSerialChar, BleCommLogEventArgs.CommEvent.GetSerial);
        }

        /// <summary>
        /// Returns the first characteristic with the UUID, or null after storing an error; strName
        /// only labels the log and error text.
        /// </summary>
        private async Task<GattCharacteristic> GetCharacteristicAsync(GattDeviceService tpCustSvc, Guid uuid, string strName)
        {
            GattCharacteristicsResult result = await tpCustSvc.GetCharacteristicsForUuidAsync(uuid);
            LogEvent(BleCommLogEventArgs.CommEvent.GetTpCustChar, string.Format("Get TP custom characteristic {0} - status: {1}, found: {2}", strName, result.Status, result.Characteristics.Count));
            if (result.Status != GattCommunicationStatus.Success || result.Characteristics.Count == 0)
            {
                mstrError = string.Format("TL3 characteristic {0} not found - GATT status: {1}", strName, result.Status);
                return null;
            }
            return result.Characteristics[0];
        }

        private async Task<bool> WriteNotifAsync(GattClientCharacteristicConfigurationDescriptorValue value, BleCommLogEventArgs.CommEvent eEvent)
        {
            GattCommunicationStatus status = await mNotifChar.WriteClientCharacteristicConfigurationDescriptorAsync(value);
            LogEvent(eEvent, string.Format("Set notifications {0} - status: {1}", value, status));
            return CheckStatus(status, "notifications");
        }

        private async Task<bool> WriteContPtAsync(byte bCommand, BleCommLogEventArgs.CommEvent eEvent)
        {
            GattCommunicationStatus status = await mContPtChar.WriteValueAsync(CryptographicBuffer.CreateFromByteArray(new byte[] { bCommand }));
            LogEvent(eEvent, string.Format("Write control point {0} - status: {1}", bCommand, status));
            return CheckStatus(status, "control point");
        }

        private async Task<string> ReadStringAsync(GattCharacteristic characteristic, BleCommLogEventArgs.CommEvent eEvent)
        {
            GattReadResult result = await characteristic.ReadValueAsync();
            string strValue = null;
            // The step name in the error is the enum name, so a failed model read stores "TL3
            // GetModel failed - GATT status: ...".
            if (CheckStatus(result.Status, eEvent.ToString()))
            {
                // Decoded without trimming. For example, a 16-byte value holding a 9-character
                // model returns a 16-character string ending in 7 NULs.
                strValue = Encoding.ASCII.GetString(Utilities.ReadBufferToBytes(result.Value));
            }
            // Only the logged text has its NULs trimmed. On failure strValue is null, and the
            // entry shows an empty value.
            LogEvent(eEvent, string.Format("Read {0} - status: {1}, value: {2}", eEvent, result.Status, strValue?.Trim('\0')));
            return strValue;
        }

        private bool CheckStatus(GattCommunicationStatus status, string strStep)
        {
            if (status != GattCommunicationStatus.Success)
            {
                mstrError = string.Format("TL3 {0} failed - GATT status: {1}", strStep, status);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs on the thread Windows uses to deliver GATT notifications, not the UI thread, so
        /// NotifEvent handlers must marshal any UI work themselves.
        /// </summary>
        private void NotifChar_ValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            byte[] barrRdng = Utilities.ReadBufferToBytes(args.CharacteristicValue);
            LogEvent(BleCommLogEventArgs.CommEvent.RecvNotif, string.Format("Notification received - {0}", BitConverter.ToString(barrRdng)));
            NotifEvent?.Invoke(this, new BleDevNotifEventArgs(barrRdng));
        }

        private void BleDevice_ConnectionStatusChanged(BluetoothLEDevice sender, object args)
        {
            LogEvent(BleCommLogEventArgs.CommEvent.StatChanged, string.Format("Connection status changed - Name: {0}, status: {1}", sender.Name, sender.ConnectionStatus));
            ConnStatEvent?.Invoke(this, new BleDevConnStatEventArgs(sender.ConnectionStatus));
        }

        /// <summary>
        /// Callers format the entry text even when logging is off; only the raising of the event is
        /// skipped.
        /// </summary>
        private void LogEvent(BleCommLogEventArgs.CommEvent eEvent, string strEntry)
        {
            if (Program.TpKeepLog)
            {
                CommEvent?.Invoke(this, new BleCommLogEventArgs(eEvent, strEntry));
            }
        }
    }
}
