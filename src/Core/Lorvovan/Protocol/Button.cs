/*
 * Wraps a single button byte. parse returns null unless it gets exactly one byte, and ToArray
 * writes that byte back out.
 */
using Core.Communication;

namespace Core.Lorvovan.Protocol
{
    public class Button : ISerializable
    {
        public byte button { get; set; }

        public static int size = 1;

        // ====================
        // Module
        // ====================
        public int getSize()
        {
            return size;
        }

        public static Button parse(byte[] bytes)
        {
            if(bytes.Length != size)
            {
                return null;
            }

            Button button = new Button();
            Extractor extractor = new Extractor(bytes);
            // The whole payload is this one byte, stored as read without checking its value.
            button.button = extractor.getByte();
            
            return button;
        }

        public byte[] ToArray()
        {
            byte[] bytes = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, button);
            return bytes;
        }
    }
}
