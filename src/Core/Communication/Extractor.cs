/*
 * Reads typed values one after another out of a byte array and keeps the read position in counter.
 * Each getter asks checkData whether enough bytes remain. It then advances counter by the value's
 * size and converts the bytes it just passed, so consecutive calls walk the buffer in order. The
 * ref-based getters report success through their return value and leave the target untouched on
 * failure. The value-returning getters return 0 on failure, which cannot be told apart from a
 * stored zero. Multi-byte values go through BitConverter, so they follow the platform's byte
 * order.
 */
using System;

namespace Core.Communication
{
    public class Extractor
    {
        /// <summary>
        /// Offset of the next unread byte; it only grows, and only on a successful read.
        /// </summary>
        int counter;
        /// <summary>
        /// Only the array reference is stored, so changes the caller makes to the array later are
        /// seen by subsequent reads.
        /// </summary>
        byte[] dataArray;

        public Extractor(byte[] newDataArray)
        {
            dataArray = newDataArray;
            counter = 0;
        }

        public int getCounter()
        {
            return counter;
        }

        /// <summary>
        /// True when the array exists and length more bytes fit after counter; with a 6-byte array
        /// and counter 4, length 2 passes but length 4 fails because 4 + 4 &gt; 6.
        /// </summary>
        bool checkData(int length)
        {
            if (dataArray == null)
            {
                return false;
            }

            if (dataArray.Length < counter + length)
            {
                return false;
            }

            return true;
        }

        // signed or unsigned byte
        public bool getSByte(ref sbyte value)
        {
            if (checkData(1) == false)
            {
                return false;
            }

            // counter moves first, so the byte just consumed sits at counter - 1.
            ++counter;
            value = (sbyte)(dataArray[counter - 1]);

            return true;
        }

        public bool getByte(ref byte value)
        {
            if (checkData(1) == false)
            {
                return false;
            }

            ++counter;
            value = (dataArray[counter - 1]);

            return true;
        }

        // signed or unsigned short
        public bool getInt16(ref short value)
        {
            if (checkData(2) == false)
            {
                return false;
            }

            counter += 2;
            // counter - 2 is the position before the advance; with counter 0 this reads bytes 0
            // and 1.
            value = BitConverter.ToInt16(dataArray, counter - 2);

            return true;
        }

        public bool getUInt16(ref ushort value)
        {
            if (checkData(2) == false)
            {
                return false;
            }

            counter += 2;
            value = BitConverter.ToUInt16(dataArray, counter - 2);

            return true;
        }

        // signed or unsigned int
        public bool getInt32(ref Int32 value)
        {
            if (checkData(4) == false)
            {
                return false;
            }

            counter += 4;
            value = BitConverter.ToInt32(dataArray, counter - 4);

            return true;
        }

        public bool getUInt32(ref UInt32 value)
        {
            if (checkData(4) == false)
            {
                return false;
            }

            counter += 4;
            value = BitConverter.ToUInt32(dataArray, counter - 4);

            return true;
        }

        // signed or unsigned long
        public bool getInt64(ref Int64 value)
        {
            if (checkData(8) == false)
            {
                return false;
            }

            counter += 8;
            value = BitConverter.ToInt64(dataArray, counter - 8);

            return true;
        }

        public bool getUInt64(ref UInt64 value)
        {
            if (checkData(8) == false)
            {
                return false;
            }

            counter += 8;
            value = BitConverter.ToUInt64(dataArray, counter - 8);

            return true;
        }
        // signed or unsigned byte
        public sbyte getSByte()
        {
            // On failure counter is not moved, so a later, smaller read can still succeed.
            if (checkData(1) == false)
            {
                return 0;
            }

            ++counter;

            return (sbyte)(dataArray[counter - 1]);
        }

        public byte getByte()
        {
            if (checkData(1) == false)
            {
                return 0;
            }

            ++counter;

            return (dataArray[counter - 1]);
        }

        public short getInt16()
        {
            if (checkData(2) == false)
            {
                return 0;
            }

            counter += 2;

            return BitConverter.ToInt16(dataArray, counter - 2);
        }

        public ushort getUInt16()
        {
            if (checkData(2) == false)
            {
                return 0;
            }

            counter += 2;

            return BitConverter.ToUInt16(dataArray, counter - 2);
        }

        // signed or unsigned int
        public Int32 getInt32()
        {
            if (checkData(4) == false)
            {
                return 0;
            }

            counter += 4;

            return BitConverter.ToInt32(dataArray, counter - 4);
        }

        public UInt32 getUInt32()
        {
            if (checkData(4) == false)
            {
                return 0;
            }

            counter += 4;

            return BitConverter.ToUInt32(dataArray, counter - 4);
        }

        // signed or unsigned long
        public Int64 getInt64()
        {
            if (checkData(8) == false)
            {
                return 0;
            }

            counter += 8;

            return BitConverter.ToInt64(dataArray, counter - 8);
        }

        public UInt64 getUInt64()
        {
            if (checkData(8) == false)
            {
                return 0;
            }

            counter += 8;

            return BitConverter.ToUInt64(dataArray, counter - 8);
        }

        //float
        public float getFloat32()
        {
            if (checkData(4) == false)
            {
                return 0;
            }

            counter += 4;

            // ToSingle reinterprets the four bytes as an IEEE 754 float in the platform's byte
            // order rather than converting an integer.
            return BitConverter.ToSingle(dataArray, counter - 4);
        }

        //double
        public double getDouble64()
        {
            if (checkData(8) == false)
            {
                return 0;
            }

            counter += 8;

            return BitConverter.ToDouble(dataArray, counter - 8);
        }
    }
}
