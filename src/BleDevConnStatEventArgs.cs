using System;
using Windows.Devices.Bluetooth;

namespace DalveVo
{
  /// <summary>
  /// BLE device connection status
  /// </summary>
  class BleDevConnStatEventArgs : EventArgs
  {
    /// <summary>
    /// The status is settable, so handlers receiving the same instance can observe each other's
    /// changes.
    /// </summary>
    public BluetoothConnectionStatus Stat { get; set; }

    /// <summary>
    /// BLE device connection status
    /// </summary>
    /// <param name="bleStat">BLE connection status</param>
    public BleDevConnStatEventArgs(BluetoothConnectionStatus bleStat)
    {
      Stat = bleStat;
    }
  }
}
