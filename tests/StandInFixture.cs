using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// the stand-in's file is named by one environment variable, so the tests take turns
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalveVo.Tests
{
    /// <summary>
    /// Each test gets a BLE_STANDIN file of its own, so pairing starts afresh, and a new
    /// TpFunctions as Program makes it.
    /// </summary>
    public abstract class StandInFixture : IDisposable
    {
        protected const string Lab = "TL3 Lab | aa:bb:cc:dd:ee:01 | -60 | TL3 | 100234 | 0 | 21.50C 21.75C 22.00C";
        protected const string Freezer = "Freezer TL3 | aa:bb:cc:dd:ee:02 | -85 | TL3B | 9871 | -3 | -0.50F -0.75F";
        protected const string Band = "Band | 11:22:33:44:55:66 | -50";

        internal TpFunctions mTpFcns = new TpFunctions();
        protected string mstrDir = Path.Combine(Path.GetTempPath(), "dalvevo-" + Guid.NewGuid().ToString("N"));

        protected StandInFixture()
        {
            Directory.CreateDirectory(mstrDir);
            SetStandIn(Lab, Freezer, Band);
        }

        protected void SetStandIn(params string[] strarrLines)
        {
            string strPath = Path.Combine(mstrDir, Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(strPath, strarrLines);
            Environment.SetEnvironmentVariable("BLE_STANDIN", strPath);
        }

        // scans until the TL3s are listed, as the connect dialog's timer does
        internal async Task<List<TpBleAdvItem>> ScanAsync(int iExpected)
        {
            Assert.True(mTpFcns.TpStartScan());
            List<TpBleAdvItem> listTl3 = new List<TpBleAdvItem>();
            for (int i = 0; i < 50 && listTl3.Count < iExpected; i++)
            {
                await Task.Delay(200);
                listTl3.Clear();
                mTpFcns.TpGetAvailTl3(listTl3);
            }
            return listTl3;
        }

        internal async Task<TpBleAdvItem> ConnectAsync(string strName)
        {
            TpBleAdvItem tl3 = (await ScanAsync(2)).Find(item => item.Name == strName);
            Assert.True(await mTpFcns.TpConnect(tl3, new Progress<string>(), CancellationToken.None));
            return tl3;
        }

        public void Dispose()
        {
            mTpFcns.TpStopScanAsync().Wait();
            mTpFcns.TpDisconnect().Wait();
            Program.TpKeepLog = false;
        }
    }
}
