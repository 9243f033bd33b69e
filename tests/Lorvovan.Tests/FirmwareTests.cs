using System;
using System.IO;
using System.Text;
using Core.Lorvovan.Firmware;
using Core.Lorvovan.Protocol;
using LanneBex.Manager;
using Stubs.Devices;
using Stubs.Servers;
using UnityEngine;
using Xunit;
using DeviceType = Core.Lorvovan.Firmware.Updater.DeviceType;
using ImageType = Core.Lorvovan.Firmware.Updater.ImageType;

namespace Lorvovan.Tests
{
    /// <summary>
    /// The drone's BLE firmware update: the update screen (FirmwareUpdateManager) checks the version
    /// JSON on the web server stand-in, the downloader fetches the main and sub images, and the
    /// updaters send them block by block through PairingManager to the simulated drone.
    /// </summary>
    [Collection("Engine")]
    public class FirmwareTests : IDisposable
    {
        // The inspector value a scene would hold, in the fixed-host form the code uses for its other
        // firmware check (FPVFirmwareUpdateManager); HostMap sends it to the stand-in.
        const string VersionUrl = "http://203.0.113.10/Lorvovan/firmware.php";
        const int MainLength = 72;
        const int SubLength = 52;

        readonly WebServer server = new WebServer();
        PairingTests pairing;
        Drone drone;

        public void Dispose()
        {
            server.Dispose();
            EngineHost.Reset();
        }

        // An image file: the 16-byte header the updaters' Header classes read, then body bytes.
        // Main gives its length in bytes, sub in 4-byte words.
        static byte[] Image(DeviceType device, ImageType type, ushort version, int length)
        {
            byte[] header = device == DeviceType.LorvovanMain
                ? new UpdaterMain.Header { length = (uint)length, year = 16, month = 3, day = 1, version = version, imageType = type, deviceType = device }.ToArray()
                : new UpdaterSub.Header { lengthQuarter = (ushort)(length / 4), year = 16, month = 3, day = 1, version = version, imageType = type, deviceType = device }.ToArray();
            byte[] image = new byte[length];
            header.CopyTo(image, 0);
            for (int i = header.Length; i < length; i++)
                image[i] = (byte)(i * 7 + (int)type);
            return image;
        }

        // The server holds version 7 (main 4, sub 3) and its images; the drone (main 3, sub 2) is
        // paired and looked up, as MyInfo's start does; the update screen is open and checked.
        FirmwareUpdateManager OpenCheckedScreen(byte runningSlot = 1)
        {
            drone = new Drone("LanneBex_01", "C3:20:DF:00:00:01", -48) { MainImage = runningSlot, SubImage = runningSlot };
            pairing = new PairingTests();
            pairing.Start(drone);
            pairing.ScanAndConnectFirst();
            EngineHost.HostMap["203.0.113.10"] = "127.0.0.1:" + server.Port;

            string json = "{\"version\":7,\"versionInfo\":["
                + "{\"version\":6,\"main\":{\"version\":3,\"url\":\"http://203.0.113.10/Lorvovan/firmware/main/3\",\"image\":\"image_a.eb\"},"
                + "\"sub\":{\"version\":2,\"url\":\"http://203.0.113.10/Lorvovan/firmware/sub/2\",\"image\":\"image_a.eb\"}},"
                + "{\"version\":7,\"main\":{\"version\":4,\"url\":\"http://203.0.113.10/Lorvovan/firmware/main/4\",\"image\":\"image_a.eb\"},"
                + "\"sub\":{\"version\":3,\"url\":\"http://203.0.113.10/Lorvovan/firmware/sub/3\",\"image\":\"image_a.eb\"}}]}";
            server.AddFile("/Lorvovan/firmware.php", Encoding.UTF8.GetBytes(json));
            server.AddFile("/Lorvovan/firmware/main/4/image_a.eb", Image(DeviceType.LorvovanMain, ImageType.EncryptedImageA, 4, MainLength));
            server.AddFile("/Lorvovan/firmware/main/4/image_b.eb", Image(DeviceType.LorvovanMain, ImageType.EncryptedImageB, 4, MainLength));
            server.AddFile("/Lorvovan/firmware/sub/3/image_a.eb", Image(DeviceType.LorvovanSub, ImageType.RawImageA, 3, SubLength));
            server.AddFile("/Lorvovan/firmware/sub/3/image_b.eb", Image(DeviceType.LorvovanSub, ImageType.RawImageB, 3, SubLength));

            PairingManager manager = PairingManager.instance;
            manager.SendBLELookup();
            Assert.True(EngineHost.RunUntil(() => manager.FirmwareUpdateMainInfomation != null && manager.FirmwareUpdateSubInfomation != null, 30));

            // The popup as its scene holds it: labels, update button, and the downloader (inactive
            // until an update starts) with its bars and percentage label.
            FirmwareUpdateManager screen = new GameObject("FirmwareUpdate").AddComponent<FirmwareUpdateManager>();
            GameObject t = screen.gameObject;
            screen.versionURL = VersionUrl;
            screen.lblTitle = TestScene.Child(t, "Title").AddComponent<UILabel>();
            screen.lblCurrent = TestScene.Child(t, "Current").AddComponent<UILabel>();
            screen.btnUpdate = TestScene.Child(t, "Update Button").AddComponent<UIButton>();
            screen.lblUpdate = TestScene.Child(t, "Update").AddComponent<UILabel>();
            screen.btnCheckLabel = TestScene.Child(t, "Check Label").AddComponent<UILabel>();
            screen.btnUpdateLabel = TestScene.Child(t, "Update Label").AddComponent<UILabel>();
            screen.btnDoneLabel = TestScene.Child(t, "Done Label").AddComponent<UILabel>();
            screen.downloader = TestScene.Child(t, "Downloader").AddComponent<FirmwareDownloader>();
            screen.downloader.progressBar = TestScene.Child(screen.downloader.gameObject, "Bar").AddComponent<UIProgressBar>();
            screen.downloader.progressSubBar = TestScene.Child(screen.downloader.gameObject, "Sub Bar").AddComponent<UIProgressBar>();
            screen.downloader.lblPercentage = TestScene.Child(screen.downloader.gameObject, "Percentage").AddComponent<UILabel>();
            screen.downloader.gameObject.SetActive(false);

            Assert.True(TestScene.RunUntil(() => screen.lblCurrent.text == "Current version : 3.2"));
            screen.VersionCheck();
            Assert.True(TestScene.RunUntil(() => screen.btnUpdate.gameObject.activeSelf));
            Assert.Equal("New version : 4.3", screen.lblUpdate.text);
            return screen;
        }

        // Each board gets the image for the slot it does not run (1 = A, 2 = B).
        [Theory]
        [InlineData(1, 2)]
        [InlineData(2, 1)]
        public void UpdateScreenWritesTheNewMainAndSubImagesIntoTheDrone(byte runningSlot, byte writtenSlot)
        {
            FirmwareUpdateManager screen = OpenCheckedScreen(runningSlot);

            screen.VersionUpdate();
            Assert.True(TestScene.RunUntil(() => !screen.downloader.gameObject.activeSelf));

            Assert.Equal(Image(DeviceType.LorvovanMain, writtenSlot == 1 ? ImageType.EncryptedImageA : ImageType.EncryptedImageB, 4, MainLength), drone.MainSlots[writtenSlot]);
            Assert.Equal(Image(DeviceType.LorvovanSub, writtenSlot == 1 ? ImageType.RawImageA : ImageType.RawImageB, 3, SubLength), drone.SubSlots[writtenSlot]);
            Assert.Equal("100%", screen.downloader.lblPercentage.text);
            Assert.False(PairingManager.instance.FirmwareUpdating);
            Assert.True(TestScene.RunUntil(() => screen.lblCurrent.text == "Current version : 4.3"));
        }

        [Fact]
        public void ALinkLostDuringTheUploadClosesTheDownloader()
        {
            FirmwareUpdateManager screen = OpenCheckedScreen();

            screen.VersionUpdate();
            Assert.True(TestScene.RunUntil(() => PairingManager.instance.FirmwareUpdating));
            pairing.plugin.Drop(drone);
            Assert.True(TestScene.RunUntil(() => !screen.downloader.gameObject.activeSelf));

            Assert.Null(drone.SubSlots[2]);
            Assert.Equal(2, drone.SubVersion);
            Assert.False(PairingManager.instance.FirmwareUpdating);
        }

        [Fact]
        public void AnImageMissingOnTheServerEndsInThePopupsError()
        {
            FirmwareUpdateManager screen = OpenCheckedScreen();
            server.RemoveFile("/Lorvovan/firmware/main/4/image_b.eb");

            screen.VersionUpdate();
            Assert.True(TestScene.RunUntil(() => screen.downloader.lblPercentage.text == "Error!"));
            Assert.False(PairingManager.instance.FirmwareUpdating);
            Assert.Null(drone.SubSlots[2]);
        }

        // A sub updater with the given folder's version-3 images, its drone board running image A,
        // after blocks 0 and 1 went out.
        static UpdaterSub UpdaterAfterTwoBlocks(string folder)
        {
            Directory.CreateDirectory(Path.Combine(folder, "sub/3"));
            File.WriteAllBytes(Path.Combine(folder, "sub/3/image_a.eb"), Image(DeviceType.LorvovanSub, ImageType.RawImageA, 3, SubLength));
            File.WriteAllBytes(Path.Combine(folder, "sub/3/image_b.eb"), Image(DeviceType.LorvovanSub, ImageType.RawImageB, 3, SubLength));
            UpdaterSub updater = new UpdaterSub();
            updater.connectObjects(new Core.Lorvovan.Firmware.Firmware(folder, 3, Core.Lorvovan.Firmware.Firmware.Target.Sub));
            updater.update(new UpdateInformation { deviceType = DeviceType.LorvovanSub, imageType = ImageType.ImageA, imageVersion = 2 });
            updater.startFirmwareUpdate();
            Assert.Equal(0, updater.getTransferDataBlock().indexBlock);
            Assert.Equal(1, updater.getTransferDataBlock().indexBlock);
            return updater;
        }

        // The drone's next expected block (UpdateLocationCorrect) decides the next block sent: an
        // earlier one is sent again, a later one skips ahead; only while updating.
        [Theory]
        [InlineData(0, true, 0)]
        [InlineData(1, true, 1)]
        [InlineData(3, true, 3)]
        [InlineData(1, false, 2)]
        public void TheDronesNextExpectedBlockIsTheNextSent(int reported, bool updating, int sent)
        {
            string folder = Path.Combine(Path.GetTempPath(), "lorvovan-fw-" + Guid.NewGuid().ToString("N"));
            try
            {
                UpdaterSub updater = UpdaterAfterTwoBlocks(folder);
                if (!updating)
                    updater.stopFirmwareUpdate();

                updater.update(new UpdateLocationCorrect { indexBlockNext = (ushort)reported });

                Assert.Equal(sent, updater.getTransferDataBlock().indexBlock);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
