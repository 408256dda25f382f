/*
 * Mutable record of one received advertisement; AddrInt starts at 0 and TimeLastAdv at
 * DateTimeOffset.MinValue until they are set.
 */
using System;

namespace DalveVo
   {
   public class FoundBleAdvInfo
      {
      public UInt64 AddrInt { get; set; } = 0;
      public string Name    { get; set; }
      public bool   IsTl3   { get; set; } = false;
      public short  Rssi    { get; set; }
      public DateTimeOffset  TimeLastAdv { get; set; } = DateTimeOffset.MinValue;
      }
   }
