/*
 * Holds a six-byte address and converts it to and from raw bytes. parse rejects any array whose
 * length is not six and copies the bytes in order through an Extractor. ToArray writes them back
 * in the same order, and ToTransferDataBlock puts a one-byte DataType.Address tag in front of that
 * payload.
 */
using Core.Communication;

namespace Core.Lorvovan.Protocol
{
    public class Address : ISerializable, ITransferable
    {
        /// <summary>
        /// Public and static, so changing it changes the length parse accepts and every buffer size
        /// at once.
        /// </summary>
        public static int size = 6;

        public byte[] address;

        public Address()
        {
            address = new byte[size];
        }

        // ====================
        // Module
        // ====================
        public int getSize()
        {
            return size;
        }
        public static Address parse(byte[] dataArray)
        {
            // A wrong-length array gives null instead of a partly filled address.
            if(dataArray.Length != size)
            {
                return null;
            }

            Address address = new Address();
            address.address = new byte[size];

            Extractor extractor = new Extractor(dataArray);
            for(int i=0;i<Address.size;i++)
            {
                address.address[i] = extractor.getByte();
            }
            return address;
        }

        public byte[] ToArray()
        {
            byte[] bytes = new byte[size];
            Serializer serializer = new Serializer();

            for(int i=0;i<size;i++)
            {
                serializer.add(ref bytes, address[i]);
            }

            return bytes;
        }

        public byte[] ToTransferDataBlock()
        {
            // Seven bytes: the tag byte plus the six address bytes.
            byte[] bytes = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, (byte)DataType.Address);
            serializer.add(ref bytes, this.ToArray());
            return bytes;
        }
    }
}
