// Stands in for the game's servers that Network.NetworkManager talks to over TCP: the channel server
// (account login, channel list) and, on a second port, the game server of the one channel it lists
// (game login, nickname, inventory, quick-slot list). Plain TCP on 127.0.0.1; accounts live in memory
// and are added by the host. Only the commands of a login are served.
// Frames from the client: u16 size, u16 cmd, u16 session, u8 comm, body, check byte (size counts all).
// Frames to the client: the same 7-byte header with size = header + body, then one byte not counted in
// size (NetworkManager drops it); that byte is a check byte computed as the client computes its own.
// Strings are EUC-KR (code page 51949) or UTF-16LE, as the client reads and writes them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.Servers
{
    public class GameServer : IDisposable
    {
        // Client -> server commands served.
        const ushort CsChUserLogin = 12;
        const ushort CsChServerList = 13;
        const ushort CsDirectLogin = 14;
        const ushort CsNicknameUpdate = 15;
        const ushort CsInvItem = 32;
        const ushort CsItemSlotList = 35;
        const ushort CsPing = 500;
        const ushort CsClientDisconnect = 501;

        // Server -> client commands.
        const ushort ScChDoLogin = 10;
        const ushort ScChUserLogin = 12;
        const ushort ScChServerList = 13;
        const ushort ScDoDirectLogin = 15;
        const ushort ScDirectLogin = 16;
        const ushort ScDoCreateNickname = 20;
        const ushort ScNicknameUpdate = 21;
        const ushort ScInvItem = 45;
        const ushort ScItemSlotList = 48;

        // Results (TYPE_PSC_CH_USER_LOGIN, TYPE_PSC_DIRECT_LOGIN, TYPE_PSC_NICKNAME_UPDATE).
        const byte Ok = 1;
        const byte LoginError = 2;
        const byte LoginWrongGameName = 3;
        const byte LoginFailEmail = 4;
        const byte NicknameError = 2;
        const byte NicknameInUse = 3;
        const byte NicknameCanNotUse = 4;

        const string GameName = "PATRON";
        const int HeaderSize = 7;
        const int IpLength = 20;
        const int ChannelNameLength = 63;

        public class Item
        {
            public uint DbNum;
            public uint ItemNum;
        }

        public class Account
        {
            public string Email;
            public string Password;
            public string NickName;
            public uint UserIndex;
            public byte DroneType = 1;
            public byte Level = 1;
            public ushort Exp;
            public uint Score;
            public uint Battles;
            public uint Win;
            public uint Lose;
            public uint Draw;
            public uint Kill;
            public uint FlightTime;
            public uint DriveTime;
            public uint DP;
            public ushort LevelUpPoint;
            public List<Item> Items = new List<Item>();
            public ushort[] FlightSlots = new ushort[4];
            public ushort[] DriveSlots = new ushort[4];
            // Given at each channel login; the game server lets in only this index with this key.
            internal uint UserKey;
            internal uint NextDbNum = 1;

            // An owned item; the server numbers it in its own store.
            public Item AddItem(uint itemNum)
            {
                Item item = new Item { DbNum = NextDbNum++, ItemNum = itemNum };
                Items.Add(item);
                return item;
            }
        }

        class Session
        {
            public Account Account;
        }

        readonly object m_Lock = new object();
        readonly List<Account> m_Accounts = new List<Account>();
        readonly List<Socket> m_Links = new List<Socket>();
        readonly Random m_Random = new Random();
        readonly Socket m_ChannelListener;
        readonly Socket m_GameListener;
        readonly Encoding m_EucKr;
        volatile bool m_Stopped;

        // The address the channel list gives for the game server, as the client's fixed host.
        public string GameHost = "203.0.113.10";
        public string ChannelName = "Lorvovan";
        public int ChannelPort { get; private set; }
        public int GamePort { get; private set; }

        // Listens on 127.0.0.1; 0 = any free port.
        public GameServer(int channelPort = 0, int gamePort = 0)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            m_EucKr = Encoding.GetEncoding(51949);
            m_ChannelListener = Listen(channelPort);
            m_GameListener = Listen(gamePort);
            ChannelPort = ((IPEndPoint)m_ChannelListener.LocalEndPoint).Port;
            GamePort = ((IPEndPoint)m_GameListener.LocalEndPoint).Port;
            StartAccepting(m_ChannelListener, false);
            StartAccepting(m_GameListener, true);
        }

        public Account AddAccount(string email, string password, string nickname)
        {
            lock (m_Lock)
            {
                Account account = new Account
                {
                    Email = email,
                    Password = password,
                    NickName = nickname,
                    UserIndex = (uint)(m_Accounts.Count + 1),
                };
                m_Accounts.Add(account);
                return account;
            }
        }

        public void Dispose()
        {
            m_Stopped = true;
            m_ChannelListener.Close();
            m_GameListener.Close();
            lock (m_Lock)
            {
                foreach (Socket s in m_Links)
                    s.Close();
                m_Links.Clear();
            }
        }

        static Socket Listen(int port)
        {
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            s.Bind(new IPEndPoint(IPAddress.Loopback, port));
            s.Listen(8);
            return s;
        }

        void StartAccepting(Socket listener, bool game)
        {
            Thread t = new Thread(() =>
            {
                while (!m_Stopped)
                {
                    Socket link;
                    try
                    {
                        link = listener.Accept();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    link.NoDelay = true;
                    lock (m_Lock)
                        m_Links.Add(link);
                    Thread serve = new Thread(() => Serve(link, game));
                    serve.IsBackground = true;
                    serve.Start();
                }
            });
            t.IsBackground = true;
            t.Start();
        }

        // One client link: the hello first (the client sends nothing before it), then request -> reply.
        void Serve(Socket link, bool game)
        {
            Session session = new Session();
            try
            {
                byte pwKey;
                lock (m_Lock)
                    pwKey = (byte)m_Random.Next(256);
                Send(link, game ? ScDoDirectLogin : ScChDoLogin, new byte[] { Ok, 0, pwKey });

                while (true)
                {
                    byte[] frame = ReadFrame(link);
                    if (frame == null || frame[frame.Length - 1] != CheckByte(frame, frame.Length - 1))
                        break;
                    ushort cmd = BitConverter.ToUInt16(frame, 2);
                    if (cmd == CsClientDisconnect)
                        break;
                    if (game)
                        ServeGame(link, session, cmd, frame);
                    else
                        ServeChannel(link, session, cmd, frame);
                }
            }
            catch (Exception)
            {
            }
            lock (m_Lock)
                m_Links.Remove(link);
            link.Close();
        }

        void ServeChannel(Socket link, Session session, ushort cmd, byte[] frame)
        {
            switch (cmd)
            {
                case CsChUserLogin:
                    Send(link, ScChUserLogin, ChannelLogin(session, frame));
                    break;
                case CsChServerList:
                    Send(link, ScChServerList, ChannelListBody(session));
                    break;
                case CsPing:
                    break;
            }
        }

        void ServeGame(Socket link, Session session, ushort cmd, byte[] frame)
        {
            switch (cmd)
            {
                case CsDirectLogin:
                    {
                        uint userIndex = BitConverter.ToUInt32(frame, HeaderSize);
                        uint userKey = BitConverter.ToUInt32(frame, HeaderSize + 4);
                        Account account;
                        lock (m_Lock)
                            account = m_Accounts.Find(a => a.UserIndex == userIndex && a.UserKey != 0 && a.UserKey == userKey);
                        if (account == null)
                        {
                            Send(link, ScDirectLogin, new byte[] { LoginError });
                            break;
                        }
                        session.Account = account;
                        Send(link, ScDirectLogin, GameLoginBody(account, userKey));
                        // An account without a nickname is asked to create one.
                        if (string.IsNullOrEmpty(account.NickName))
                            Send(link, ScDoCreateNickname, new byte[] { Ok });
                    }
                    break;
                case CsNicknameUpdate:
                    Send(link, ScNicknameUpdate, UpdateNickname(session, frame));
                    break;
                case CsInvItem:
                    if (session.Account != null)
                        Send(link, ScInvItem, InventoryBody(session.Account));
                    break;
                case CsItemSlotList:
                    if (session.Account != null)
                        Send(link, ScItemSlotList, SlotListBody(session.Account));
                    break;
                case CsPing:
                    break;
            }
        }

        // Body: u16 server, u16 user, u8 login type, then game name, login, password and serial, each
        // EUC-KR ending in 0 (zero padding may follow).
        byte[] ChannelLogin(Session session, byte[] frame)
        {
            int offset = HeaderSize + 5;
            string gameName = ReadCString(frame, ref offset);
            string email = ReadCString(frame, ref offset);
            string password = ReadCString(frame, ref offset);
            if (gameName != GameName)
                return new byte[] { LoginWrongGameName };

            Account account;
            uint userKey;
            lock (m_Lock)
            {
                account = m_Accounts.Find(a => a.Email == email);
                // An unknown account and a wrong password both give "e-mail not confirmed": the client
                // answers it with "account or password is not valid".
                if (account == null || account.Password != password)
                    return new byte[] { LoginFailEmail };
                do
                    userKey = (uint)m_Random.Next(1, int.MaxValue);
                while (userKey == account.UserKey);
                account.UserKey = userKey;
            }
            session.Account = account;

            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write(Ok);
            w.Write(account.UserIndex);
            w.Write(userKey);
            w.Write(account.DroneType);
            w.Write(account.Level);
            w.Write(account.Exp);
            w.Write(account.Score);
            w.Write(account.Battles);
            w.Write(account.Win);
            w.Write(account.Lose);
            w.Write(account.Draw);
            w.Write(account.Kill);
            w.Write(account.FlightTime);
            w.Write(account.DriveTime);
            w.Write(account.DP);
            w.Write((uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            w.Write(m_EucKr.GetBytes(account.Email));
            w.Write((byte)0);
            w.Write(Encoding.Unicode.GetBytes(account.NickName ?? string.Empty));
            w.Write((ushort)0);
            return body.ToArray();
        }

        // Body: u8 count, then per channel IP[20] EUC-KR, u16 port, i32 server number, i32 users, name[63].
        byte[] ChannelListBody(Session session)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            if (session.Account == null)
            {
                w.Write((byte)0);
                return body.ToArray();
            }
            w.Write((byte)1);
            w.Write(Fixed(m_EucKr.GetBytes(GameHost), IpLength));
            w.Write((ushort)GamePort);
            w.Write(1);
            w.Write(GameUserCount());
            w.Write(Fixed(m_EucKr.GetBytes(ChannelName), ChannelNameLength));
            return body.ToArray();
        }

        // Open links to the game port.
        int GameUserCount()
        {
            lock (m_Lock)
                return m_Links.FindAll(l => ((IPEndPoint)l.LocalEndPoint).Port == GamePort).Count;
        }

        // Body: u8 result, u32 user key, u8 level, u16 exp, u32 flight time, u32 drive time, u32 DP,
        // u32 reserved, 10 x u16 (not used by the client), u16 level-up points.
        static byte[] GameLoginBody(Account account, uint userKey)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write(Ok);
            w.Write(userKey);
            w.Write(account.Level);
            w.Write(account.Exp);
            w.Write(account.FlightTime);
            w.Write(account.DriveTime);
            w.Write(account.DP);
            w.Write(0u);
            for (int i = 0; i < 10; i++)
                w.Write((ushort)0);
            w.Write(account.LevelUpPoint);
            return body.ToArray();
        }

        // Request: nickname UTF-16LE ending in u16 0. Reply: u8 result, then the nickname UTF-16LE + u16 0.
        byte[] UpdateNickname(Session session, byte[] frame)
        {
            int end = HeaderSize;
            while (end + 1 < frame.Length - 1 && (frame[end] != 0 || frame[end + 1] != 0))
                end += 2;
            string nickname = Encoding.Unicode.GetString(frame, HeaderSize, end - HeaderSize);
            if (session.Account == null)
                return new byte[] { NicknameError };
            if (nickname.Length == 0)
                return new byte[] { NicknameCanNotUse };
            lock (m_Lock)
            {
                if (m_Accounts.Exists(a => a != session.Account && a.NickName == nickname))
                    return new byte[] { NicknameInUse };
                session.Account.NickName = nickname;
            }
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write(Ok);
            w.Write(Encoding.Unicode.GetBytes(nickname));
            w.Write((ushort)0);
            return body.ToArray();
        }

        // Body: u32 count, then per item u32 DB number, u32 item number.
        byte[] InventoryBody(Account account)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            lock (m_Lock)
            {
                w.Write((uint)account.Items.Count);
                foreach (Item item in account.Items)
                {
                    w.Write(item.DbNum);
                    w.Write(item.ItemNum);
                }
            }
            return body.ToArray();
        }

        // Body: flight slots 1-4, then drive slots 1-4, each u16 item number (0 = empty).
        static byte[] SlotListBody(Account account)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            foreach (ushort item in account.FlightSlots)
                w.Write(item);
            foreach (ushort item in account.DriveSlots)
                w.Write(item);
            return body.ToArray();
        }

        static byte[] Fixed(byte[] text, int length)
        {
            byte[] field = new byte[length];
            Array.Copy(text, field, Math.Min(text.Length, length - 1));
            return field;
        }

        string ReadCString(byte[] frame, ref int offset)
        {
            int start = offset;
            while (offset < frame.Length - 1 && frame[offset] != 0)
                offset++;
            string s = m_EucKr.GetString(frame, start, offset - start);
            offset++;
            return s;
        }

        // 0xB7 ^ (cmd ^ size) ^ every byte from the body up to (not including) end.
        static byte CheckByte(byte[] frame, int end)
        {
            ushort size = BitConverter.ToUInt16(frame, 0);
            ushort cmd = BitConverter.ToUInt16(frame, 2);
            byte cs = (byte)(0xB7 ^ (byte)(cmd ^ size));
            for (int i = HeaderSize; i < end; i++)
                cs ^= frame[i];
            return cs;
        }

        // A whole client frame (size bytes), or null when the link ends or the size is bad.
        static byte[] ReadFrame(Socket link)
        {
            byte[] sizeBytes = new byte[2];
            if (!ReadExactly(link, sizeBytes, 0, 2))
                return null;
            ushort size = BitConverter.ToUInt16(sizeBytes, 0);
            if (size < HeaderSize + 1)
                return null;
            byte[] frame = new byte[size];
            frame[0] = sizeBytes[0];
            frame[1] = sizeBytes[1];
            return ReadExactly(link, frame, 2, size - 2) ? frame : null;
        }

        static bool ReadExactly(Socket link, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = link.Receive(buffer, offset, count, SocketFlags.None);
                if (n <= 0)
                    return false;
                offset += n;
                count -= n;
            }
            return true;
        }

        // Header + body + the uncounted check byte, in one send.
        static void Send(Socket link, ushort cmd, byte[] body)
        {
            int size = HeaderSize + body.Length;
            byte[] frame = new byte[size + 1];
            BitConverter.GetBytes((ushort)size).CopyTo(frame, 0);
            BitConverter.GetBytes(cmd).CopyTo(frame, 2);
            body.CopyTo(frame, HeaderSize);
            frame[size] = CheckByte(frame, size);
            link.Send(frame);
        }
    }
}
