/*
 * Streams a firmware image held by the Updater base as fixed-size numbered blocks, and defines the
 * 16-byte header layout for the main device. connectObjects stores the Firmware and runs
 * base.init. update takes LorvovanMain status reports, marks completion, and passes the first
 * report to setTarget. Each call to the public getTransferDataBlock advances indexBlockNext and
 * builds the block at the index just passed, so the indexBlockNext and indexBlockEnd counters
 * shared with the base class drive the transfer until a call returns null.
 */
namespace Core.Lorvovan.Firmware
{
    using Core.Communication;
    using Core.Lorvovan.Protocol;
    using System;
    using UnityEngine;

    public class UpdaterMain : Updater
    {
        public UpdaterMain()
        {
        }

        /// <summary>
        /// Hands the Firmware to the base class and then runs base.init, so anything init derives
        /// from the firmware is ready before blocks are requested.
        /// </summary>
        public void connectObjects(Firmware newFirmware)
        {
            base.firmware = newFirmware;
            base.init();
        }

        /// <summary>
        /// Returns the next block in sequence, or null once indexBlockNext has reached
        /// indexBlockEnd. The counter moves before the block is built, so block n is built while
        /// indexBlockNext goes from n to n+1. The counter stays advanced even when the private
        /// builder returns null.
        /// </summary>
        public Update getTransferDataBlock()
        {
            // This guard uses indexBlockEnd as it stands before the call; only the building of
            // block 0 recomputes it from the image length.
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
        /// Builds block indexBlock; returns null when the target image type is None or the index
        /// is past the end.
        /// </summary>
        private Update getTransferDataBlock(int indexBlock)
        {
            Update update = new Update();
            if (base.imageHeaderTarget.imageType == ImageType.None)
            {
                return null;
            }
            if (indexBlock == 0)
            {
                // DateTime ticks are 100 ns each, so dividing by 0x2710 (10000) stores the start
                // time in milliseconds.
                this.timeStart = DateTime.Now.Ticks / 0x2710L;
                // When block 0 is reached through the public method, indexBlockNext has already
                // moved to 1 at this point.
                this.indexBlockUpdateStart = this.indexBlockNext;
                // The block count (ceiling division); a 40-byte image gives 3, so the last block
                // (padded) is sent too, as the drone needs every byte of the image.
                this.indexBlockEnd = (base.arrayImage.Length + (BLOCK_SIZE - 1)) / BLOCK_SIZE;
            }
            if (indexBlock < this.indexBlockEnd)
            {
                update.indexBlock = (ushort) indexBlock;
                // Block n starts n * BLOCK_SIZE bytes into the image, so block 2 reads from offset
                // 2 * BLOCK_SIZE onward.
                int sourceIndex = indexBlock * BLOCK_SIZE;
                for (int i = 0; i < BLOCK_SIZE; i++)
                {
                    // Positions past the end of arrayImage are filled with 0xff, so every block,
                    // including the last, carries a full BLOCK_SIZE bytes.
                    if ((sourceIndex + i) < base.arrayImage.Length)
                    {
                        update.dataBlock[i] = base.arrayImage[sourceIndex + i];
                    }
                    else
                    {
                        update.dataBlock[i] = 0xff;
                    }
                }
                return update;
            }
            return null;
        }

        /// <summary>
        /// Reports that are null or name another device type are ignored.
        /// </summary>
        public void update(UpdateInformation updateInformation)
        {
            if (updateInformation != null)
            {
                if (updateInformation.deviceType == Updater.DeviceType.LorvovanMain)
                {
                    // The Complete state is set before the target check, so it takes effect
                    // whether or not a target is already stored.
                    if (updateInformation.modeUpdate == ModeUpdate.Complete)
                    {
                        base.state = Updater.State.UpdateComplete;
                    }
                    // setTarget is called only while the inherited updateInformation field is
                    // null; once that field is set, later reports here can change only the state.
                    if (this.updateInformation == null)
                    {
                        base.setTarget(updateInformation);
                    }
                }
            }
        }

        /// <summary>
        /// The wire layout comes from the field order in parse and ToArray, not from the order the
        /// properties are declared in. Both methods use reserve, length, year, month, day, version,
        /// imageType, deviceType, and they must stay in step.
        /// </summary>
        public class Header : ISerializable
        {
            public byte day { get; set; }

            public byte month { get; set; }

            public ushort reserve { get; set; }

            /// <summary>
            /// The serialized fields are 2 + 4 + 1 + 1 + 1 + 2 + 1 + 4 bytes wide, which adds up to
            /// these 16.
            /// </summary>
            public static int size = 0x10;

            public Updater.DeviceType deviceType { get; set; }

            public uint length { get; set; }

            public Updater.ImageType imageType { get; set; }

            public int getSize()
            {
                return size;
            }

            public static UpdaterMain.Header parse(byte[] Bytes)
            {
                // Arrays of 16 bytes or more are accepted, so trailing bytes are allowed. Shorter
                // arrays give null, and a null array throws NullReferenceException at Length.
                if (Bytes.Length >= size)
                {
                    Extractor extractor = new Extractor(Bytes);
                    // imageType is read from one byte and deviceType from four, and both are cast
                    // to their enums without a range check, so an unknown value comes through as
                    // an unnamed enum value.
                    return new UpdaterMain.Header { reserve = extractor.getUInt16(), length = extractor.getUInt32(), year = extractor.getByte(), month = extractor.getByte(), day = extractor.getByte(), version = extractor.getUInt16(), imageType = (Updater.ImageType) extractor.getByte(), deviceType = (Updater.DeviceType) extractor.getUInt32() };
                }
                return null;
            }

            public byte[] ToArray()
            {
                byte[] buffer = new byte[size];
                Serializer serializer = new Serializer();
                serializer.add(ref buffer, this.reserve);
                serializer.add(ref buffer, this.length);
                serializer.add(ref buffer, this.year);
                serializer.add(ref buffer, this.month);
                serializer.add(ref buffer, this.day);
                serializer.add(ref buffer, this.version);
                // The enums are narrowed to byte and uint, the same widths that parse reads them
                // with.
                serializer.add(ref buffer, (byte) this.imageType);
                serializer.add(ref buffer, (uint) this.deviceType);
                return buffer;
            }

            public ushort version { get; set; }

            public byte year { get; set; }
        }
    }
}
