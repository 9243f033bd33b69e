/*
 * Adds parsing and a tagged transfer block to the inherited drive trim. Its payload is one 16-bit
 * wheel value.
 */
using Core.Communication;

namespace Core.Lorvovan.Protocol
{
    public class TrimDrive : TrimDriveBase, ITransferable
    {
        public TrimDrive()
        {
        }

        // ====================
        // Module
        // ====================
        public static TrimDrive parse(byte[] dataArray)
        {
            // The length is checked against the base class's size, the same size the transfer
            // block uses.
            if(dataArray.Length != TrimDriveBase.size)
            {
                return null;
            }

            TrimDrive trimDrive = new TrimDrive();

            Extractor extractor = new Extractor(dataArray);
            trimDrive.wheel = extractor.getInt16();
            
            return trimDrive;
        }

        public byte[] ToTransferDataBlock()
        {
            // size and ToArray come from TrimDriveBase; the block is one tag byte plus those
            // bytes.
            byte[] bytes = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, (byte)DataType.TrimDrive);
            serializer.add(ref bytes, this.ToArray());
            return bytes;
        }
    }
}
