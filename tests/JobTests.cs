/*
 * Drives each user job end to end through mTpFcns and the helper classes: adapter check, scan,
 * connect, readings, reconnect, disconnect, diagnostic log, CSV record and saved settings. Every
 * test uses the fixture's mTpFcns, mstrDir, ScanAsync and ConnectAsync, and the reading tests
 * share the buffer arrays below, which GetRdngs refills on each call. Some tests change
 * process-wide state (current directory, culture, registry values) and put it back, either before
 * asserting or in a finally block, so later tests start from the same state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Windows.Devices.Enumeration;
using Xunit;

namespace DalveVo.Tests
{
    /// <summary>
    /// One test a job, through TpFunctions and the classes the forms use, on the stand-in.
    /// </summary>
    public class JobTests : StandInFixture
    {
        /// <summary>
        /// Parallel arrays: index i of every array describes the same reading. Their length of 20
        /// matches the count GetRdngs passes, so the call is never told it has more room than the
        /// arrays hold.
        /// </summary>
        private float[] mfarrRdngs = new float[20];
        private byte[] mbarrUnits = new byte[20], mbarrYr = new byte[20], mbarrMo = new byte[20], mbarrDay = new byte[20];
        private byte[] mbarrHr = new byte[20], mbarrMin = new byte[20], mbarrSec = new byte[20];

        /// <summary>
        /// Fills the arrays from index 0 and returns how many readings were taken. The tests show
        /// that a second call made straight after returns 0, so each reading is handed out only
        /// once.
        /// </summary>
        private int GetRdngs()
        {
            return mTpFcns.TpGetRdngs(mfarrRdngs, mbarrUnits, mbarrYr, mbarrMo, mbarrDay, mbarrHr, mbarrMin, mbarrSec, 20);
        }

        [Fact]
        public async Task AdapterCheckPassesWithAnAdapterAndTellsWhyWithout()
        {
            // Passes with the fixture's default adapter setup.
            Assert.True(await mTpFcns.TpCheckAdapterAsync());

            // Pointing BLE_STANDIN at none.txt in the test folder makes the next check find no
            // adapter, as the asserts below show.
            Environment.SetEnvironmentVariable("BLE_STANDIN", Path.Combine(mstrDir, "none.txt"));
            Assert.False(await mTpFcns.TpCheckAdapterAsync());
            // After a failed check, TpGetCheckAdapterErr still returns the reason.
            Assert.Contains("no Bluetooth adapter", mTpFcns.TpGetCheckAdapterErr());
        }

        [Fact]
        public async Task ScanListsTheTl3sInRangeAndNoOtherDevice()
        {
            // The scan only starts discovery. Its list is cleared after the wait, so the asserts
            // see only what TpGetAvailTl3 fills in.
            List<TpBleAdvItem> listTl3 = await ScanAsync(2);
            await Task.Delay(1500);
            listTl3.Clear();

            // Returns the number of TL3s added. Only the two TL3 names appear, so other
            // advertising devices are filtered out.
            Assert.Equal(2, mTpFcns.TpGetAvailTl3(listTl3));
            // Sorted so that the result does not depend on discovery order.
            Assert.Equal(new[] { "Freezer TL3", "TL3 Lab" }, listTl3.Select(item => item.Name).OrderBy(name => name));
            TpBleAdvItem lab = listTl3.Find(item => item.Name == "TL3 Lab");
            // The address is the 48-bit value that the log writes as AA:BB:CC:DD:EE:01.
            Assert.Equal(0xAABBCCDDEE01UL, lab.Address);
            Assert.Equal(-60, lab.Rssi);
        }

        [Fact]
        public async Task ConnectPairsTheTl3AndReadsItsModelAndSerial()
        {
            await ConnectAsync("Freezer TL3");

            Assert.True(mTpFcns.TpIsConnected());
            // Model and serial can come back padded with NUL characters, so they are trimmed
            // before comparing.
            Assert.Equal("TL3B", (await mTpFcns.TpGetTl3Model("")).Trim('\0'));
            Assert.Equal("9871", (await mTpFcns.TpGetTl3Serial("")).Trim('\0'));
        }

        [Fact]
        public async Task ReadingsComeInOrderWithUnitsAndTheTl3sClock()
        {
            await ConnectAsync("Freezer TL3");
            await Task.Delay(2600);

            // After the 2.6 s wait exactly two readings are waiting, oldest first.
            Assert.Equal(2, GetRdngs());
            Assert.Equal(new[] { -0.50f, -0.75f }, mfarrRdngs.Take(2));
            Assert.Equal(new byte[] { 1, 1 }, mbarrUnits.Take(2));
            // The year is held as an offset from 2000 in one byte, so 26 becomes 2026. Index 1 is
            // the newer reading.
            DateTime dtTl3 = new DateTime(mbarrYr[1] + 2000, mbarrMo[1], mbarrDay[1], mbarrHr[1], mbarrMin[1], mbarrSec[1]);
            // The TL3's clock is expected to be three hours behind local time. The window of -1 to
            // 3 seconds absorbs the delay between the reading and this check.
            Assert.InRange((DateTime.Now.AddHours(-3) - dtTl3).TotalSeconds, -1, 3);
            // The buffer is drained by the call above.
            Assert.Equal(0, GetRdngs());
        }

        [Fact]
        public async Task ReconnectToTheSameTl3StartsItsReadingsAgain()
        {
            TpBleAdvItem tl3 = await ConnectAsync("TL3 Lab");
            // Scanning is stopped and readings are allowed to arrive before the disconnect. The
            // new scan must then list the same TL3 exactly once.
            await mTpFcns.TpStopScanAsync();
            await Task.Delay(1200);
            await mTpFcns.TpDisconnect();

            Assert.Single(await ScanAsync(2), item => item.GetDevId() == tl3.GetDevId());
            // Reconnects with the item kept from the first connection, not the one from the new
            // scan.
            Assert.True(await mTpFcns.TpConnect(tl3, new Progress<string>(), CancellationToken.None));
            await Task.Delay(1200);
            Assert.True(GetRdngs() >= 1);
            // 21.50 is the first reading again, so the readings start over after the reconnect.
            Assert.Equal(21.50f, mfarrRdngs[0]);
        }

        [Fact]
        public async Task DisconnectStopsTheReadingsAndUnpairs()
        {
            TpBleAdvItem tl3 = await ConnectAsync("TL3 Lab");
            await mTpFcns.TpDisconnect();
            // Drains anything received before the disconnect. The later call then shows that
            // nothing new arrived during the wait.
            GetRdngs();
            await Task.Delay(1500);

            Assert.False(mTpFcns.TpIsConnected());
            Assert.Equal(0, GetRdngs());
            // The pairing state comes from Windows device enumeration, so this checks that the
            // disconnect really unpaired the device.
            Assert.False((await DeviceInformation.FindAllAsync(tl3.GetDevId()))[0].Pairing.IsPaired);
        }

        [Fact]
        public async Task DiagnosticLogGetsDiscoveryPairingGattAndOwnEntriesInOrder()
        {
            string strCurDir = Environment.CurrentDirectory;
            // logging.cfg is read from the current directory and the log is written there.
            // Switching to mstrDir keeps both in the test folder, and the finally block restores
            // the directory even if an assert fails.
            Environment.CurrentDirectory = mstrDir;
            File.WriteAllText("logging.cfg", "log\n");
            try
            {
                // TpKeepLog must be set from the config before TpStartLog is called.
                Program.TpKeepLog = LogFile.CheckLogSettings();
                Assert.True(mTpFcns.TpStartLog(out string strError), strError);
                await ConnectAsync("TL3 Lab");
                mTpFcns.AddErrLogEntry("JobTests", "last entry");
                mTpFcns.TpStopLog();
                await Task.Delay(500);
            }
            finally
            {
                Environment.CurrentDirectory = strCurDir;
            }

            // Entries are matched by content. Only the test's own entry is checked by position,
            // which shows it was written after the discovery, pairing and GATT entries.
            string[] strarrLines = File.ReadAllLines(Path.Combine(mstrDir, "BLE_ERR_LOG_FILE.txt"));
            Assert.Contains(strarrLines, line => line.Contains("Device Watcher Added") && line.Contains("TL3 Lab"));
            Assert.Contains(strarrLines, line => line.Contains("Advertisement Watcher Received - Name: TL3 Lab, Address: AA:BB:CC:DD:EE:01"));
            Assert.Contains(strarrLines, line => line.Contains("Pair BLE Device - Name: TL3 Lab, result: True"));
            Assert.Contains(strarrLines, line => line.Contains("Write control point 1 - status: Success"));
            Assert.EndsWith("JobTests - last entry", strarrLines.Last());
        }

        [Fact]
        public void LogFileRecordIsWhatOpenReadsBackAndSaveAsWrites()
        {
            // a comma decimal separator must not split the reading's field
            CultureInfo oldCulture = CultureInfo.CurrentCulture;
            // The culture changes only around the constructor, so the expected 21.5000 with a dot
            // shows that the record's formatting ignores the culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            LoggedReadingsItem rdng = new LoggedReadingsItem("TL3", "100234", 21.5f, 0, new DateTime(2026, 3, 4, 5, 6, 7));
            CultureInfo.CurrentCulture = oldCulture;
            LogFileName.GetNewLogFileName("TL3", "100234", out string strFileName);
            LogFile logFile = new LogFile(mstrDir, strFileName, true);
            Assert.True(logFile.LogFileOpenWrite(out string strPath, out string strError), strError);
            Assert.True(logFile.LogFileWriteData(rdng.GetRecord(), out strError), strError);
            logFile.LogFileCloseWrite();

            // File name is the creation time as yyyy-MM-dd_HH-mm-ss, then model and serial, with a
            // .csv extension.
            Assert.Matches(@"^\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d_TL3_100234\.csv$", strFileName);
            string strLine = File.ReadAllLines(Path.Combine(mstrDir, strFileName)).Single();
            // Field order: model, serial, reading with four decimals, C for unit byte 0, time,
            // then date as month/day/year. Day 4 of month 3 gives 03/04/2026.
            Assert.Equal("TL3,100234,21.5000,C,05:06:07,03/04/2026", strLine);
            string[] parts = strLine.Split(',');
            // Building an item from the six text fields must give the same record again, so a line
            // read back from the file round-trips.
            Assert.Equal(strLine, new LoggedReadingsItem(parts[0], parts[1], parts[2], parts[3], parts[4], parts[5]).GetRecord());
        }

        [Fact]
        public void SettingsKeepTheAutoConnectTl3AndTheLogFolder()
        {
            ProgRegistry progRegistry = new ProgRegistry();
            // these are the user's own settings: they are put back at the end
            bool bOldAttempt = progRegistry.GetAttemptAutoConnect();
            progRegistry.GetAutoConnectId(out string strOldId);
            progRegistry.GetAutoConnectSerial(out string strOldSerial);
            progRegistry.GetDefaultFileDir(out string strOldDir);
            try
            {
                progRegistry.SetAttemptAutoConnect(true);
                progRegistry.SetAutoConnectId("BluetoothLE#id");
                progRegistry.SetAutoConnectSerial("100234");
                progRegistry.SetDefaultFileDir("C:\\Logs");

                // A fresh instance must read back the values, so they go through the registry and
                // not through object fields.
                ProgRegistry progRegistryNext = new ProgRegistry();
                Assert.True(progRegistryNext.GetAttemptAutoConnect());
                progRegistryNext.GetAutoConnectId(out string strId);
                progRegistryNext.GetAutoConnectSerial(out string strSerial);
                progRegistryNext.GetDefaultFileDir(out string strDir);
                // The folder comes back with a trailing backslash added: C:\Logs becomes C:\Logs\.
                Assert.Equal(("BluetoothLE#id", "100234", "C:\\Logs\\"), (strId, strSerial, strDir));
            }
            finally
            {
                progRegistry.SetAttemptAutoConnect(bOldAttempt);
                progRegistry.SetAutoConnectId(strOldId);
                progRegistry.SetAutoConnectSerial(strOldSerial);
                progRegistry.SetDefaultFileDir(strOldDir);
                // Mono's registry saves changed keys a few seconds later, maybe after the tests end
                RegistryKey regProgKey = (RegistryKey)typeof(ProgRegistry).GetField("_regProgKey", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(progRegistry);
                regProgKey.OpenSubKey("DEFAULTS").Flush();
                regProgKey.OpenSubKey("LAST_CONNECTED").Flush();
            }
        }
    }
}
