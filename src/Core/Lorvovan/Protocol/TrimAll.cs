/*
 * Combines a flight trim (roll, pitch, yaw, throttle) and a drive trim (wheel) into one record.
 * parse reads the four flight values and then the wheel value as 16-bit ints. ToArray writes the
 * flight part and then the drive part through their own ToArray methods, so those layouts must
 * match this read order.
 */
using Core.Communication;

namespace Core.Lorvovan.Protocol
{
    public class TrimAll : ISerializable, ITransferable
    {
		public TrimFlightBase flight;
		public TrimDriveBase drive;

        /// <summary>
        /// The flight part's bytes come first, then the drive part's.
        /// </summary>
        public static int size = TrimFlightBase.size + TrimDriveBase.size;

        public TrimAll()
        {
            // Both parts exist from construction, which parse needs when it assigns into their
            // fields.
            flight = new TrimFlightBase();
            drive = new TrimDriveBase();
        }

        // ====================
        // Module
        // ====================
        public int getSize()
        {
            return size;
        }
        
        public static TrimAll parse(byte[] dataArray)
        {
            if(dataArray.Length != size)
            {
                return null;
            }

            TrimAll trimAll = new TrimAll();

            Extractor extractor = new Extractor(dataArray);
            trimAll.flight.roll = extractor.getInt16();
            trimAll.flight.pitch = extractor.getInt16();
            trimAll.flight.yaw = extractor.getInt16();
            trimAll.flight.throttle = extractor.getInt16();
            trimAll.drive.wheel = extractor.getInt16();
            
            return trimAll;
        }

        public byte[] ToArray()
        {
            byte[] bytes = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, this.flight.ToArray());
            serializer.add(ref bytes, this.drive.ToArray());
            return bytes;
        }

        public byte[] ToTransferDataBlock()
        {
            // One tag byte plus the combined flight and drive bytes.
            byte[] bytes = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, (byte)DataType.TrimAll);
            serializer.add(ref bytes, this.ToArray());
            return bytes;
        }
    }
}
