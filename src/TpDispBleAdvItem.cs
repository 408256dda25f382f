/*
 * Wraps one scanned Bluetooth LE device as a display row. It copies the device's identity, name,
 * RSSI and paired flag from a TpBleAdvItem once, then turns RSSI and availability into icons for a
 * grid. The Upd methods later change name, RSSI and availability in place.
 */
using System.Drawing;
namespace DalveVo
{
	class TpDispBleAdvItem
	{
		private ulong       _addr;
		private Bitmap[]    _signal = new Bitmap[5];
		private Bitmap[]    _avail  = new Bitmap[3];
		private string      _name;
		private short       _rssi;
		private AvailState  _availState;
		private string      _devId;
		private Windows.Devices.Enumeration.DeviceInformationKind _devKind;
		private bool        _isPaired;

		public TpDispBleAdvItem( TpBleAdvItem tpBleAdvItem )
		{
			_devId           = tpBleAdvItem.GetDevId();
			_devKind         = tpBleAdvItem.GetDevKind();
			_addr            = tpBleAdvItem.Address;
			_name            = tpBleAdvItem.Name;
			_rssi            = tpBleAdvItem.Rssi;
			// Each new row starts as AVAILABLE, whatever the source item holds.
			_availState      = AvailState.AVAILABLE;
			_isPaired        = tpBleAdvItem.GetIsPaired();
			_signal[0]       = Properties.Resources.BluetoothSignal0;
			_signal[1]       = Properties.Resources.BluetoothSignal1;
			_signal[2]       = Properties.Resources.BluetoothSignal2;
			_signal[3]       = Properties.Resources.BluetoothSignal3;
			_signal[4]       = Properties.Resources.BluetoothSignal4;
			_avail[0]        = Properties.Resources.Unavailable;
			_avail[1]        = Properties.Resources.Available;
			_avail[2]        = Properties.Resources.AvailableBlink;
		}
        public string Name
        {
            get { return _name;  }
        }
        // Bitmap rather than Image, so the grid makes image columns under Mono as well
        public Bitmap Signal
        {
            get 
			{ 
				// Maps RSSI in 6 dB steps. For example, -90 gives 6/6=1 and -70 gives 26/6=4.33,
				// which truncates to 4. Every value from -72 upward lands in bucket 4.
				int nIdx = (int)((96f + _rssi) / 6);
				// Below -96 the quotient is negative, and the clamp keeps it at index 0.
				nIdx = nIdx<0 ? 0 : nIdx;
				nIdx = nIdx>4 ? 4 : nIdx;
				return _signal[nIdx];  
			}
        }
        public Bitmap Avail
        {
            // The enum's numeric value indexes _avail directly, so its order must match the
            // bitmaps filled in the constructor.
            get { return _avail[(int)_availState];  }
        }
		public ulong GetAddr()
		{ return _addr;  }
		public string GetDevId()
		{ return _devId;  }
		public Windows.Devices.Enumeration.DeviceInformationKind GetDevKind()
		{ return _devKind;  }
		public short GetRssi()
		{ return _rssi;  }
	public AvailState GetAvailState()
		{ return _availState;  }
		public bool GetIsPaired()
		{ return _isPaired;  }
		public void UpdName( string strName )
		{ _name = strName; }
		public void UpdRssi( short shRssi )
		{ _rssi = shRssi; }
		public void UpdAvailState( AvailState eAvail )
		{ _availState = eAvail; }

		public enum AvailState
		{
			UNAVAILABLE =0, 
			AVAILABLE   =1, 
			BLINK       =2
		} 
	}
}
