// Stands in for the Unity engine: Texture, Texture2D (pixels held in memory; a memory file as its native
// texture for plugins), WebCamTexture fed by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width { get { return m_Width; } }
        public virtual int height { get { return m_Height; } }

        public virtual IntPtr GetNativeTexturePtr()
        {
            // Gives the instance ID as the handle, unlike Unity, which returns the graphics API's
            // own texture resource.
            return new IntPtr(GetInstanceID());
        }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;
        TextureFormat m_Format;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = width;
            m_Height = height;
            m_Format = format;
            // The mipmap argument is ignored and only one level of pixels is kept, unlike Unity,
            // which builds a mip chain when it is true.
            m_Pixels = new Color32[width * height];
        }

        public TextureFormat format { get { return m_Format; } }

        // The texture's memory on the graphics side, made when a native plugin asks for it: a memory
        // file of the raw rows in the texture's format, whose descriptor is the native handle. Apply and
        // Resize write the pixels there; after a plugin's render event (GL.IssuePluginEvent) they are
        // read back from it.
        SafeFileHandle m_Native;
        static readonly List<WeakReference<Texture2D>> s_Native = new List<WeakReference<Texture2D>>();

        [DllImport("libc", SetLastError = true)]
        static extern int memfd_create(string name, uint flags);

        public override IntPtr GetNativeTexturePtr()
        {
            if (m_Native == null)
            {
                int fd = memfd_create("texture", 0);
                if (fd < 0)
                    throw new UnityException("memfd_create failed: " + Marshal.GetLastPInvokeError());
                m_Native = new SafeFileHandle(new IntPtr(fd), true);
                lock (s_Native)
                    s_Native.Add(new WeakReference<Texture2D>(this));
                Upload();
            }
            return m_Native.DangerousGetHandle();
        }

        int BytesPerPixel { get { return m_Format == TextureFormat.RGB24 ? 3 : 4; } }

        void Upload()
        {
            if (m_Native == null)
                return;
            int bpp = BytesPerPixel;
            byte[] raw = new byte[m_Pixels.Length * bpp];
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                raw[i * bpp] = m_Pixels[i].r;
                raw[i * bpp + 1] = m_Pixels[i].g;
                raw[i * bpp + 2] = m_Pixels[i].b;
                if (bpp == 4)
                    raw[i * bpp + 3] = m_Pixels[i].a;
            }
            RandomAccess.SetLength(m_Native, raw.Length);
            RandomAccess.Write(m_Native, raw, 0);
        }

        // The pixels of every texture handed to a plugin, back from their native memory.
        internal static void ReadBackNative()
        {
            List<Texture2D> textures = new List<Texture2D>();
            lock (s_Native)
            {
                s_Native.RemoveAll(w => !w.TryGetTarget(out _));
                foreach (WeakReference<Texture2D> w in s_Native)
                    if (w.TryGetTarget(out Texture2D t))
                        textures.Add(t);
            }
            foreach (Texture2D t in textures)
            {
                byte[] raw = new byte[t.m_Pixels.Length * t.BytesPerPixel];
                if (RandomAccess.Read(t.m_Native, raw, 0) == raw.Length)
                    t.LoadRawTextureData(raw);
            }
        }

        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color32[width * height];
            Upload();
            return true;
        }

        public void Apply()
        {
            Upload();
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])m_Pixels.Clone();
        }

        // Raw rows in the texture's format (RGB24: 3 bytes a pixel, RGBA32: 4).
        public void LoadRawTextureData(byte[] data)
        {
            int bpp = m_Format == TextureFormat.RGB24 ? 3 : 4;
            if (data.Length < m_Pixels.Length * bpp)
                throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                int o = i * bpp;
                m_Pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], bpp == 4 ? data[o + 3] : (byte)255);
            }
        }

        // A plain RGBA PNG of the pixels (rows bottom-up in Unity, so written top row first).
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    raw.WriteByte(c.r);
                    raw.WriteByte(c.g);
                    raw.WriteByte(c.b);
                    raw.WriteByte(c.a);
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true))
                raw.WriteTo(zs);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            PutInt(header, 0, m_Width);
            PutInt(header, 4, m_Height);
            header[8] = 8;
            // The colour type is RGBA for every format, so an RGB24 texture also gives a PNG with
            // an alpha channel, unlike Unity, which writes no alpha for RGB24.
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void PutInt(byte[] b, int o, int v)
        {
            b[o] = (byte)(v >> 24);
            b[o + 1] = (byte)(v >> 16);
            b[o + 2] = (byte)(v >> 8);
            b[o + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            PutInt(len, 0, data.Length);
            s.Write(len, 0, 4);
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
                body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body, 0, body.Length);
            byte[] crc = new byte[4];
            PutInt(crc, 0, (int)Crc32(body));
            s.Write(crc, 0, 4);
        }

        static uint Crc32(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c ^ 0xFFFFFFFF;
        }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    // The camera shows the last frame the host gave (EngineHost.SetCameraFrame).
    public class WebCamTexture : Texture
    {
        /// <summary>
        /// One frame is shared by every WebCamTexture, whatever its deviceName, unlike Unity, where
        /// each texture shows its own device's picture.
        /// </summary>
        static Color32[] s_Pixels;
        static int s_FrameWidth;
        static int s_FrameHeight;
        static int s_Serial;
        static int s_SeenSerial;
        static int s_UpdatedFrame = -1;

        bool m_Playing;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight)
        {
            this.deviceName = deviceName;
            m_Width = requestedWidth;
            m_Height = requestedHeight;
        }

        public static WebCamDevice[] devices
        {
            get
            {
                // Always one fixed front-facing device, unlike Unity, which lists the cameras
                // actually present.
                WebCamDevice d = new WebCamDevice();
                d.name = "Camera 0";
                d.isFrontFacing = true;
                return new WebCamDevice[] { d };
            }
        }

        public string deviceName { get; set; }
        public bool isPlaying { get { return m_Playing; } }
        /// <summary>
        /// Always 0 in this stub, unlike Unity, which reports how far the camera's picture is
        /// turned for the device's orientation.
        /// </summary>
        public int videoRotationAngle { get { return 0; } }

        public override int width { get { return s_Pixels != null ? s_FrameWidth : m_Width; } }
        public override int height { get { return s_Pixels != null ? s_FrameHeight : m_Height; } }

        // True in the frame after the host gave a new picture.
        public bool didUpdateThisFrame { get { return m_Playing && s_UpdatedFrame == Time.frameCount; } }

        public void Play()
        {
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        public Color32[] GetPixels32()
        {
            return GetPixels32(null);
        }

        public Color32[] GetPixels32(Color32[] colors)
        {
            Color32[] src = s_Pixels ?? new Color32[m_Width * m_Height];
            if (colors == null || colors.Length != src.Length)
                return (Color32[])src.Clone();
            Array.Copy(src, colors, src.Length);
            return colors;
        }

        internal static void SetFrame(Color32[] pixels, int width, int height)
        {
            s_Pixels = (Color32[])pixels.Clone();
            s_FrameWidth = width;
            s_FrameHeight = height;
            s_Serial++;
        }

        internal static void NoteFrame()
        {
            if (s_Serial != s_SeenSerial)
            {
                s_SeenSerial = s_Serial;
                s_UpdatedFrame = Time.frameCount;
            }
        }

        internal static void ResetAll()
        {
            s_Pixels = null;
            s_FrameWidth = 0;
            s_FrameHeight = 0;
            s_Serial = 0;
            s_SeenSerial = 0;
            s_UpdatedFrame = -1;
        }
    }
}
