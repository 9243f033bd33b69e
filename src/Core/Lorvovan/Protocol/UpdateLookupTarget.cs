/*
 * Defines the fixed-size records used in the firmware update exchange. UpdateLookupTarget and
 * Update can be serialized and wrapped in a transfer block that starts with their own DataType
 * tag. UpdateInformation and UpdateLocationCorrect can only be parsed. Each parse returns null
 * unless the array length equals that type's size, then reads the fields in the order they are
 * summed in size.
 */
using Core.Communication;
using static Core.Lorvovan.Firmware.Updater;

namespace Core.Lorvovan.Protocol
{
    public class UpdateLookupTarget : ISerializable, ITransferable
    {
        public DeviceType deviceType { get; set; }

        /// <summary>
        /// deviceType travels as an unsigned 32-bit value, so the record is 4 bytes.
        /// </summary>
        public static int size = 4;

        public UpdateLookupTarget()
        {
        }
        
        // ====================
        // Module
        // ====================
        public int getSize()
        {
            return size;
        }
        
        public static UpdateLookupTarget parse(byte[] Bytes)
        {
            if(Bytes.Length != size)
            {
                return null;
            }

            UpdateLookupTarget lookupTargetCommand = new UpdateLookupTarget();

            Extractor extractor = new Extractor(Bytes);
            // The cast accepts any 32-bit value, whether or not it is a named DeviceType member.
            lookupTargetCommand.deviceType = (DeviceType)extractor.getUInt32();
            
            return lookupTargetCommand;
        }

        public byte[] ToArray()
        {
            byte[] bytes = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, (uint)this.deviceType);
            return bytes;
        }

        public byte[] ToTransferDataBlock()
        {
            // Five bytes: the tag plus the four-byte device type.
            byte[] bytes = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, (byte)DataType.UpdateLookupTarget);
            serializer.add(ref bytes, this.ToArray());
            return bytes;
        }
    }
    
    public class UpdateInformation
    {
        /// <summary>
        /// Mode (1) + device type (4) + image type (1) + version (2) + three one-byte fields (3) =
        /// 11.
        /// </summary>
        public static int size = 1 + 4 + 1 + 2 + 1 + 1 + 1;

        public ModeUpdate modeUpdate { get; set; }
        public DeviceType deviceType { get; set; }
        public ImageType imageType { get; set; }
        public ushort imageVersion { get; set; }
        public byte year { get; set; }
        public byte month { get; set; }
        public byte day { get; set; }

        public UpdateInformation()
        {
        }
        
        // ====================
        // Module
        // ====================
        public int getSize()
        {
            return size;
        }
        
        /// <summary>
        /// Fields come out in the same order as the size sum; the last three are single bytes.
        /// </summary>
        public static UpdateInformation parse(byte[] Bytes)
        {
            if(Bytes.Length != size)
            {
                return null;
            }

            UpdateInformation information = new UpdateInformation();

            Extractor extractor = new Extractor(Bytes);
            information.modeUpdate = (ModeUpdate)extractor.getByte();
            // The device type is read as 32 bits here too, matching how UpdateLookupTarget writes
            // it.
            information.deviceType = (DeviceType)extractor.getUInt32();
            information.imageType = (ImageType)extractor.getByte();
            information.imageVersion = extractor.getUInt16();
            information.year = extractor.getByte();
            information.month = extractor.getByte();
            information.day = extractor.getByte();
            
            return information;
        }
    }

    public class Update : ISerializable, ITransferable
    {
        /// <summary>
        /// A 2-byte block index followed by a 16-byte data block.
        /// </summary>
        public static int size = 2 + 16;

        public ushort indexBlock{ get; set; }
        /// <summary>
        /// Must hold at least 16 bytes when ToArray runs; only the first 16 are used.
        /// </summary>
        public byte[] dataBlock{ get; set; }

        public Update()
        {
            this.indexBlock = 0;
            // A new Update starts with block index 0 and a 16-byte array, so it can be serialized
            // without further setup.
            this.dataBlock = new byte[16];
        }
        
        // ====================
        // Module
        // ====================
        public int getSize() 
        { 
            return size; 
        }
        
        public static Update parse(byte[] Bytes)
        {
            if(Bytes.Length != size)
            {
                return null;
            }

            Update information = new Update();

            Extractor extractor = new Extractor(Bytes);
            // The index is read first, then the 16 data bytes one at a time.
            information.indexBlock = extractor.getUInt16();
            for(int i=0;i<16;i++)
            {
                information.dataBlock[i] = extractor.getByte();
            }
            return information;
        }

        public byte[] ToArray()
        {
            // getSize() returns the same 18 as size.
            byte[] bytes = new byte[getSize()];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, this.indexBlock);
            // Always writes 16 bytes: a dataBlock shorter than 16 throws IndexOutOfRangeException,
            // and any bytes past index 15 are left out.
            for(int i=0;i<16;i++)
            {
                serializer.add(ref bytes, this.dataBlock[i]);
            }
            return bytes;
        }

        public byte[] ToTransferDataBlock()
        {
            // 19 bytes: the tag plus the 18-byte payload.
            byte[] bytes = new byte[size + 1];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, (byte)DataType.Update);
            serializer.add(ref bytes, this.ToArray());
            return bytes;
        }
    }

    public class UpdateLocationCorrect
    {
        /// <summary>
        /// A single unsigned 16-bit block index.
        /// </summary>
        public static int size = 2;

        public ushort indexBlockNext{ get; set; }

        public UpdateLocationCorrect()
        {
        }
        
        // ====================
        // Module
        // ====================
        public int getSize()
        {
            return size;
        }
        
        public static UpdateLocationCorrect parse(byte[] Bytes)
        {
            if(Bytes.Length != size)
            {
                return null;
            }

            UpdateLocationCorrect information = new UpdateLocationCorrect();

            Extractor extractor = new Extractor(Bytes);
            // The only field, read as an unsigned 16-bit index.
            information.indexBlockNext = extractor.getUInt16();
            
            return information;
        }
    }
}
