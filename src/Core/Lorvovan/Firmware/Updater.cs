/*
 * Tracks one firmware update session: which image to send, progress through its blocks, and the
 * time estimates and text shown to the user. A caller assigns firmware and calls init to reset
 * state. It then calls setTarget with the device's reported information, which picks the local
 * image opposite to the one the device runs and sets the version text. startFirmwareUpdate moves
 * state to Updating, and update resyncs indexBlockNext to the position the device reports, but
 * only while Updating. The progress, time and colour getters are derived from indexBlockNext,
 * indexBlockEnd, indexBlockUpdateStart and timeStart, with all times in milliseconds.
 */
using System;
using System.Text;

using Core.Lorvovan.Protocol;
using UnityEngine;

namespace Core.Lorvovan.Firmware
{
    public class Updater
    {
        public const int BLOCK_SIZE = 16;
        public const int HAL_FLASH_WORD_SIZE = 4;
        /// <summary>
        /// clear allocates arrayBlock at this size.
        /// </summary>
        public const int BUFFER_SIZE = 18;

        public Firmware firmware;

        public State state;
        public UpdateInformation updateInformation;
        /// <summary>
        /// Image chosen by setTarget; null when the device type or image type is not handled.
        /// </summary>
        protected byte[] arrayImage;
        protected byte[] arrayBlock;

        public ImageHeader imageHeaderLocal;
        public ImageHeader imageHeaderTarget;
        
        public String textVersion;

        public bool flagUpdateAvailable;

        /// <summary>
        /// Index of the next block to send; update overwrites it when the device reports a
        /// different position.
        /// </summary>
        public int indexBlockNext;
        /// <summary>
        /// After clear, 0xFFFF marks the end as unknown, and getPercentage treats that as no
        /// progress.
        /// </summary>
        public int indexBlockEnd;
        /// <summary>
        /// Compared with DateTime.Now.Ticks / 10000, so it must hold milliseconds on the same
        /// clock.
        /// </summary>
        public long timeStart;
        protected int indexBlockUpdateStart;

        public Updater()
        {
        }

        /// <summary>
        /// Must run before setTarget, because clear creates the header objects that setTarget
        /// writes into.
        /// </summary>
        public void init()
        {
            clear();
            setTextVersion();
        }

        protected void clear()
        {
            state = State.Ready;
            updateInformation = null;
            imageHeaderLocal = new ImageHeader();
            imageHeaderTarget = new ImageHeader();
            flagUpdateAvailable = false;
            arrayBlock = new byte[BUFFER_SIZE];
            timeStart = 0;
            indexBlockNext = 0;
            indexBlockEnd = 0xFFFF;
            indexBlockUpdateStart = 0;

            imageHeaderLocal.imageType = ImageType.None;
            imageHeaderTarget.imageType = ImageType.None;

            // Placeholder that setTextVersion replaces in init; with both types None and both
            // versions 0 it becomes "0 >> 0".
            textVersion = " - ";
        }

        /// <summary>
        /// Builds "target &gt;&gt; local"; a target at version 3 with type ImageB and a local image
        /// at version 1 with type EncryptedImageB give "3B &gt;&gt; 1EB".
        /// </summary>
        protected void setTextVersion()
        {
            StringBuilder builder = new StringBuilder();

            switch (imageHeaderTarget.imageType)
            {
                default:
                    {
                        builder.Append(imageHeaderTarget.imageVersion);
                    }
                    break;

                case ImageType.ImageA:
                    builder.Append(imageHeaderTarget.imageVersion + "A");
                    break;

                case ImageType.ImageB:
                    builder.Append(imageHeaderTarget.imageVersion + "B");
                    break;
            }

            builder.Append(" >> ");

            switch (imageHeaderLocal.imageType)
            {
                default:
                    {
                        builder.Append(imageHeaderTarget.imageVersion);
                    }
                    break;

                case ImageType.RawImageA:
                    builder.Append(imageHeaderLocal.imageVersion + "RA");
                    break;

                case ImageType.RawImageB:
                    builder.Append(imageHeaderLocal.imageVersion + "RB");
                    break;

                case ImageType.EncryptedImageA:
                    builder.Append(imageHeaderLocal.imageVersion + "EA");
                    break;

                case ImageType.EncryptedImageB:
                    builder.Append(imageHeaderLocal.imageVersion + "EB");
                    break;


            }
            textVersion = builder.ToString();
        }

        public void startFirmwareUpdate()
        {
            // A finished update is not restarted; any other state becomes Updating.
            if (state == State.UpdateComplete)
            {

            }
            else
            {
                state = State.Updating;
            }
        }

        public void stopFirmwareUpdate()
        {
            state = State.Ready;
        }

        public float getPercentage()
        {
            // Both 0 and the 0xFFFF sentinel mean there is no known end.
            if (indexBlockEnd == 0 || indexBlockEnd == 0xFFFF)
            {
                return 0;
            }

            // Dividing by end - 1 makes the last index count as complete: with indexBlockEnd 101
            // and indexBlockNext 50 the result is 0.5, and 100 or more clamps to 1.
            float percentage = (float)(indexBlockNext) / (float)(indexBlockEnd - 1);
            if (percentage > 1)
            {
                percentage = 1;
            }

            return percentage;
        }

        public long getTimeProgress()
        {
            if (state == State.Updating)
            {
                // A tick is 100 ns, so dividing by 10000 gives milliseconds, here measured since
                // timeStart.
                return (System.DateTime.Now.Ticks / 10000) - timeStart;
            }
            return 0;
        }

        public int getTimeTotal()
        {
            // These guards avoid dividing by zero in the estimate below, and return 0 outside an
            // update.
            if ((indexBlockEnd - indexBlockUpdateStart - 1) == 0)
            {
                return 0;
            }
            if ((indexBlockNext - indexBlockUpdateStart) == 0)
            {
                return 0;
            }
            if (state != State.Updating)
            {
                return 0;
            }

            // Estimates total time as elapsed time divided by the fraction of blocks done since
            // indexBlockUpdateStart; with start 0, end 101, next 25 and 30000 ms elapsed, the
            // fraction is 0.25 and the total is 120000 ms.
            return (int)((((System.DateTime.Now.Ticks) / 10000) - timeStart) * 100 / ((float)(indexBlockNext - indexBlockUpdateStart) / (float)(indexBlockEnd - indexBlockUpdateStart - 1) * 100));
        }

        public long getTimeRemain()
        {
            // Each getter reads the clock separately, so the two values come from slightly
            // different instants.
            return getTimeTotal() - getTimeProgress();
        }

        public String getTimeText()
        {
            // Formats progress, remaining and total time as minutes:seconds; 30000, 90000 and
            // 120000 ms give "0:30 / 1:30 / 2:00".
            return String.Format("{0}:{1:00} / {2}:{3:00} / {4}:{5:00}", getTimeProgress() / 60000, (getTimeProgress() / 1000) % 60, getTimeRemain() / 60000, (getTimeRemain() / 1000) % 60, getTimeTotal() / 60000, (getTimeTotal() / 1000) % 60);
        }

        public Color getColorForProgressBar()
        {
            // The colour changes at each quarter of progress, always with alpha 0.4; getPercentage
            // is recomputed for each test.
            if (getPercentage() < 0.25)
            {
                return new Color(0.949f, 0.949f, 0.949f, 0.4f);
            }
            if (getPercentage() < 0.50)
            {
                return new Color(0.963f, 0.978f, 0.235f, 0.4f);
            }
            if (getPercentage() < 0.75)
            {
                return new Color(0.249f, 0.9f, 0.9f, 0.4f);
            }
            return new Color(0.963f, 0.078f, 0.935f, 0.4f);
        }

        public enum State : int
        {
            Ready = 0,
            Updating,
            UpdateComplete
        }

        public enum DeviceType : int
        {
            None = 0,
            LorvovanMain,
            LorvovanSub,
            LorvovanLink,
            LorvovanTester,

            /// <summary>
            /// Not a device type; its value equals the number of entries before it.
            /// </summary>
            EndOfDeviceType
        }

        public enum ImageType : int
        {
            None = 0,
            ImageA,
            ImageB,
            RawImageA,
            RawImageB,
            EncryptedImageA,
            EncryptedImageB,

            /// <summary>
            /// Not an image type; its value equals the number of entries before it.
            /// </summary>
            EndOfImageType
        }

        /// <summary>
        /// Device type, image slot and version of one firmware image; the fields hold None and 0
        /// until set.
        /// </summary>
        public class ImageHeader
        {
            public DeviceType deviceType;
            public ImageType imageType;
            public ushort imageVersion;

            public ImageHeader()
            {
            }
        }

        public void setTarget(UpdateInformation updateInformation)
        {
            // A null argument leaves all state unchanged.
            if (updateInformation == null)
            {
                return;
            }

            imageHeaderTarget.deviceType = updateInformation.deviceType;
            imageHeaderTarget.imageVersion = updateInformation.imageVersion;

            switch (updateInformation.deviceType)
            {
                case DeviceType.LorvovanMain:
                    {
                        // Takes the image for the slot the device is not running; the local
                        // version comes from the loaded firmware, so a failed load's -1 becomes
                        // 65535 after the ushort cast.
                        arrayImage = firmware.FirmwareImage(updateInformation.imageType);
                        imageHeaderLocal.imageVersion = (ushort)firmware.Version;

                        switch (updateInformation.imageType)
                        {
                            default:
                                {
                                    // A reported image type other than ImageA or ImageB discards
                                    // the image and resets both headers, leaving nothing to send.
                                    arrayImage = null;
                                    imageHeaderTarget.imageType = ImageType.None;
                                    imageHeaderLocal.imageType = ImageType.None;
                                    imageHeaderLocal.imageVersion = 0;
                                    break;
                                }
                            case ImageType.ImageA:
                                {
                                    // A device running A is given B; the main device gets the
                                    // encrypted image type, while the sub device below gets the
                                    // raw one.
                                    imageHeaderTarget.imageType = ImageType.ImageB;
                                    imageHeaderLocal.imageType = ImageType.EncryptedImageB;
                                }
                                break;

                            case ImageType.ImageB:
                                {
                                    imageHeaderTarget.imageType = ImageType.ImageA;
                                    imageHeaderLocal.imageType = ImageType.EncryptedImageA;
                                }
                                break;
                        }
                    }
                    break;

                case DeviceType.LorvovanSub:
                    {
                        arrayImage = firmware.FirmwareImage(updateInformation.imageType);
                        imageHeaderLocal.imageVersion = (ushort)firmware.Version;

                        switch (updateInformation.imageType)
                        {
                            default:
                                {
                                    arrayImage = null;
                                    imageHeaderTarget.imageType = ImageType.None;
                                    imageHeaderLocal.imageType = ImageType.None;
                                    imageHeaderLocal.imageVersion = 0;
                                    break;
                                }
                            case ImageType.ImageA:
                                {
                                    imageHeaderTarget.imageType = ImageType.ImageB;
                                    imageHeaderLocal.imageType = ImageType.RawImageB;
                                }
                                break;

                            case ImageType.ImageB:
                                {
                                    imageHeaderTarget.imageType = ImageType.ImageA;
                                    imageHeaderLocal.imageType = ImageType.RawImageA;
                                }
                                break;
                        }
                    }
                    break;

                default:
                    {
                        // Device types other than main and sub get no image.
                        arrayImage = null;
                        imageHeaderTarget.imageType = ImageType.None;
                        imageHeaderLocal.imageType = ImageType.None;
                        imageHeaderLocal.imageVersion = 0;
                        break;
                    }
            }

            // Refreshes the "target >> local" text from the headers just set.
            setTextVersion();
        }

        public void update(UpdateLocationCorrect updateLocationCorrect)
        {
            if (state != State.Updating)
            {
                return;
            }

            // The device's reported position overrides the local index, moving it forward or back;
            // the log records the report and the end index.
            if (updateLocationCorrect.indexBlockNext != indexBlockNext)
            {
                Debug.Log("update(UpdateLocationCorrect) / " + updateLocationCorrect + ", " + updateLocationCorrect.indexBlockNext + ", " + this.indexBlockEnd);
                indexBlockNext = updateLocationCorrect.indexBlockNext;
            }
        }
    }
}
