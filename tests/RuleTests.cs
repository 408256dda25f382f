/*
 * Checks the smaller rules the jobs rely on: the Readings ring buffer, BLE address parsing, the
 * mapping from RSSI to signal-bar image, wrapping a device whose address is null, connect failure
 * for an unknown device, and the order of scan start and stop calls. The device tests reach the
 * TL3s through the fixture's ScanAsync and mTpFcns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using Xunit;

namespace DalveVo.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests : StandInFixture
    {
        /// <summary>
        /// Builds a reading of exactly RdngLen bytes, with a tag in byte 0 so it can be recognised
        /// when read back.
        /// </summary>
        private static byte[] Rdng(byte bTag)
        {
            byte[] barrRdng = new byte[Readings.RdngLen];
            barrRdng[0] = bTag;
            return barrRdng;
        }

        [Fact]
        public void ReadingsOverwriteTheOldestWhenFullAndRefuseShortArrays()
        {
            Readings rdngs = new Readings(3);
            byte[] barrShort = new byte[Readings.RdngLen - 1];
            // A write that is too short is refused and stores nothing. With capacity 3, the fourth
            // write still succeeds and drops reading 1.
            Assert.False(rdngs.Write(barrShort));
            for (byte b = 1; b <= 4; b++)
            {
                Assert.True(rdngs.Write(Rdng(b)));
            }

            // A read into a short array fails and removes nothing, since all three readings still
            // come out afterwards.
            Assert.False(rdngs.Read(ref barrShort));
            List<byte> listRead = new List<byte>();
            byte[] barrRdng = new byte[Readings.RdngLen];
            // Read returns false once the buffer is empty, which ends the loop.
            while (rdngs.Read(ref barrRdng))
            {
                listRead.Add(barrRdng[0]);
            }
            Assert.Equal(new byte[] { 2, 3, 4 }, listRead);
        }

        [Fact]
        public void BleAddressTextParsesOnlyWhenWholeAndHex()
        {
            ulong ulAddr = 0;
            // Hex digits in either case, six groups, first group most significant: aa becomes the
            // top byte of 0xAABBCCDDEE0F.
            Assert.True(Utilities.BleAddrStringToULong("aa:bb:cc:dd:ee:0F", ref ulAddr));
            Assert.Equal(0xAABBCCDDEE0FUL, ulAddr);

            ulAddr = 0;
            // Five groups fail, and so does the non-hex digit G.
            Assert.False(Utilities.BleAddrStringToULong("aa:bb:cc:dd:ee", ref ulAddr));
            Assert.False(Utilities.BleAddrStringToULong("aa:bb:cc:dd:ee:0G", ref ulAddr));
        }

        [Fact]
        public void SignalBarsStayWithinTheFiveImagesAtBothEnds()
        {
            // _signal is the private array of bar images. The bar count is its index.
            FieldInfo signalField = typeof(TpDispBleAdvItem).GetField("_signal", BindingFlags.NonPublic | BindingFlags.Instance);
            // Boundary pairs: -73 gives 3 bars and -72 gives 4. Values down to -127 give 0 and 0
            // gives 4, so the index never leaves the array.
            foreach ((short shRssi, int iBars) in new (short, int)[] { (-127, 0), (-96, 0), (-73, 3), (-72, 4), (0, 4) })
            {
                TpDispBleAdvItem item = new TpDispBleAdvItem(new TpBleAdvItem(1, "TL3", shRssi, "id", DeviceInformationKind.AssociationEndpoint, false));
                Assert.Same(((Bitmap[])signalField.GetValue(item))[iBars], item.Signal);
            }
        }

        [Fact]
        public async Task DeviceWhoseAddressIsNullIsKeptWithoutAnAddress()
        {
            string strId = (await ScanAsync(2)).Find(item => item.Name == "TL3 Lab").GetDevId();
            DeviceInformation devInfo = (await DeviceInformation.FindAllAsync(strId))[0];
            ((IDictionary<string, object>)devInfo.Properties)["System.Devices.Aep.DeviceAddress"] = null;

            // The address property was set to null in the device's property bag before wrapping.
            FoundDeviceInformation found = new FoundDeviceInformation(devInfo);
            Assert.Equal("TL3 Lab", found.Name);
            Assert.Null(found.Address);
            // With no address, AddrInt falls back to 0.
            Assert.Equal(0UL, found.AddrInt);
        }

        [Fact]
        public async Task ConnectToADeviceNoLongerFoundGivesTheReason()
        {
            await ScanAsync(2);
            // This id was never found by the scan, so connecting has nothing to connect to.
            TpBleAdvItem gone = new TpBleAdvItem(1, "TL3 Gone", -60, "BluetoothLE#gone", DeviceInformationKind.AssociationEndpoint, false);
            string strError = "";

            Assert.False(await mTpFcns.TpConnect(gone, new Progress<string>(), CancellationToken.None));
            mTpFcns.TpGetLastError(ref strError);
            // The reason is the device name followed by "not found, scan again".
            Assert.Equal("TL3 Gone not found, scan again", strError);
            Assert.False(mTpFcns.TpIsConnected());
        }

        [Fact]
        public async Task ScanStopsAndStartsOnlyOnceEachAsTheDialogCallsThem()
        {
            // A stop before any scan must not stop the next scan from working.
            await mTpFcns.TpStopScanAsync();
            Assert.Equal(2, (await ScanAsync(2)).Count);
            // A start after the scan reports success, and two stops in a row are both accepted.
            Assert.True(mTpFcns.TpStartScan());
            await mTpFcns.TpStopScanAsync();
            await mTpFcns.TpStopScanAsync();

            // With scanning stopped, TpGetAvailTl3 returns -1 instead of a count. The scan after
            // it still finds both TL3s.
            Assert.Equal(-1, mTpFcns.TpGetAvailTl3(new List<TpBleAdvItem>()));
            Assert.Equal(2, (await ScanAsync(2)).Count);
        }
    }
}
