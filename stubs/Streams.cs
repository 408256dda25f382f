// Stand-in for the Windows Bluetooth API (Windows.Storage.Streams and
// Windows.Security.Cryptography): the byte buffers that carry GATT values and advertisement data.
using System;
using System.Text;
using Windows.Storage.Streams;

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Length { get; }
    }

    internal class StandInBuffer : IBuffer
    {
        public readonly byte[] Bytes;

        public StandInBuffer(byte[] barrBytes)
        {
            Bytes = barrBytes;
        }

        public uint Length
        {
            get { return (uint)Bytes.Length; }
        }
    }

    /// <summary>
    /// Reads a buffer from its start; each read moves on past what it read.
    /// </summary>
    public sealed class DataReader : IDisposable
    {
        private byte[] mbarrBytes;
        private int miPos;

        public static DataReader FromBuffer(IBuffer buffer)
        {
            return new DataReader { mbarrBytes = ((StandInBuffer)buffer).Bytes };
        }

        public void ReadBytes(byte[] value)
        {
            Array.Copy(mbarrBytes, miPos, value, 0, value.Length);
            miPos += value.Length;
        }

        public string ReadString(uint codeUnitCount)
        {
            string strRead = Encoding.UTF8.GetString(mbarrBytes, miPos, (int)codeUnitCount);
            miPos += (int)codeUnitCount;
            return strRead;
        }

        public void Dispose()
        {
        }
    }
}

namespace Windows.Security.Cryptography
{
    public static class CryptographicBuffer
    {
        public static IBuffer CreateFromByteArray(byte[] value)
        {
            return new StandInBuffer((byte[])value.Clone());
        }
    }
}
