// Stands in for another player's app on the game server (GameServer): it logs in through the channel
// port and the game port as the app does, then sends the commands a player's app sends (room, ready,
// hit reports) and keeps every frame the server sends it. Frames as NetworkManager writes them:
// u16 size, u16 cmd, u16 session, u8 comm, body, check byte; replies carry one uncounted byte.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.Servers
{
    public class RemotePlayer : IDisposable
    {
        const int HeaderSize = 7;

        readonly Socket m_Link;
        readonly List<KeyValuePair<ushort, byte[]>> m_Received = new List<KeyValuePair<ushort, byte[]>>();

        public uint UserIndex { get; private set; }

        // Channel login (CH_USER_LOGIN), then game login (DIRECT_LOGIN) with the key it gave.
        public RemotePlayer(GameServer server, string email, string password)
        {
            uint userKey;
            using (Socket channel = Connect(server.ChannelPort))
            {
                ReadFrame(channel);
                List<byte> body = new List<byte> { 1, 0, 1, 0, 1 };
                foreach (string s in new[] { "PATRON", email, password, "12345" })
                {
                    body.AddRange(Encoding.ASCII.GetBytes(s));
                    body.Add(0);
                }
                SendFrame(channel, 12, body.ToArray());
                byte[] reply = ReadFrame(channel).Value;
                if (reply[0] != 1)
                    throw new InvalidOperationException("channel login refused: " + reply[0]);
                UserIndex = BitConverter.ToUInt32(reply, 1);
                userKey = BitConverter.ToUInt32(reply, 5);
            }
            m_Link = Connect(server.GamePort);
            ReadFrame(m_Link);
            byte[] login = new byte[8];
            BitConverter.GetBytes(UserIndex).CopyTo(login, 0);
            BitConverter.GetBytes(userKey).CopyTo(login, 4);
            SendFrame(m_Link, 14, login);
            if (ReadFrame(m_Link).Value[0] != 1)
                throw new InvalidOperationException("game login refused");

            Thread reader = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        KeyValuePair<ushort, byte[]> frame = ReadFrame(m_Link);
                        lock (m_Received)
                        {
                            m_Received.Add(frame);
                            Monitor.PulseAll(m_Received);
                        }
                    }
                }
                catch (Exception)
                {
                }
            });
            reader.IsBackground = true;
            reader.Start();
        }

        public void Send(ushort cmd, params byte[] body)
        {
            SendFrame(m_Link, cmd, body);
        }

        // The body of the first frame with this command not taken yet; waits up to 3 s for it.
        public byte[] Take(ushort cmd)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(3);
            lock (m_Received)
            {
                while (true)
                {
                    int i = m_Received.FindIndex(f => f.Key == cmd);
                    if (i >= 0)
                    {
                        byte[] body = m_Received[i].Value;
                        m_Received.RemoveAt(i);
                        return body;
                    }
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                        throw new TimeoutException("no frame " + cmd);
                    Monitor.Wait(m_Received, left);
                }
            }
        }

        public void Dispose()
        {
            m_Link.Close();
        }

        static Socket Connect(int port)
        {
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            s.Connect(new IPEndPoint(IPAddress.Loopback, port));
            return s;
        }

        // Header, body, then the check byte 0xB7 ^ (cmd ^ size) ^ every body byte; size counts all.
        static void SendFrame(Socket link, ushort cmd, byte[] body)
        {
            int size = HeaderSize + body.Length + 1;
            byte[] frame = new byte[size];
            BitConverter.GetBytes((ushort)size).CopyTo(frame, 0);
            BitConverter.GetBytes(cmd).CopyTo(frame, 2);
            body.CopyTo(frame, HeaderSize);
            byte cs = (byte)(0xB7 ^ (byte)(cmd ^ size));
            foreach (byte b in body)
                cs ^= b;
            frame[size - 1] = cs;
            link.Send(frame);
        }

        // A server frame: header with size = header + body, the body, then one uncounted byte.
        static KeyValuePair<ushort, byte[]> ReadFrame(Socket link)
        {
            byte[] header = Read(link, HeaderSize);
            int size = BitConverter.ToUInt16(header, 0);
            byte[] rest = Read(link, size - HeaderSize + 1);
            byte[] body = new byte[size - HeaderSize];
            Array.Copy(rest, body, body.Length);
            return new KeyValuePair<ushort, byte[]>(BitConverter.ToUInt16(header, 2), body);
        }

        static byte[] Read(Socket link, int count)
        {
            byte[] buffer = new byte[count];
            int at = 0;
            while (at < count)
            {
                int n = link.Receive(buffer, at, count - at, SocketFlags.None);
                if (n <= 0)
                    throw new SocketException((int)SocketError.ConnectionReset);
                at += n;
            }
            return buffer;
        }
    }
}
