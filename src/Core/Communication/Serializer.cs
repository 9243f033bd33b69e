/*
 * Writes typed values in sequence into a byte array the caller supplies, with counter marking
 * where the next value goes. Every add asks checkData whether the value fits, writes its bytes,
 * and advances counter by the value's size. The array is never grown, so it must already be sized
 * for everything that will be written. counter belongs to the Serializer, not to the array, so one
 * instance used on two arrays continues at the same offset in the second. Shorts and ints are
 * split by shifting, low byte first, while longs go through BitConverter in the platform's byte
 * order.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Core.Communication
{
    public class Serializer
    {
        /// <summary>
        /// Offset of the next free byte in the target array; a failed add leaves it unchanged.
        /// </summary>
        int counter;

        public Serializer()
        {
            counter = 0;
        }

        public int getCounter()
        {
            return counter;
        }

        /// <summary>
        /// Fails on a null array or when counter + length exceeds the array length; with counter 7
        /// in an 8-byte array, a short is rejected.
        /// </summary>
        bool checkData(byte[] data, int length)
        {
            if (data == null)
            {
                return false;
            }

            if (data.Length < counter + length)
            {
                return false;
            }
            return true;
        }

        // signed or unsigned byte
        public bool add(ref byte[] data, sbyte value)
        {
            if (checkData(data, 1) == false)
            {
                return false;
            }

            ++counter;
            // The cast keeps the two's-complement bits, so -1 is written as 0xFF.
            data[counter - 1] = (byte)value;

            return true;
        }

        public bool add(ref byte[] data, byte value)
        {
            if (checkData(data, 1) == false)
            {
                return false;
            }

            ++counter;
            data[counter - 1] = value;

            return true;
        }

        public bool add(ref byte[] data, byte[] dataArray)
        {
            if (checkData(data, dataArray.Length) == false)
            {
                return false;
            }

            // Copies to counter + index before counter moves, whereas the scalar overloads advance
            // first and write behind the new counter.
            for (int index = 0; index < dataArray.Length; ++index)
            {
                data[counter + index] = dataArray[index];
            }

            counter += dataArray.Length;

            return true;
        }

        // boolean
        public bool add(ref byte[] data, bool value)
        {
            if (checkData(data, 1) == false)
            {
                return false;
            }

            ++counter;
            // true is stored as 1 and false as 0.
            data[counter - 1] = (byte)(value ? 1 : 0);

            return true;
        }

        // signed or unsigned short
        public bool add(ref byte[] data, short value)
        {
            if (checkData(data, 2) == false)
            {
                return false;
            }

            counter += 2;
            // Low byte first: 0x1234 is written as 0x34 then 0x12.
            data[counter - 2] = (byte)((value) & 0x00FF);
            data[counter - 1] = (byte)((value >> 8) & 0x00FF);

            return true;
        }

        public bool add(ref byte[] data, ushort value)
        {
            if (checkData(data, 2) == false)
            {
                return false;
            }

            counter += 2;
            data[counter - 2] = (byte)((value) & 0x00FF);
            data[counter - 1] = (byte)((value >> 8) & 0x00FF);

            return true;
        }

        // signed or unsigned int
        public bool add(ref byte[] data, int value)
        {
            if (checkData(data, 4) == false)
            {
                return false;
            }

            counter += 4;
            // Right shift on a negative int keeps the sign and the mask cuts out each byte, so -2
            // becomes FE FF FF FF.
            data[counter - 4] = (byte)((value) & 0x000000FF);
            data[counter - 3] = (byte)((value >> 8) & 0x000000FF);
            data[counter - 2] = (byte)((value >> 16) & 0x000000FF);
            data[counter - 1] = (byte)((value >> 24) & 0x000000FF);

            return true;
        }

        public bool add(ref byte[] data, uint value)
        {
            if (checkData(data, 4) == false)
            {
                return false;
            }

            counter += 4;
            data[counter - 4] = (byte)((value) & 0x000000FF);
            data[counter - 3] = (byte)((value >> 8) & 0x000000FF);
            data[counter - 2] = (byte)((value >> 16) & 0x000000FF);
            data[counter - 1] = (byte)((value >> 24) & 0x000000FF);

            return true;
        }

        // signed or unsigned long
        public bool add(ref byte[] data, long value)
        {
            if (checkData(data, 8) == false)
            {
                return false;
            }

            // GetBytes returns a new 8-byte array that is copied in at counter, so counter is
            // advanced only after the copy.
            byte[] tempData = BitConverter.GetBytes(value);
            tempData.CopyTo(data, counter);
            counter += 8;

            return true;
        }

        public bool add(ref byte[] data, ulong value)
        {
            if (checkData(data, 8) == false)
            {
                return false;
            }

            byte[] tempData = BitConverter.GetBytes(value);
            tempData.CopyTo(data, counter);
            counter += 8;

            return true;
        }
    }
}
