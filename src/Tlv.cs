/*
 * Reads and writes type-length-value records: one type byte, one length byte (0–255), then that
 * many value bytes. Tlv is a view over a shared array at an offset; ParseData walks records by
 * following NextStart, Create wraps a value in a new array, and Serialize writes records back out
 * in order.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SoldeTra
{
    public class TlvHelper
    {
        public class Tlv
        {
            private readonly byte[] _data;
            private readonly int _start;
            /// <summary>
            /// Tlv keeps a reference to the array rather than a copy, so later changes to the array
            /// show through.
            /// </summary>
            public byte TlvType { get { return _data[_start]; } }
            public int Length { get; }
            public int NextStart { get; }

            public byte[] AsBytes()
            {
                var result = new byte[Length];
                // Skips the two header bytes: a record at offset 4 with length 3 yields the bytes
                // at indices 6, 7 and 8.
                Array.Copy(_data, _start + 2, result, 0, Length);
                return result;
            }

            public byte AsByte()
            {
                if (Length > 0){
                    return _data[_start + 2];
                }
                throw new InvalidOperationException();
            }

            public string AsUTF8String()
            {
                var bytes = AsBytes();
                return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }

            public Tlv(byte[] data, int start)
            {
                // Requires room for both header bytes: with a 5-byte array, start 3 is accepted
                // and start 4 throws.
                if (data == null || start < 0 || start > data.Length - 2){
                    throw new ArgumentOutOfRangeException(nameof(data));
                }

                _data = data;
                _start = start;
                Length = _data[_start + 1];
                NextStart = _start + 2 + Length;
                if (NextStart > data.Length){
                    throw new ArgumentOutOfRangeException(nameof(data));
                }
                // -1 marks a record ending exactly at the array's end and stops ParseData's loop;
                // a 5-byte array with length 3 at offset 0 gives 5, then -1.
                if (NextStart == data.Length){
                    NextStart = -1;
                }
            }
        }

        public static List<Tlv> ParseData(byte[] data)
        {
            var result = new List<Tlv>();
            if (data == null){
                return result;
            }
            try{
                var offset = 0;
                // A lone trailing byte ends the loop without error and is dropped: for {0,1,7,9}
                // the record at 0 gives NextStart 3, which exceeds 4-2.
                while ((offset >= 0) && (offset <= data.Length - 2)){
                    var tlv = new Tlv(data, offset);
                    offset = tlv.NextStart;
                    result.Add(tlv);
                }
            }
            catch (Exception){
                // A bad record also discards the records parsed before it.
                result.Clear(); // return empty if cannot parse data
            }
            return result;
        }

        public static Tlv Create(byte tlvType, byte[] data)
        {
            // The value must fit the one-byte length field, so at most 255 bytes.
            if (data.Length > 0xff){
                throw new InvalidOperationException(nameof(data));
            }
            var newData = new byte[2 + data.Length];
            newData[0] = tlvType;
            newData[1] = (byte) data.Length;
            Array.Copy(data, 0, newData, 2, data.Length);
            return new Tlv(newData, 0);
        }

        public static List<byte> Serialize(List<Tlv> tlvs)
        {
            var result = new List<byte>();
            foreach (var tlv in tlvs){
                result.Add(tlv.TlvType);
                result.Add((byte)tlv.Length);
                result.AddRange(tlv.AsBytes());
            }
            return result;
        }
    }
}
