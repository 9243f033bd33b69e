/*
 * Loads two firmware image files, image_a.eb and image_b.eb, from a folder chosen by target and
 * version under a base folder, and hands out one of them on request. The constructor picks the
 * main or sub folder and creates it if needed, but not the version folder beneath it. It then
 * loads the images at once. loadLocalImage succeeds only when both files are read, and any
 * exception clears both images, sets the version to -1 and raises flagCatchError. FirmwareImage
 * returns the image opposite to the one named, and Updater.setTarget relies on this when a device
 * reports its running image.
 */
using System;
using System.IO;

namespace Core.Lorvovan.Firmware
{
    public class Firmware
    {
        /// <summary>
        /// Version passed to the constructor; it is reset to -1 when loading throws.
        /// </summary>
        private int _version;
        private byte[] _imageA;
        private byte[] _imageB;
        private string _imagePath;
        public bool flagAvailable;
        public bool flagCatchError;

        public enum Target : int
        {
            None,
            Main,
            Sub
        }

        public enum Image : int
        {
            None,
            A,
            B
        }

        public Firmware(string nameFolderMain, int version, Target target)
        {
            switch (target)
            {
                // With Target.None, _imagePath stays null, so Path.Combine throws inside
                // loadLocalImage and its catch path runs.
                default:
                    break;

                case Target.Main:
                    {
                        // Only the main folder is created; the version folder under it must
                        // already exist for the files to be found.
                        if (Directory.Exists(Path.Combine(nameFolderMain, "main")) == false)
                        {
                            Directory.CreateDirectory(Path.Combine(nameFolderMain, "main"));
                        }

                        // For version 1 the images are looked up in main/1 under the base folder.
                        _imagePath = Path.Combine(nameFolderMain, "main/" + version);
                    }
                    break;
                case Target.Sub:
                    {
                        if (Directory.Exists(Path.Combine(nameFolderMain, "sub")) == false)
                        {
                            Directory.CreateDirectory(Path.Combine(nameFolderMain, "sub"));
                        }

                        _imagePath = Path.Combine(nameFolderMain, "sub/" + version);
                    }
                    break;
            }

            _version = version;

            _imageA = null;
            _imageB = null;
            flagAvailable = false;
            flagCatchError = false;

            // Loads right away; the boolean result is dropped, but the images and flagCatchError
            // reflect it.
            loadLocalImage();
        }
        public byte[] FirmwareImage(Updater.ImageType imageType)
        {
            // Returns the other image: a device reporting ImageA gets _imageB, and any other
            // value, including None, gets _imageA.
            if (imageType == Updater.ImageType.ImageA)
            {
                return _imageB;
            }
            return _imageA;
        }

        public int Version
        {
            get
            {
                return _version;
            }
        }

        public bool loadLocalImage()
        {
            try
            {
                // image_a.eb is required; if it is missing, false is returned before image_b.eb is
                // checked and both arrays stay as they were.
                if (File.Exists(Path.Combine(_imagePath, "image_a.eb")) == true)
                {
                    using (FileStream imageFile = new FileStream(Path.Combine(_imagePath, "image_a.eb"), FileMode.Open, FileAccess.Read))
                    {
                        if (imageFile != null)
                        {
                            _imageA = new byte[imageFile.Length];

                            int remain = (int)imageFile.Length;
                            int offset = 0;

                            // Read may return fewer bytes than asked, so the loop repeats until
                            // all are in; if it returns 0 early, the rest of the array stays zero.
                            while (remain > 0)
                            {
                                int read = imageFile.Read(_imageA, offset, remain);

                                if (read <= 0)
                                    break;

                                offset += read;
                                remain -= read;
                            }
                            imageFile.Close();
                        }
                    }
                }
                else
                {
                    return false;
                }

                // When image_b.eb is missing, _imageA stays loaded even though false is returned.
                if (File.Exists(Path.Combine(_imagePath, "image_b.eb")) == true)
                {
                    using (FileStream imageFile = new FileStream(Path.Combine(_imagePath, "image_b.eb"), FileMode.Open, FileAccess.Read))
                    {
                        if (imageFile != null)
                        {
                            _imageB = new byte[imageFile.Length];

                            int remain = (int)imageFile.Length;
                            int offset = 0;

                            while (remain > 0)
                            {
                                int read = imageFile.Read(_imageB, offset, remain);

                                if (read <= 0)
                                    break;

                                offset += read;
                                remain -= read;
                            }
                            imageFile.Close();
                        }
                    }
                }
                else
                {
                    return false;
                }

            }
            catch
            {
                // Any exception while checking or reading, such as a null path or an I/O error,
                // discards both images and marks the version invalid.
                _version = -1;
                _imageA = null;
                _imageB = null;
                flagCatchError = true;

                return false;
            }

            // true is returned only when both arrays are set.
            if (_imageA == null || _imageB == null)
                return false;
            return true;
        }
    }
}
