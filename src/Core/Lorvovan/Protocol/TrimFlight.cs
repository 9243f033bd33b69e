/*
 * Adds parsing and a tagged transfer block to the inherited flight trim. Its payload is four
 * 16-bit values: roll, pitch, yaw and throttle.
 */
using Core.Communication;

namespace Core.Lorvovan.Protocol
{
    public class TrimFlight : TrimFlightBase, ITransferable
    {
        public TrimFlight()
        {
        }

        // ====================
        // Module
        // ====================
        public static TrimFlight parse(byte[] dataArray)
        {
            // This size is the inherited TrimFlightBase.size.
            if(dataArray.Length != size)
            {
                return null;
            }

            TrimFlight trimFlight = new TrimFlight();

            Extractor extractor = new Extractor(dataArray);
            // This is the same field order that TrimAll.parse uses for its flight part.
            trimFlight.roll = extractor.getInt16();
            trimFlight.pitch = extractor.getInt16();
            trimFlight.yaw = extractor.getInt16();
            trimFlight.throttle = extractor.getInt16();
            
            return trimFlight;
        }

        public byte[] ToTransferDataBlock()
        {
            // One tag byte plus the inherited payload.
            byte[] bytes = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, (byte)DataType.TrimFlight);
            serializer.add(ref bytes, this.ToArray());
            return bytes;
        }
    }
}
