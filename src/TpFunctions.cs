using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;

namespace DalveVo
{
    /// <summary>
    /// The forms' way to the TL3: adapter check, scan, pair and connect, readings, disconnect and
    /// the diagnostic log. Program holds the one instance.
    /// </summary>
    class TpFunctions
    {
        private const int MaxBufferedRdngs = 600;
        private const string ErrLogFileName = "BLE_ERR_LOG_FILE.txt";

        private BleDiscover mBleDiscover = new BleDiscover();
        private BleConnect mBleConnect = new BleConnect();
        private BleComm mBleComm;
        private DeviceInformation mDevInfo;
        // filled by the notifications on another thread, emptied by TpGetRdngs; locked on itself
        private Readings mRdngs = new Readings(MaxBufferedRdngs);
        private ErrorLogFile mErrLogFile;
        private FifoExecution mLogQueue = new FifoExecution();
        private bool mbScanning;
        private bool mbConnected;
        private string mstrAdapterErr = "";
        private string mstrLastError = "";

        public TpFunctions()
        {
            mBleDiscover.BleDiscEvent += (sender, args) => AddLogEntry(args.Entry);
            mBleConnect.BleConnEvent += (sender, args) => AddLogEntry(args.Entry);
        }

        public async Task<bool> TpCheckAdapterAsync()
        {
            try
            {
                BluetoothAdapter adapter = await BluetoothAdapter.GetDefaultAsync();
                if (adapter == null)
                {
                    mstrAdapterErr = "no Bluetooth adapter found";
                    return false;
                }
                if (!adapter.IsLowEnergySupported)
                {
                    mstrAdapterErr = "the Bluetooth adapter does not support Low Energy";
                    return false;
                }
            }
            catch (Exception ex)
            {
                mstrAdapterErr = ErrorText(ex);
                return false;
            }
            mstrAdapterErr = "";
            return true;
        }

        public string TpGetCheckAdapterErr()
        {
            return mstrAdapterErr;
        }

        // BleDiscover opens its lists on start and disposes them on stop, so a start only starts a
        // stopped scan and a stop only stops a started one, even one whose watchers failed
        public bool TpStartScan()
        {
            if (mbScanning)
            {
                return true;
            }
            mbScanning = true;
            return mBleDiscover.StartBleDeviceWatcher();
        }

        public async Task TpStopScanAsync()
        {
            if (mbScanning)
            {
                mbScanning = false;
                await mBleDiscover.StopBleDeviceWatcherAsync();
            }
        }

        // adds the TL3s found so far to listTl3; -1 when there is no list to be had
        public int TpGetAvailTl3(List<TpBleAdvItem> listTl3)
        {
            List<FoundBleAdvDevInfo> listFound = new List<FoundBleAdvDevInfo>();
            if (!mbScanning)
            {
                return -1;
            }
            int iFound = mBleDiscover.GetEnumeratedDeviceList(ref listFound);
            foreach (FoundBleAdvDevInfo found in listFound)
            {
                listTl3.Add(new TpBleAdvItem(found.AddrInt, found.LocalName, found.Rssi, found.Id, found.Kind, found.IsPaired));
            }
            return iFound;
        }

        /// <summary>
        /// Pairs, opens and starts the readings of a TL3 found by the scan. On false, TpGetLastError
        /// gives the reason; TpDisconnect undoes what was done.
        /// </summary>
        public async Task<bool> TpConnect(TpBleAdvItem tpItem, IProgress<string> progress, CancellationToken token)
        {
            mstrLastError = "";
            try
            {
                progress.Report(string.Format("Finding {0}", tpItem.Name));
                mDevInfo = mbScanning ? mBleDiscover.FoundDeviceFromId(tpItem.GetDevId()) : null;
                if (mDevInfo == null)
                {
                    return Fail(string.Format("{0} not found, scan again", tpItem.Name));
                }
                if (token.IsCancellationRequested)
                {
                    return Fail("cancelled");
                }
                progress.Report(string.Format("Pairing with {0}", tpItem.Name));
                if (!await mBleConnect.PairBleDevice(mDevInfo))
                {
                    return Fail(string.Format("pairing status: {0}", mBleConnect.GetPairingStatus()));
                }
                if (token.IsCancellationRequested)
                {
                    return Fail("cancelled");
                }
                progress.Report(string.Format("Opening {0}", tpItem.Name));
                BluetoothLEDevice bleDevice = await mBleConnect.CreateBleDevice(mDevInfo);
                if (bleDevice == null)
                {
                    return Fail(string.Format("{0} could not be opened", tpItem.Name));
                }
                mBleComm = new BleComm(bleDevice);
                mBleComm.CommEvent += (sender, args) => AddLogEntry(args.Entry);
                mBleComm.NotifEvent += BleComm_NotifEvent;
                mBleComm.ConnStatEvent += BleComm_ConnStatEvent;
                if (token.IsCancellationRequested)
                {
                    return Fail("cancelled");
                }
                progress.Report(string.Format("Starting the readings of {0}", tpItem.Name));
                lock (mRdngs)
                {
                    mRdngs.Clear();
                }
                if (!await mBleComm.StartAsync())
                {
                    return Fail(mBleComm.GetLastError());
                }
            }
            catch (Exception ex)
            {
                return Fail(ErrorText(ex));
            }
            mbConnected = true;
            return true;
        }

        public void TpGetLastError(ref string strError)
        {
            strError = mstrLastError;
        }

        // the model read from the TL3, or strModel when it can't be read
        public async Task<string> TpGetTl3Model(string strModel)
        {
            return (mBleComm == null ? null : await mBleComm.ReadModelAsync()) ?? strModel;
        }

        public async Task<string> TpGetTl3Serial(string strSerial)
        {
            return (mBleComm == null ? null : await mBleComm.ReadSerialAsync()) ?? strSerial;
        }

        public bool TpIsConnected()
        {
            return mbConnected;
        }

        // stops the readings, closes and unpairs whatever TpConnect got to
        public async Task TpDisconnect()
        {
            mbConnected = false;
            if (mBleComm != null)
            {
                await mBleComm.StopAsync();
                mBleComm.Close();
                mBleComm = null;
            }
            if (mDevInfo != null)
            {
                await mBleConnect.UnpairBleDevice(mDevInfo);
                mDevInfo = null;
            }
        }

        /// <summary>
        /// Moves up to iMaxRdngs buffered readings, oldest first, into the arrays and returns how
        /// many. The year is as the TL3 sends it, years since 2000.
        /// </summary>
        public int TpGetRdngs(float[] farrRdngs, byte[] barrUnits, byte[] barrYr, byte[] barrMo, byte[] barrDay,
            byte[] barrHr, byte[] barrMin, byte[] barrSec, int iMaxRdngs)
        {
            byte[] barrRdng = new byte[Readings.RdngLen];
            int iNumRdngs = 0;
            lock (mRdngs)
            {
                while (iNumRdngs < iMaxRdngs && mRdngs.Read(ref barrRdng))
                {
                    farrRdngs[iNumRdngs] = BitConverter.ToSingle(barrRdng, 0);
                    barrUnits[iNumRdngs] = barrRdng[4];
                    barrYr[iNumRdngs] = barrRdng[5];
                    barrMo[iNumRdngs] = barrRdng[6];
                    barrDay[iNumRdngs] = barrRdng[7];
                    barrHr[iNumRdngs] = barrRdng[8];
                    barrMin[iNumRdngs] = barrRdng[9];
                    barrSec[iNumRdngs] = barrRdng[10];
                    iNumRdngs++;
                }
            }
            return iNumRdngs;
        }

        // opens the diagnostic log in the working folder
        public bool TpStartLog(out string strError)
        {
            mErrLogFile = new ErrorLogFile(Environment.CurrentDirectory, ErrLogFileName, true);
            return mErrLogFile.LogFileOpenWrite(out strError);
        }

        // closes the log once the entries queued before it are written
        public void TpStopLog()
        {
            ErrorLogFile errLogFile = mErrLogFile;
            mErrLogFile = null;
            if (errLogFile != null)
            {
                mLogQueue.QueueUserWorkItem(state => ((ErrorLogFile)state).FileCloseWrite(), errLogFile);
            }
        }

        public void AddErrLogEntry(string strSource, string strMessage)
        {
            AddLogEntry(string.Format("{0} - {1}", strSource, strMessage));
        }

        // time-stamped and queued together, so the entries are written in time order
        private void AddLogEntry(string strEntry)
        {
            ErrorLogFile errLogFile = mErrLogFile;
            if (errLogFile != null)
            {
                lock (mLogQueue)
                {
                    string strLine = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, strEntry);
                    mLogQueue.QueueUserWorkItem(state => errLogFile.FileWriteData((string)state), strLine);
                }
            }
        }

        private void BleComm_NotifEvent(object sender, BleDevNotifEventArgs args)
        {
            byte[] barrRdng = new byte[Readings.RdngLen];
            args.GetRdng(barrRdng);
            lock (mRdngs)
            {
                mRdngs.Write(barrRdng);
            }
        }

        // a TL3 that drops by itself is no longer connected
        private void BleComm_ConnStatEvent(object sender, BleDevConnStatEventArgs args)
        {
            if (args.Stat == BluetoothConnectionStatus.Disconnected)
            {
                mbConnected = false;
            }
        }

        private bool Fail(string strReason)
        {
            mstrLastError = strReason;
            return false;
        }

        // the HResults that BleErrorCodes knows get their name, others the exception's message
        private static string ErrorText(Exception ex)
        {
            if (ex.HResult == BleErrorCodes.BLUETOOTH_ATT_WRITE_NOT_PERMITTED)
                return "write not permitted, pairing failed";
            if (ex.HResult == BleErrorCodes.BLUETOOTH_ATT_INVALID_PDU)
                return "invalid PDU, pairing rejected or failed";
            if (ex.HResult == BleErrorCodes.ACCESSDENIED)
                return "access is denied";
            if (ex.HResult == BleErrorCodes.DEVICE_NOT_AVAILABLE)
                return "the device is not available";
            return ex.Message;
        }
    }
}
