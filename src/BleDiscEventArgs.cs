/*
 * Defines the payload for device discovery log events: a DiscEvent kind plus a text entry, both
 * set in the constructor and read-only afterwards.
 */
using System;

namespace DalveVo
{
    public class BleDiscEventArgs : EventArgs
    {
        /// <summary>
        /// Kinds cover starting and stopping both watchers, device add, update and removal,
        /// enumeration completion and received advertisements.
        /// </summary>
        public enum DiscEvent
        {
            StartDevWatcher,
            StopDevWatcher,
            StartBleWatcher,
            StopBleWatcher,
            DevAdd,
            DevUpd,
            DevRem,
            DevEnumComp,
            DevWatcherStopped,
            BleAdvRecv
        }
        private DiscEvent _event;
        private string _entry;
        public BleDiscEventArgs(BleDiscEventArgs.DiscEvent eEvent, string strEntry)
        {
            _event = eEvent;
            _entry = strEntry;
        }

        public DiscEvent Event
        {
            get { return _event; }
        }

        public string Entry
        {
            get { return _entry; }
        }
    }
}
