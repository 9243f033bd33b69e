/*
 * Defines two fixed-layout counter records: one with a 64-bit time and three 16-bit counts, the
 * other with a 64-bit time and a single 16-bit count. Each parse returns null for the wrong length
 * and reads fields in the order its ToArray writes them. Neither class adds a transfer tag.
 */
using Core.Communication;

namespace Core.Lorvovan.Protocol
{
    public class CountFlight : ISerializable
    {
        public ulong timeFlight { get; set; }
        public ushort countTakeOff { get; set; }
        public ushort countLanding { get; set; }
        public ushort countAccident { get; set; }
        
        /// <summary>
        /// 8 bytes of time plus three 2-byte counters gives 14.
        /// </summary>
        public static int size = 8 + 2 + 2 + 2;

        // ====================
        // Module
        // ====================
        public int getSize()
        {
            return size;
        }

        public static CountFlight parse(byte[] bytes)
        {
            if(bytes.Length != size)
            {
                return null;
            }

            CountFlight rc = new CountFlight();

            Extractor extractor = new Extractor(bytes);
            // The 64-bit time comes first, so the three counters start at byte 8.
            rc.timeFlight = extractor.getUInt64();
            rc.countTakeOff = extractor.getUInt16();
            rc.countLanding = extractor.getUInt16();
            rc.countAccident = extractor.getUInt16();

            return rc;
        }

        public byte[] ToArray()
        {
            byte[] bytes = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, timeFlight);
            serializer.add(ref bytes, countTakeOff);
            serializer.add(ref bytes, countLanding);
            serializer.add(ref bytes, countAccident);
            return bytes;
        }
    }

    public class CountDrive : ISerializable
    {
        public ulong timeDrive { get; set; }
        public ushort countAccident { get; set; }
        
        /// <summary>
        /// 8 bytes of time plus one 2-byte counter gives 10, so a 14-byte flight record will not
        /// parse as this type.
        /// </summary>
        public static int size = 8 + 2;

        // ====================
        // Module
        // ====================
        public int getSize()
        {
            return size;
        }

        public static CountDrive parse(byte[] bytes)
        {
            if(bytes.Length != size)
            {
                return null;
            }

            CountDrive count = new CountDrive();

            Extractor extractor = new Extractor(bytes);
            // Time then counter, the same order ToArray writes them.
            count.timeDrive = extractor.getUInt64();
            count.countAccident = extractor.getUInt16();

            return count;
        }

        public byte[] ToArray()
        {
            byte[] bytes = new byte[size];
            Serializer serializer = new Serializer();
            serializer.add(ref bytes, timeDrive);
            serializer.add(ref bytes, countAccident);
            return bytes;
        }
    }
}
