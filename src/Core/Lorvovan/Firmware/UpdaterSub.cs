/*
 * Streams the sub device's firmware image from the Updater base in BLOCK_SIZE pieces, and defines
 * its 16-byte header, which has two CRC fields and lengthQuarter where the main header has reserve
 * and length. Callers call getTransferDataBlock repeatedly: each call advances indexBlockNext and
 * builds the block just passed, until one returns null. update feeds LorvovanSub status reports
 * into the base state and target. Unlike the main updater, the last block is copied short rather
 * than padded, and a copy failure is logged and turned into null.
 */
namespace Core.Lorvovan.Firmware
{
    using Core.Communication;
    using Core.Lorvovan.Protocol;
    using System;
    using UnityEngine;

    public class UpdaterSub : Updater
    {
        public UpdaterSub()
        {
        }

        public void connectObjects(Firmware newFirmware)
        {
            base.firmware = newFirmware;
            base.init();
        }

        /// <summary>
        /// The counter moves first and then the block at the old index is built; a null from the
        /// builder still leaves the counter advanced.
        /// </summary>
        public Update getTransferDataBlock()
        {
            if (this.indexBlockNext < this.indexBlockEnd)
            {
                this.indexBlockNext++;
            }
            else
            {
                return null;
            }
            return this.getTransferDataBlock(this.indexBlockNext - 1);
        }

        /// <summary>
        /// Builds block indexBlock; returns null for None, for an index past the end, or when
        /// the copy throws.
        /// </summary>
        private Update getTransferDataBlock(int indexBlock)
        {
            Update update = new Update();
            if (base.imageHeaderTarget.imageType == ImageType.None)
            {
                return null;
            }
            // The timer and block count are reset at block 0, and also whenever timeStart is still
            // 0, so a transfer that begins past block 0 still gets its end index and start time.
            if ((indexBlock == 0) || (this.timeStart == 0L))
            {
                // DateTime ticks are 100 ns each, so dividing by 0x2710 (10000) gives
                // milliseconds.
                this.timeStart = DateTime.Now.Ticks / 0x2710L;
                this.indexBlockUpdateStart = this.indexBlockNext;
                this.indexBlockEnd = (base.arrayImage.Length + (BLOCK_SIZE - 1)) / BLOCK_SIZE;
            }
            if (indexBlock < this.indexBlockEnd)
            {
                update.indexBlock = (ushort) indexBlock;
                try
                {
                    int length = BLOCK_SIZE;
                    int sourceIndex = indexBlock * BLOCK_SIZE;
                    // Only the last block can run past the image, and for it length shrinks to the
                    // bytes left. For example, an image of 3 * BLOCK_SIZE - 5 bytes gives block 2
                    // a length of BLOCK_SIZE - 5.
                    if ((sourceIndex + BLOCK_SIZE) > base.arrayImage.Length)
                    {
                        length = base.arrayImage.Length - sourceIndex;
                    }
                    // ConstrainedCopy either copies every byte or changes nothing. The bytes of
                    // dataBlock past length are not written here, unlike the 0xff padding in
                    // UpdaterMain.
                    Array.ConstrainedCopy(base.arrayImage, sourceIndex, update.dataBlock, 0, length);
                }
                catch (Exception exception)
                {
                    // Any exception from the copy, such as a negative length or a dataBlock
                    // shorter than length, is logged to the Unity console, and the block is
                    // dropped by returning null; indexBlockNext has already moved past it.
                    UnityEngine.Debug.Log("UpdaterSub.getDataArray() - Error - " + exception.Message);
                    return null;
                }
                return update;
            }
            return null;
        }

        /// <summary>
        /// Reports that are null or name a device other than LorvovanSub are ignored.
        /// </summary>
        public void update(UpdateInformation updateInformation)
        {
            if (updateInformation != null)
            {
                if (updateInformation.deviceType == Updater.DeviceType.LorvovanSub)
                {
                    // The Complete state is set before the target check, so it applies even after
                    // a target is stored.
                    if (updateInformation.modeUpdate == ModeUpdate.Complete)
                    {
                        base.state = Updater.State.UpdateComplete;
                    }
                    // setTarget is called only while the inherited updateInformation field is
                    // null; after that, reports here change only the state.
                    if (this.updateInformation == null)
                    {
                        base.setTarget(updateInformation);
                    }
                }
            }
        }

        /// <summary>
        /// The wire order is the one used by parse and ToArray: crc0, crc1, lengthQuarter, year,
        /// month, day, version, imageType, deviceType. The order the properties are declared in
        /// does not matter.
        /// </summary>
        public class Header : ISerializable
        {
            public byte day { get; set; }

            public ushort lengthQuarter { get; set; }

            public byte month { get; set; }

            /// <summary>
            /// 2 + 2 + 2 + 1 + 1 + 1 + 2 + 1 + 4 = 16 bytes across the nine serialized fields.
            /// </summary>
            public static int size = 0x10;

            public Updater.DeviceType deviceType { get; set; }

            public ushort crc0 { get; set; }

            public ushort crc1 { get; set; }

            public Updater.ImageType imageType { get; set; }

            public int getSize()
            {
                return size;
            }

            public static UpdaterSub.Header parse(byte[] Bytes)
            {
                // Arrays of 16 bytes or more are accepted; shorter ones give null, and a null
                // array throws NullReferenceException.
                if (Bytes.Length >= size)
                {
                    Extractor extractor = new Extractor(Bytes);
                    return new UpdaterSub.Header { 
                        crc0 = extractor.getUInt16(),
                        crc1 = extractor.getUInt16(),
                        lengthQuarter = extractor.getUInt16(),
                        year = extractor.getByte(),
                        month = extractor.getByte(),
                        day = extractor.getByte(),
                        version = extractor.getUInt16(),
                        imageType = (Updater.ImageType) extractor.getByte(),
                        deviceType = (Updater.DeviceType) extractor.getUInt32()
                    };
                }
                return null;
            }

            public byte[] ToArray()
            {
                // Writes the fields in exactly the order parse reads them, so a header survives a
                // round trip; changing one method without the other breaks that.
                byte[] buffer = new byte[size];
                Serializer serializer = new Serializer();
                serializer.add(ref buffer, this.crc0);
                serializer.add(ref buffer, this.crc1);
                serializer.add(ref buffer, this.lengthQuarter);
                serializer.add(ref buffer, this.year);
                serializer.add(ref buffer, this.month);
                serializer.add(ref buffer, this.day);
                serializer.add(ref buffer, this.version);
                serializer.add(ref buffer, (byte) this.imageType);
                serializer.add(ref buffer, (uint) this.deviceType);
                return buffer;
            }

            public ushort version { get; set; }

            public byte year { get; set; }
        }
    }
}
