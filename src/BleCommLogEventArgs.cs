using System;

namespace DalveVo
{
  /// <summary>
  /// Log entry with event type
  /// </summary>
  public class BleCommLogEventArgs : EventArgs
  {
    /// <summary>
    /// Event types
    /// </summary>
    public enum CommEvent
    {
      GetTpCustSvc,
      GetTpCustChar,
      SetNotifOn,
      SetNotifOff,
      SetContPtStart,
      SetContPtStop,
      GetModel,
      GetSerial,
      RecvNotif,
      StatChanged,
      GetDevInfo,
    }

    /// <summary>
    /// The event type and message are fixed at construction and exposed read-only.
    /// </summary>
    private CommEvent _event;     // Event type
    private string _entry;        // Log message

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="eEvent">Event type</param>
    /// <param name="strEntry">Log message</param>
    public BleCommLogEventArgs(CommEvent eEvent, string strEntry)
    {
      _event = eEvent;
      _entry = strEntry;
    }

    /// <summary>
    /// Event type (Read-only)
    /// </summary>
    public CommEvent Event
    {
      get { return _event; }
    }

    /// <summary>
    /// Log message (Read-only)
    /// </summary>
    public string Entry
    {
      get { return _entry; }
    }
  }
}
