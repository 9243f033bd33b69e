/*
 * Carries two signed 32-bit sums, X then Y, as an 8-byte record. parse returns null for any other
 * length, and ToArray writes the same two values in the same order.
 */
using Core.Communication;

namespace Core.Lorvovan.Protocol
{
    public class ImageFlow : ISerializable
    {
        public int fVelocitySumX { get; set; }
        public int fVelocitySumY { get; set; }

        /// <summary>
        /// Two 4-byte ints make 8 bytes.
        /// </summary>
        public static int size = 4 * 2;

        // ====================
        // Module
        // ====================
        public int getSize()
        {
            return size;
        }

        public static ImageFlow parse(byte[] bytes)
        {
            if(bytes.Length != size) 
            {
                return null;
            }

            ImageFlow imageFlow = new ImageFlow();
            Extractor extractor = new Extractor(bytes);
            // X must be read first to match ToArray; changing the order on only one side swaps the
            // axes.
            imageFlow.fVelocitySumX = extractor.getInt32();
            imageFlow.fVelocitySumY = extractor.getInt32();
            
            return imageFlow;
        }

        public byte[] ToArray()
        {
            byte[] bytes = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, fVelocitySumX);
            serializer.add(ref bytes, fVelocitySumY);
            return bytes;
        }
    }
}
