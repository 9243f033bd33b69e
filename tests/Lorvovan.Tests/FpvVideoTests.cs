using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using LanneBex.Manager;
using Stubs.Devices;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// The FPV camera view: FPVController over the native movieInterface stand-in
    /// (stubs/Devices/movieInterface, built with gcc by stubs/Stubs.csproj), paired over Wi-Fi with the camera stand-in.
    /// </summary>
    [Collection("Engine")]
    public class FpvVideoTests : IDisposable
    {
        const string CameraHost = "192.168.100.1";
        const string StreamVariable = "MOVIEINTERFACE_STREAM";
        const string Stream = "rtsp://192.168.100.1/cam1/mpeg4";

        readonly Drone drone = new Drone("LanneBex_FPV", "C3:20:DF:00:00:09", -40);
        FpvCamera camera;

        // The native library reads the process environment, which Environment.SetEnvironmentVariable
        // does not reach on Linux.
        [DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);
        [DllImport("libc")]
        static extern int unsetenv(string name);

        public FpvVideoTests()
        {
            Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "libmovieInterface.so")),
                "libmovieInterface.so is built with gcc by stubs/Stubs.csproj");
        }

        public void Dispose()
        {
            // Destroying the view closes its video (OnDestroy) and joins its threads.
            EngineHost.Reset();
            unsetenv(StreamVariable);
            if (camera != null)
                camera.Dispose();
            EngineHost.HostMap.Remove(CameraHost);
        }

        // Paired over Wi-Fi through the camera stand-in; its stream is there when the camera is.
        PairingManager PairWifi()
        {
            camera = new FpvCamera(drone);
            setenv(StreamVariable, Stream, 1);
            PairingManager manager = PairingManager.instance;
            Assert.True(FpvTests.WifiConnect(manager));
            return manager;
        }

        // The FPV view as the flight scene holds it: "UI Root" (UIRoot, UIPanel) with its "Camera", and
        // the "FPVController" object with a renderer.
        static FPVController View(out UIPanel panel)
        {
            GameObject root = new GameObject("UI Root");
            root.AddComponent<UIRoot>();
            panel = root.AddComponent<UIPanel>();
            GameObject camera = new GameObject("Camera");
            camera.transform.parent = root.transform;
            camera.AddComponent<Camera>();
            GameObject view = new GameObject("FPVController");
            view.AddComponent<MeshRenderer>();
            return view.AddComponent<FPVController>();
        }

        // The number (mod 256) of the generated frame the view's texture shows: pixel (x, y) of frame n
        // is (x + 2n, y + n, n) mod 256. -1 if it shows none.
        static int ShownFrame(FPVController view)
        {
            Texture2D texture = view.GetComponent<Renderer>().material.mainTexture as Texture2D;
            if (texture == null)
                return -1;
            Color32[] pixels = texture.GetPixels32();
            int n = pixels[0].b;
            if (n == 0)
                return -1;
            for (int i = 0; i < pixels.Length; i++)
            {
                int x = i % texture.width;
                int y = i / texture.width;
                if (pixels[i].r != (byte)(x + 2 * n) || pixels[i].g != (byte)(y + n) || pixels[i].b != n)
                    return -1;
            }
            return n;
        }

        // Frames for this much game time, with time between them for the view's threads.
        static void RunFor(float seconds)
        {
            for (int i = 0; i < seconds / EngineHost.FrameTime; i++)
            {
                Thread.Sleep(5);
                EngineHost.Frame();
            }
        }

        // A later frame than the one shown reaches the texture.
        static bool NewFrameShown(FPVController view)
        {
            int shown = ShownFrame(view);
            return TestScene.RunUntil(() =>
            {
                int now = ShownFrame(view);
                return now > 0 && now != shown;
            });
        }

        [Fact]
        public void OpensOverWifiDecodesFramesIntoItsTextureAndCloses()
        {
            FpvTests.StartApp();
            PairWifi();
            UIPanel panel;
            FPVController view = View(out panel);

            Assert.True(TestScene.RunUntil(() => view.IsConnected));
            Assert.Equal(0.5f, panel.alpha);
            Assert.True(TestScene.RunUntil(() => ShownFrame(view) > 0));
            Texture2D texture = (Texture2D)view.GetComponent<Renderer>().material.mainTexture;
            Assert.Equal(640, texture.width);
            Assert.Equal(480, texture.height);
            Assert.Equal(Color.white, view.GetComponent<Renderer>().material.color);
            Assert.True(NewFrameShown(view));

            view.CloseVideo();
            Assert.False(view.IsConnected);
            Assert.Equal(Color.black, view.GetComponent<Renderer>().material.color);
            Assert.Equal(1f, panel.alpha);
            int last = ShownFrame(view);
            RunFor(0.6f);
            Assert.Equal(last, ShownFrame(view));
        }

        // Losing Wi-Fi pairing closes the view; it keeps retrying about once a second and shows live
        // frames again once paired again.
        [Fact]
        public void ClosesWhenWifiPairingIsLostAndReopensWhenPairedAgain()
        {
            PairingManager manager = FpvTests.StartApp();
            PairWifi();
            UIPanel panel;
            FPVController view = View(out panel);
            Assert.True(TestScene.RunUntil(() => ShownFrame(view) > 0));

            camera.Dispose();
            unsetenv(StreamVariable);
            Assert.True(TestScene.RunUntil(() => !view.IsConnected));
            Assert.NotEqual(PairingManager.PairingMode.PairingWifi, manager.pairingMode);
            Assert.Equal(Color.black, view.GetComponent<Renderer>().material.color);
            RunFor(2.5f);
            Assert.False(view.IsConnected);

            PairWifi();
            Assert.True(TestScene.RunUntil(() => view.IsConnected));
            Assert.True(NewFrameShown(view));
        }

        // The view is up before the camera's stream: the failed open is retried until it is there.
        [Fact]
        public void FailedOpenIsRetriedUntilTheStreamIsThere()
        {
            FpvTests.StartApp();
            UIPanel panel;
            FPVController view = View(out panel);
            RunFor(2.5f);
            Assert.False(view.IsConnected);

            PairWifi();
            Assert.True(TestScene.RunUntil(() => view.IsConnected));
            Assert.True(TestScene.RunUntil(() => ShownFrame(view) > 0));
        }
    }
}
