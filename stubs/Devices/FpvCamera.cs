// Stands in for the FPV camera module on the drone (its Wi-Fi access point 192.168.100.1), the far
// end of Network.LorvovanFPVClient. Control link, TCP 23000: frames 0x0A 0x55, command, u8 length,
// payload, CRC16 over command..payload; each carries one drone frame ([type][body]) that the camera
// hands to the drone behind it, and the drone's answers come back in the same frame. Settings link,
// TCP 23001: frames type (0x01 setting, 0x02 flash), command, u16 length, payload, CRC16 over all
// before it; answered in the same layout with command | 0x80 and a status byte first in the payload
// (0 = done). It answers the version (0x01) and resolution (0x02) settings and takes a firmware image:
// a start frame (flash 0x01: u32 size, u32 0), then chunks in order (flash 0x02: s32 chunk index and
// up to 1024 image bytes). Frames whose CRC does not match are dropped unanswered. CRC16 is
// polynomial 0x1021, initial 0xFFFF, no reflection, low byte first on the wire. Drone frames sent
// together on the control link go out in one packet.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Stubs.Servers;
using UnityEngine;

namespace Stubs.Devices
{
    public class FpvCamera : IDisposable
    {
        public const int ControlPort = 23000;
        public const int SettingPort = 23001;
        public const int ChunkSize = 1024;

        const byte TypeSetting = 0x01;
        const byte TypeFlash = 0x02;
        const byte SettingVersion = 0x01;
        const byte SettingResolution = 0x02;
        const byte FlashStart = 0x01;
        const byte FlashChunk = 0x02;
        const byte StatusDone = 0;
        const byte StatusRefused = 1;

        readonly object m_Lock = new object();
        readonly TcpLinks m_Links = new TcpLinks();
        Action<byte[]> m_Notify;

        // The image being received: its announced size, the bytes so far, the next chunk expected.
        byte[] m_Image;
        int m_ImageReceived;
        int m_NextChunk;
        byte[] m_Firmware;

        // The drone behind the camera.
        public readonly Drone Drone;

        // The camera's firmware version, answered to the version setting.
        public ushort Version = 1;

        // The last resolution set over the settings link.
        public byte Resolution;

        public FpvCamera(Drone drone)
        {
            Drone = drone;
            m_Links.Listen(ControlPort, ServeControl, true);
            m_Links.Listen(SettingPort, ServeSetting, true);
        }

        // The last complete image taken over the settings link, or null.
        public byte[] Firmware
        {
            get { lock (m_Lock) return m_Firmware; }
        }

        public void Dispose()
        {
            m_Links.Close();
            if (Drone.Notify == m_Notify)
                Drone.Notify = null;
        }

        // ---- control link: drone frames to and from the drone ----

        void ServeControl(Socket link)
        {
            // The newest control link is the drone's way to the phone. As a Wi-Fi module packs what
            // its serial link gathered, the frames the drone sends in one pass of the frame loop's
            // posted work go out together, in one packet.
            List<byte> outgoing = new List<byte>();
            Action<byte[]> notify = frame =>
            {
                lock (outgoing)
                {
                    if (outgoing.Count == 0)
                        EngineHost.Post(() => { lock (outgoing) { Write(link, outgoing.ToArray()); outgoing.Clear(); } });
                    outgoing.AddRange(ControlFrame(frame));
                }
            };
            lock (m_Lock)
                m_Notify = notify;
            Drone.Notify = notify;

            List<byte> buffer = new List<byte>();
            byte[] read = new byte[4096];
            int n;
            while ((n = Receive(link, read)) > 0)
            {
                for (int i = 0; i < n; i++)
                    buffer.Add(read[i]);
                byte[] frame;
                while ((frame = TakeControlFrame(buffer)) != null)
                {
                    // The drone link delivers on the frame loop, as the BLE radio does.
                    byte[] toDrone = frame;
                    EngineHost.Post(() => Drone.Receive(toDrone));
                }
            }

            if (Drone.Notify == notify)
                Drone.Notify = null;
        }

        // Takes the next whole frame off the buffer: the drone frame [command, payload...], or null
        // when more bytes are needed. Bytes before a header and frames with a wrong CRC are dropped.
        static byte[] TakeControlFrame(List<byte> buffer)
        {
            while (buffer.Count >= 2)
            {
                if (buffer[0] != 0x0A || buffer[1] != 0x55)
                {
                    buffer.RemoveAt(0);
                    continue;
                }
                if (buffer.Count < 4)
                    return null;
                int length = buffer[3];
                int total = 4 + length + 2;
                if (buffer.Count < total)
                    return null;
                byte[] data = buffer.GetRange(2, 2 + length).ToArray();
                ushort crc = (ushort)(buffer[total - 2] | (buffer[total - 1] << 8));
                buffer.RemoveRange(0, total);
                if (Crc16(data) != crc)
                    continue;
                byte[] frame = new byte[1 + length];
                frame[0] = data[0];
                Array.Copy(data, 2, frame, 1, length);
                return frame;
            }
            return null;
        }

        static byte[] ControlFrame(byte[] droneFrame)
        {
            int length = droneFrame.Length - 1;
            byte[] data = new byte[2 + length];
            data[0] = droneFrame[0];
            data[1] = (byte)length;
            Array.Copy(droneFrame, 1, data, 2, length);
            byte[] packet = new byte[2 + data.Length + 2];
            packet[0] = 0x0A;
            packet[1] = 0x55;
            Array.Copy(data, 0, packet, 2, data.Length);
            PutCrc(packet, data);
            return packet;
        }

        // ---- settings link: settings and firmware upload ----

        void ServeSetting(Socket link)
        {
            List<byte> buffer = new List<byte>();
            byte[] read = new byte[4096];
            int n;
            while ((n = Receive(link, read)) > 0)
            {
                for (int i = 0; i < n; i++)
                    buffer.Add(read[i]);
                byte[] data;
                while ((data = TakeSettingFrame(buffer)) != null)
                {
                    byte[] payload = new byte[data.Length - 4];
                    Array.Copy(data, 4, payload, 0, payload.Length);
                    Write(link, SettingFrame(data[0], (byte)(data[1] | 0x80), Answer(data[0], data[1], payload)));
                }
            }
        }

        // The next whole frame (type, command, length, payload; CRC checked and taken off), or null.
        static byte[] TakeSettingFrame(List<byte> buffer)
        {
            while (buffer.Count >= 4)
            {
                if (buffer[0] != TypeSetting && buffer[0] != TypeFlash)
                {
                    buffer.RemoveAt(0);
                    continue;
                }
                int length = buffer[2] | (buffer[3] << 8);
                int total = 4 + length + 2;
                if (buffer.Count < total)
                    return null;
                byte[] data = buffer.GetRange(0, 4 + length).ToArray();
                ushort crc = (ushort)(buffer[total - 2] | (buffer[total - 1] << 8));
                buffer.RemoveRange(0, total);
                if (Crc16(data) == crc)
                    return data;
            }
            return null;
        }

        // The answer's payload (status first) for one settings frame.
        byte[] Answer(byte type, byte command, byte[] payload)
        {
            lock (m_Lock)
            {
                if (type == TypeSetting && command == SettingVersion)
                    return new byte[] { StatusDone, (byte)Version, (byte)(Version >> 8) };
                if (type == TypeSetting && command == SettingResolution && payload.Length == 1)
                {
                    Resolution = payload[0];
                    return new byte[] { StatusDone };
                }
                if (type == TypeFlash && command == FlashStart && payload.Length == 8)
                {
                    int size = (int)GetUInt32(payload, 0);
                    if (size <= 0)
                        return new byte[] { StatusRefused };
                    m_Image = new byte[size];
                    m_ImageReceived = 0;
                    m_NextChunk = 0;
                    return new byte[] { StatusDone };
                }
                if (type == TypeFlash && command == FlashChunk && payload.Length >= 4)
                    return new byte[] { TakeChunk((int)GetUInt32(payload, 0), payload) };
                return new byte[] { StatusRefused };
            }
        }

        // A chunk is taken only in order and only with the bytes left up to one chunk's worth.
        byte TakeChunk(int index, byte[] payload)
        {
            if (m_Image == null || index != m_NextChunk)
                return StatusRefused;
            int offset = index * ChunkSize;
            int count = payload.Length - 4;
            if (count != Math.Min(ChunkSize, m_Image.Length - offset))
                return StatusRefused;
            Array.Copy(payload, 4, m_Image, offset, count);
            m_ImageReceived += count;
            m_NextChunk++;
            if (m_ImageReceived == m_Image.Length)
            {
                m_Firmware = m_Image;
                m_Image = null;
            }
            return StatusDone;
        }

        static byte[] SettingFrame(byte type, byte command, byte[] payload)
        {
            byte[] data = new byte[4 + payload.Length];
            data[0] = type;
            data[1] = command;
            data[2] = (byte)payload.Length;
            data[3] = (byte)(payload.Length >> 8);
            Array.Copy(payload, 0, data, 4, payload.Length);
            byte[] packet = new byte[data.Length + 2];
            Array.Copy(data, packet, data.Length);
            PutCrc(packet, data);
            return packet;
        }

        // ---- common ----

        static int Receive(Socket link, byte[] buffer)
        {
            try
            {
                return link.Receive(buffer);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        static void Write(Socket link, byte[] packet)
        {
            try
            {
                lock (link)
                    link.Send(packet);
            }
            catch (Exception)
            {
            }
        }

        static void PutCrc(byte[] packet, byte[] data)
        {
            ushort crc = Crc16(data);
            packet[packet.Length - 2] = (byte)crc;
            packet[packet.Length - 1] = (byte)(crc >> 8);
        }

        static ushort Crc16(byte[] data)
        {
            int crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b << 8;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 0x8000) != 0 ? ((crc << 1) ^ 0x1021) & 0xFFFF : (crc << 1) & 0xFFFF;
            }
            return (ushort)crc;
        }

        static uint GetUInt32(byte[] b, int at)
        {
            return (uint)(b[at] | (b[at + 1] << 8) | (b[at + 2] << 16) | (b[at + 3] << 24));
        }
    }
}
