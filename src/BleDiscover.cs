using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
//
using Windows.Devices.Enumeration;
using Windows.Devices.Bluetooth.Advertisement;

namespace DalveVo
{

  class BleDiscover
  {
    // add Debug to options
#if DEBUG
    public delegate void WriteLog(string strMsg);
#endif
    string mstrError = "";

    List<FoundDeviceInformation> mDevFound;
    List<FoundBleAdvInfo> mBleFound;
    DeviceWatcher mDevWatcher;
    BluetoothLEAdvertisementWatcher mBleAdvWatcher;

    SemaphoreSlim msemDevKnown;
    SemaphoreSlim msemBleAdvWatcher;

    private const int WaitTimeoutMs = 150;

    public DateTimeOffset mtmLastAdvPurge;

    private TaskCompletionSource<bool> mTaskComplete;


    private System.Timers.Timer mAwaitTimer;



    public event EventHandler<BleDiscEventArgs> BleDiscEvent;

    private void BleDiscoverOpen()
    {
      mDevFound = new List<FoundDeviceInformation>();
      mBleFound = new List<FoundBleAdvInfo>();

      mDevWatcher = null;
      mBleAdvWatcher = null;

      msemDevKnown = new SemaphoreSlim(1);
      msemBleAdvWatcher = new SemaphoreSlim(1);

      mtmLastAdvPurge = DateTimeOffset.Now;

    }

    private void BleDiscoverClose()
    {     
      mDevFound = null;

      mBleFound = null;
   
      mDevWatcher = null;
      mBleAdvWatcher = null;

      msemDevKnown.Dispose();
      msemDevKnown = null;

      msemBleAdvWatcher.Dispose();
      msemBleAdvWatcher = null;
    }




    // Public interface
    public bool StartBleDeviceWatcher()
    {
      bool bSuccess = false;

      BleDiscoverOpen();

      if (true == StartDeviceWatcher())
      {
        bSuccess = StartBLEAdvertisementWatcher();
      }

      return bSuccess;

    }

    // Public interface
    public async Task<bool> StopBleDeviceWatcherAsync()
    {
      bool bSuccess = false;

      bSuccess = await StopDeviceWatcherAsync();

      StopBLEAdvertisementWatcher();

      BleDiscoverClose();

      return bSuccess;

    }


    private bool StartDeviceWatcher()
    {
      bool bSuccess = false;
      DeviceWatcherStatus devWatcherStatus;

      if (mDevWatcher != null)
      {
        return false;
      }

      if (!msemDevKnown.Wait(WaitTimeoutMs))
      {
        return false;
      }

      mDevFound.Clear();
      msemDevKnown.Release();

      // additionalProperties : "System.Devices.Aep.DeviceAddress" for BLE

      string[] requestedProperties = { "System.Devices.Aep.DeviceAddress", "System.Devices.Aep.IsPaired" };

      //  "{bb7bb05e-5972-42b5-94fc-76eaa7084d49}" is a property store constant name for Bluetooth LE.
      string aqsFilter = "(System.Devices.Aep.ProtocolId:=\"{bb7bb05e-5972-42b5-94fc-76eaa7084d49}\")";

      mDevWatcher = DeviceInformation.CreateWatcher(aqsFilter, requestedProperties, DeviceInformationKind.AssociationEndpoint);

      // added by enumeration and during enumeration
      mDevWatcher.Added += DeviceWatcher_Added;

      // sent when device is updated
      mDevWatcher.Updated += DeviceWatcher_Updated;

      mDevWatcher.Removed += DeviceWatcher_Removed;

      // when initial enumeration is completed
      mDevWatcher.EnumerationCompleted += DeviceWatcher_EnumerationCompleted;

      mDevWatcher.Stopped += DeviceWatcher_Stopped;

      mDevWatcher.Start();
      devWatcherStatus = mDevWatcher.Status;

      if (devWatcherStatus == DeviceWatcherStatus.Created || devWatcherStatus == DeviceWatcherStatus.Started || devWatcherStatus == DeviceWatcherStatus.EnumerationCompleted)
      {
        bSuccess = true;
      }
      else
      {
        mDevWatcher.Added -= DeviceWatcher_Added;
        mDevWatcher.Updated -= DeviceWatcher_Updated;
        mDevWatcher.Removed -= DeviceWatcher_Removed;
        mDevWatcher.EnumerationCompleted -= DeviceWatcher_EnumerationCompleted;
        mDevWatcher.Stopped -= DeviceWatcher_Stopped;

        mDevWatcher = null;

        bSuccess = false;
      }
#if DEBUG
      if (Program.TpKeepLog)
      {
        BleDiscEventArgs args = new BleDiscEventArgs(BleDiscEventArgs.DiscEvent.StartDevWatcher, String.Format("Start Device Watcher - result: {0}", bSuccess));
        BleDiscEvent?.Invoke(this, args);
      }
#endif
      return bSuccess;
    }


    // Start BLE Advertisement Watcher
    private bool StartBLEAdvertisementWatcher()
    {
      BluetoothLEAdvertisementWatcherStatus advWatcherStatus;
      bool bSuccess = false;

      if (mBleAdvWatcher != null)
      {
        return false;
      }

      if (!msemBleAdvWatcher.Wait(WaitTimeoutMs))
      {
        return false;
      }

      mBleFound.Clear();
      msemBleAdvWatcher.Release();

      // Set up the watcher
      mBleAdvWatcher = new BluetoothLEAdvertisementWatcher();

      mBleAdvWatcher.ScanningMode = BluetoothLEScanningMode.Active;

      // advertisement received from connectable or nonconnectable device
      mBleAdvWatcher.Received += AdvertisementWatcher_Received;

      mBleAdvWatcher.Start();

      advWatcherStatus = mBleAdvWatcher.Status;

      if (advWatcherStatus == BluetoothLEAdvertisementWatcherStatus.Created || advWatcherStatus == BluetoothLEAdvertisementWatcherStatus.Started)
      {
        bSuccess = true;
      }
      else
      {
        mBleAdvWatcher.Received -= AdvertisementWatcher_Received;
        mBleAdvWatcher = null;

        bSuccess = false;
      }
#if DEBUG
      if (Program.TpKeepLog)
      {
        BleDiscEventArgs args = new BleDiscEventArgs(BleDiscEventArgs.DiscEvent.StartBleWatcher, String.Format("Start BLE Advertisement Watcher - result: {0}", bSuccess));
        BleDiscEvent?.Invoke(this, args);
      }
#endif
      return bSuccess;
    }

    public string GetLastError()
    {
      return mstrError;
    }


    private void StopDeviceWatcher()
    {
      if (mDevWatcher != null)
      {

        mDevWatcher.Stop();

        mDevWatcher.Added -= DeviceWatcher_Added;
        mDevWatcher.Updated -= DeviceWatcher_Updated;
        mDevWatcher.Removed -= DeviceWatcher_Removed;
        mDevWatcher.EnumerationCompleted -= DeviceWatcher_EnumerationCompleted;
        mDevWatcher.Stopped -= DeviceWatcher_Stopped;

        mDevWatcher = null;
#if DEBUG
        if (Program.TpKeepLog)
        {
          BleDiscEventArgs args = new BleDiscEventArgs(BleDiscEventArgs.DiscEvent.StopDevWatcher, "Stop Device Watcher");
          BleDiscEvent?.Invoke(this, args);
        }
#endif
      }

    }


    private async Task<bool> StopDeviceWatcherAsync()
    {
      bool bSuccess = false;

      if (mDevWatcher != null)
      {
        if (mTaskComplete != null)
        {
          mTaskComplete = null;
        }

        mTaskComplete = new TaskCompletionSource<bool>();

        mDevWatcher.Stop();  // async operation

        // Timout
        mAwaitTimer = new System.Timers.Timer(5000);
        mAwaitTimer.Elapsed += Timer_AwaitTimeout;
        mAwaitTimer.Enabled = true;
        mAwaitTimer.Start();

        bSuccess = await mTaskComplete.Task;

        mAwaitTimer.Elapsed -= Timer_AwaitTimeout;
        mAwaitTimer.Dispose();
        mTaskComplete.Task.Dispose();
        mTaskComplete = null;

        mDevWatcher.Added -= DeviceWatcher_Added;
        mDevWatcher.Updated -= DeviceWatcher_Updated;
        mDevWatcher.Removed -= DeviceWatcher_Removed;
        mDevWatcher.EnumerationCompleted -= DeviceWatcher_EnumerationCompleted;
        mDevWatcher.Stopped -= DeviceWatcher_Stopped;

        mDevWatcher = null;

#if DEBUG
        if (Program.TpKeepLog)
        {
          BleDiscEventArgs args = new BleDiscEventArgs(BleDiscEventArgs.DiscEvent.StopDevWatcher, "Stop Device Watcher");
          BleDiscEvent?.Invoke(this, args);
        }
#endif

      }

      return bSuccess;

    }


    private void StopBLEAdvertisementWatcher()
    {
      if (mBleAdvWatcher != null)
      {
        mBleAdvWatcher.Received -= AdvertisementWatcher_Received;
        mBleAdvWatcher.Stop();

        mBleAdvWatcher = null;
#if DEBUG
        if (Program.TpKeepLog)
        {
          BleDiscEventArgs args = new BleDiscEventArgs(BleDiscEventArgs.DiscEvent.StopBleWatcher, "Stop BLE Advertisement Watcher");
          BleDiscEvent?.Invoke(this, args);

        }
#endif
      }
    }

    // Public interface
    public DeviceWatcherStatus GetLastStatus()
    {
      DeviceWatcherStatus status;
      if (mDevWatcher != null)
      {
        status = mDevWatcher.Status;
      }
      else
      {
        status = DeviceWatcherStatus.Aborted;
      }

      return status;
    }


    private bool MergeAdvDeviceLists(ref List<FoundBleAdvDevInfo> listBleAdvDevMerged)
    {
      List<FoundDeviceInformationLight> lightList = new List<FoundDeviceInformationLight>();
      List<FoundBleAdvInfo> advList = new List<FoundBleAdvInfo>();
      String strName = "";
      bool ret = false;

      if (mDevWatcher == null)
      {
        return false;
      }

      if (mBleFound == null)
      {
        return false;
      }

      if (mDevWatcher.Status == DeviceWatcherStatus.EnumerationCompleted || mDevWatcher.Status == DeviceWatcherStatus.Started)
      {
        // Make a copy of advertisement list
        if (msemBleAdvWatcher.Wait(WaitTimeoutMs))
        {
          foreach (FoundBleAdvInfo entry in mBleFound)
          {
            FoundBleAdvInfo advInfo = new FoundBleAdvInfo();
            advInfo.AddrInt = entry.AddrInt;
            advInfo.IsTl3 = entry.IsTl3;
            advInfo.Name = entry.Name;
            advInfo.Rssi = entry.Rssi;
            advInfo.TimeLastAdv = entry.TimeLastAdv;
            advList.Add(advInfo);
          }
          msemBleAdvWatcher.Release();
        }
        else
        {
          Debug.WriteLine(String.Format("* MergeAdvDeviceLists * msemBleAdvWatcher failed"));
          return false;
        }

        // Make a copy of light weight: name, address, DevInfo
        if (msemDevKnown.Wait(WaitTimeoutMs))
        {
          foreach (FoundDeviceInformation entry in mDevFound)
          {
            lightList.Add(new FoundDeviceInformationLight(entry.Name, entry.AddrInt, entry.DevInfo));
          }
          msemDevKnown.Release();
        }
        else
        {
          Debug.WriteLine(String.Format("* MergeAdvDeviceLists * msemDevKnown failed"));
          return false;
        }
      }

      if (lightList.Count > 0 && advList.Count > 0)
      {

        listBleAdvDevMerged.Clear();
        foreach (FoundBleAdvInfo adv in advList)
        {
          foreach (FoundDeviceInformationLight dev in lightList)
          {
            if (adv.IsTl3 && adv.AddrInt == dev.AddrInt)
            {
              if (dev.Name.Length > 0)
              {
                strName = dev.Name;
              }
              else if (adv.Name.Length > 0)
              {
                strName = adv.Name;
              }
              else
              {
                strName = "unknown";
              }

              listBleAdvDevMerged.Add(new FoundBleAdvDevInfo(dev.DevInfo, strName, adv.AddrInt, adv.Rssi));
              break;
            }
          }
        }
        ret = true;
      }
      return ret;
    }

    // Public interface
    public int GetEnumeratedDeviceList(ref List<FoundBleAdvDevInfo> listMerged)
    {
      int nDevices = -1;

      if (MergeAdvDeviceLists(ref listMerged))
      {
        nDevices = listMerged.Count;
      }

      return nDevices;
    }


    public DeviceInformation FoundDeviceFromId(string strId)
    {
      FoundDeviceInformation found = null;

      if (msemDevKnown.Wait(WaitTimeoutMs))
      {
        found = mDevFound.Find(item => item.Id.CompareTo(strId) == 0);
        msemDevKnown.Release();
      }
      return found?.DevInfo;

    }




    void DeviceWatcher_Added(DeviceWatcher sender, DeviceInformation devInfoAdd)
    {
      FoundDeviceInformation foundDevInfo;

      if (sender == mDevWatcher)
      {

        if (msemDevKnown.Wait(WaitTimeoutMs))
        {
          try
          {
            foundDevInfo = new FoundDeviceInformation(devInfoAdd);
            mDevFound.Add(foundDevInfo);

            msemDevKnown.Release();
          }
          // SynchronizationLockException
          catch (Exception ex)
          {
            Debug.WriteLine(String.Format("EXCEPTION DeviceWatcher_Added {0}", ex.Message));
            msemDevKnown.Release();

          }
#if DEBUG
          if (Program.TpKeepLog)
          {
            BleDiscEventArgs args = new BleDiscEventArgs(BleDiscEventArgs.DiscEvent.DevAdd, String.Format("Device Watcher Added - Name: {0,16}, ID: {1,59}", (devInfoAdd.Name != null ? devInfoAdd.Name : ""), devInfoAdd.Id));
            BleDiscEvent?.Invoke(this, args);
          }
#endif
        }

      }
    }

    void DeviceWatcher_Updated(DeviceWatcher sender, DeviceInformationUpdate devInfoUpd)
    {
      if (sender == mDevWatcher)
      {
        // If we can't reserve the semaphore immediately just drop the event
        if (msemDevKnown.Wait(0))
        {
          foreach (FoundDeviceInformation foundDevInfo in mDevFound)
          {
            if (foundDevInfo.Id.CompareTo(devInfoUpd.Id) == 0)
            {
              try
              {
                foundDevInfo.Update(devInfoUpd);
                Debug.WriteLine(String.Format("DeviceInformation Update {0}", devInfoUpd.Id));
              }
              // SynchronizationLockException
              catch (Exception ex)
              {
                Debug.WriteLine(String.Format("DeviceInformation Update {0} exception {1}", devInfoUpd.Id, ex.Message));
              }
#if DEBUG
              if (Program.TpKeepLog)
              {
                BleDiscEventArgs args = new BleDiscEventArgs(BleDiscEventArgs.DiscEvent.DevUpd, String.Format("Device Watcher Updated - ID: {0}", devInfoUpd.Id));
                BleDiscEvent?.Invoke(this, args);
              }
#endif
              // Only do one queued info
              break;
            }
          }
          msemDevKnown.Release();
        }
      }
    }

    void DeviceWatcher_Removed(DeviceWatcher sender, DeviceInformationUpdate devInfoRem)
    {
      if (sender == mDevWatcher)
      {
        if (msemDevKnown.Wait(WaitTimeoutMs))
        {
          mDevFound.RemoveAll(dev => dev.Id.CompareTo(devInfoRem.Id) == 0);
#if DEBUG
          if (Program.TpKeepLog)
          {
            BleDiscEventArgs args = new BleDiscEventArgs(BleDiscEventArgs.DiscEvent.DevRem, String.Format("Device Watcher Removed - ID: {0}", devInfoRem.Id));
            BleDiscEvent?.Invoke(this, args);
          }
#endif
          msemDevKnown.Release();
        }
      }
    }

    void DeviceWatcher_EnumerationCompleted(DeviceWatcher sender, object e)
    {
      if (sender == mDevWatcher)
      {
#if DEBUG
        if (Program.TpKeepLog)
        {
          BleDiscEventArgs args = new BleDiscEventArgs(BleDiscEventArgs.DiscEvent.DevEnumComp, String.Format("Device Watcher Enumeration Completed"));
          BleDiscEvent?.Invoke(this, args);
        }
#endif
      }
    }

    void Timer_AwaitTimeout(Object source, ElapsedEventArgs e)
    {
      if (mTaskComplete != null)
      {
        mTaskComplete.TrySetResult(false);
      }
    }

    void DeviceWatcher_Stopped(DeviceWatcher sender, object e)
    {
      if (sender == mDevWatcher)
      {
        if ( mTaskComplete != null)
        {
          mTaskComplete.TrySetResult(true);
        }

#if DEBUG
        if (Program.TpKeepLog)
        {
          BleDiscEventArgs args = new BleDiscEventArgs(BleDiscEventArgs.DiscEvent.DevWatcherStopped, String.Format("Device Watcher Stopped"));
          BleDiscEvent?.Invoke(this, args);
        }
#endif
      }
    }


    void AdvertisementWatcher_Received(BluetoothLEAdvertisementWatcher sender, BluetoothLEAdvertisementReceivedEventArgs args)
    {
      TimeSpan timeSpan;
      ulong btAddress = 0;
      string strAddress = "";
      string strName = "";

      bool dataPresenceDevUuid = false;
      bool hasName = false;

      bool found = false;


      if (sender == mBleAdvWatcher)
      {

        timeSpan = args.Timestamp - mtmLastAdvPurge;
        if (timeSpan.TotalMinutes > 1.0 && msemBleAdvWatcher.Wait(0))
        {
          mtmLastAdvPurge = args.Timestamp;

          mBleFound.RemoveAll(item => (args.Timestamp - item.TimeLastAdv).TotalMinutes > 0.5);

          msemBleAdvWatcher.Release();
        }

        // check service UUIDs
        var serviceList = args.Advertisement.ServiceUuids;
        dataPresenceDevUuid = serviceList.Contains<Guid>(TpCustomUuids.TpCustSvcUuid);

        if (args.AdvertisementType != BluetoothLEAdvertisementType.ScanResponse &&
            args.AdvertisementType != BluetoothLEAdvertisementType.ConnectableUndirected)
        {
          return;
        }

        if (args.Advertisement != null && args.Advertisement.LocalName != null)
        {
          strName = args.Advertisement.LocalName;
        }
        else
        {
          strName = "";
        }

        if (strName.Length == 0)
        {
          foreach (var element in args.Advertisement.GetSectionsByType(BluetoothLEAdvertisementDataTypes.CompleteLocalName))
          {
            var sectionData = element.Data;

            var reader = Windows.Storage.Streams.DataReader.FromBuffer(sectionData);
            string strLocalName = reader.ReadString(sectionData.Length);
            if (strLocalName.Length > 0)
            {
              strName = strLocalName;
            }
          }
        }

        if (strName.Length > 0)
        {
          hasName = true;
        }

        if (dataPresenceDevUuid == false && hasName == false)
        {
          return;
        }
        else
        {
          // return if strName.Length > 0 && is not TL3 - has a name and its not TL3
          if (strName.Length > 0 && !strName.Contains("TL3"))
          {
            return;
          }
        }

        /*
        Print a load of debug info about the device receiving the advertisment:
        strName
        btAddress
        Strength
       */
#if DEBUG
        if (Program.TpKeepLog)
        {
          byte[] addr = BitConverter.GetBytes(args.BluetoothAddress);
          strAddress = string.Format("{0}:{1}:{2}:{3}:{4}:{5}", addr[5].ToString("X2"), addr[4].ToString("X2"), addr[3].ToString("X2"), addr[2].ToString("X2"), addr[1].ToString("X2"), addr[0].ToString("X2"));
        }
#endif
#if DEBUG
        if (Program.TpKeepLog)
        {
          BleDiscEventArgs nargs = new BleDiscEventArgs(BleDiscEventArgs.DiscEvent.BleAdvRecv, String.Format("Advertisement Watcher Received - Name: {0}, Address: {1}, RSSI: {2}", strName, strAddress, args.RawSignalStrengthInDBm));
          BleDiscEvent?.Invoke(this, nargs);
        }
#endif
        // Add to received list or update
        if (msemBleAdvWatcher.Wait(0))
        {
          btAddress = args.BluetoothAddress;

          foreach (FoundBleAdvInfo entry in mBleFound)
          {
            if (entry.AddrInt == btAddress)
            {
              if (entry.Name.Length == 0 && strName.Length > 0)
              {
                entry.Name = strName;
              }

              if ( entry.IsTl3 == false)
              {
                entry.IsTl3 = dataPresenceDevUuid;
              }

              entry.TimeLastAdv = args.Timestamp;
              entry.Rssi = args.RawSignalStrengthInDBm;
              found = true;
              break;
            }
          }

          if (found == false)
          {
            FoundBleAdvInfo entry = new FoundBleAdvInfo();

            entry.AddrInt = btAddress;
            entry.IsTl3 = dataPresenceDevUuid;
            entry.Name = strName;
            entry.Rssi = args.RawSignalStrengthInDBm;
            entry.TimeLastAdv = args.Timestamp;
            mBleFound.Add(entry);
          }

          msemBleAdvWatcher.Release();
        }
      }
    }

  }
}
