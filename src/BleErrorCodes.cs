namespace DalveVo
{
  /// <summary>
  /// The unchecked casts are needed because these hex values exceed int.MaxValue, so each becomes a
  /// negative int.
  /// </summary>
  static class BleErrorCodes
  {
    // ATT write-not-permitted protocol error: Windows returns this when a passkey pairing fails
    public static readonly int BLUETOOTH_ATT_WRITE_NOT_PERMITTED = unchecked((int)0x80650003);
    // ATT invalid-pdu protocol error: this can be returned by devices when pairing is rejected or fails
    public static readonly int BLUETOOTH_ATT_INVALID_PDU = unchecked((int)0x80650004);
    // access is denied
    public static readonly int ACCESSDENIED = unchecked((int)0x80070005);
    // device is not available
    public static readonly int DEVICE_NOT_AVAILABLE = unchecked((int)0x800710DF);

  }
}
