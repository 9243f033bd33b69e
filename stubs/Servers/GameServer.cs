// Stands in for the game's servers that Network.NetworkManager talks to over TCP: the channel server
// (account login, channel list) and, on a port per channel it lists, the game server (one channel
// at start, more added by the host with AddChannel; game login, nickname, inventory, quick-slot
// list, quick-slot equip, shop, rooms and battles).
// Plain TCP on 127.0.0.1; accounts, products on sale and rooms live in memory; accounts and products
// are added by the host. Only the commands the client sends are served.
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
        const ushort CsDronCharters = 16;
        const ushort CsRoomCreate = 17;
        const ushort CsRoomIn = 18;
        const ushort CsRoomOut = 19;
        const ushort CsTeamChange = 21;
        const ushort CsWarReady = 22;
        const ushort CsWarStart = 23;
        const ushort CsLoadingEnd = 25;
        const ushort CsWarAttack = 26;
        const ushort CsWarHp = 28;
        const ushort CsItemBuyNew = 33;
        const ushort CsItemSlotIn = 36;
        const ushort CsItemSlotOut = 37;
        const ushort CsSaleDronPoint = 39;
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
        const ushort ScDronCharters = 22;
        const ushort ScRoomCreate = 23;
        const ushort ScRoomIn = 24;
        const ushort ScRoomOut = 25;
        const ushort ScTeamChange = 27;
        const ushort ScMemberIn = 28;
        const ushort ScMemberOut = 29;
        const ushort ScMemberDron = 30;
        const ushort ScWarReady = 31;
        const ushort ScWarStart = 32;
        const ushort ScLoadingEnd = 34;
        const ushort ScWarAttack = 35;
        const ushort ScWarHp = 37;
        const ushort ScWarUserDie = 40;
        const ushort ScWarEnd = 42;
        const ushort ScShopItem = 44;
        const ushort ScItemBuyNew = 46;
        const ushort ScItemSlotIn = 49;
        const ushort ScItemSlotOut = 50;
        const ushort ScSaleDronPoint = 52;

        // Results of the room, battle, shop and slot replies (DorreniaPacket.TYPE_PSC_*).
        const byte Fail = 2;
        const byte RoomCreateIn = 3;
        const byte RoomInUserCount = 3;
        const byte RoomInRun = 4;
        const byte RoomInKey = 5;
        const byte RoomInRoom = 6;
        const byte TeamChangeReady = 3;
        const byte TeamChangeNotRoom = 4;
        const byte TeamChangeEqual = 5;
        const byte TeamChangeSpace = 6;
        const byte StartNotBoss = 2;
        const byte StartNotReady = 3;
        const byte StartNotRed = 4;
        const byte StartNotBlue = 5;
        const byte SlotWrongSlot = 3;
        const byte SlotWrongItem = 4;
        const byte BuyNoProduct = 3;
        const byte BuyNoDronPoint = 4;
        const byte TeamRed = 1;
        const byte TeamBlue = 2;
        const int TeamSize = 4;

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

        // A channel the channel server lists: a name and the game server port behind it.
        public class Channel
        {
            public string Name;
            public int Port;
        }

        // A product on sale: the item it gives and its price in DP.
        public class Product
        {
            public ushort ProductNum;
            public ushort ItemNum;
            public uint Price;
        }

        // Base battle values per drone type (1 tiger, 2 rhino, 3 wolf): ATK, DEF, TP, HP.
        static readonly uint[][] DroneBase =
        {
            new uint[] { 200, 170, 500, 500 },
            new uint[] { 150, 250, 500, 500 },
            new uint[] { 165, 170, 1000, 500 },
        };

        class Session
        {
            public Account Account;
            public Socket Link;
            public Room Room;
            public byte Team;
            public byte Place;
            public byte Ready;
            // In a battle.
            public bool Loaded;
            public uint Hp;
            public uint Contribution;
            public ushort Kills;
        }

        class Room
        {
            public uint Key;
            public Session Leader;
            public List<Session> Members = new List<Session>();
            public bool Running;
            public byte GroupKey;
        }

        readonly List<Session> m_Sessions = new List<Session>();
        readonly List<Room> m_Rooms = new List<Room>();
        readonly List<Product> m_Products = new List<Product>();

        // Seconds of the ready count before a battle, sent when every member has loaded.
        public byte ReadyTime = 5;

        readonly object m_Lock = new object();
        readonly List<Account> m_Accounts = new List<Account>();
        readonly TcpLinks m_Links = new TcpLinks();
        readonly Random m_Random = new Random();
        readonly List<Channel> m_Channels = new List<Channel>();
        readonly Encoding m_EucKr;

        // The address the channel list gives for the game server, as the client's fixed host.
        public string GameHost = "203.0.113.10";
        public int ChannelPort { get; private set; }
        // The first channel's game port.
        public int GamePort { get { return m_Channels[0].Port; } }

        // Listens on 127.0.0.1; 0 = any free port.
        public GameServer(int channelPort = 0, int gamePort = 0)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            m_EucKr = Encoding.GetEncoding(51949);
            ChannelPort = m_Links.Listen(channelPort, link => Serve(link, false));
            AddChannel("Lorvovan", gamePort);
        }

        // A channel listed after those before it, with its own game port (0 = any free); every
        // channel serves the same accounts and rooms.
        public Channel AddChannel(string name, int port = 0)
        {
            Channel channel = new Channel { Name = name, Port = m_Links.Listen(port, link => Serve(link, true)) };
            lock (m_Lock)
                m_Channels.Add(channel);
            return channel;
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
            m_Links.Close();
        }

        // One client link: the hello first (the client sends nothing before it), then request -> reply.
        void Serve(Socket link, bool game)
        {
            Session session = new Session { Link = link };
            if (game)
                lock (m_Lock)
                    m_Sessions.Add(session);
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
            {
                // A closed link leaves its room as ROOM_OUT would.
                if (session.Room != null)
                    LeaveRoom(session);
                m_Sessions.Remove(session);
            }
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
                default:
                    if (session.Account == null)
                        break;
                    lock (m_Lock)
                        ServeLoggedIn(session, cmd, frame);
                    break;
            }
        }

        // Commands of a logged-in game link; runs under m_Lock, as replies may go to a room.
        void ServeLoggedIn(Session session, ushort cmd, byte[] frame)
        {
            int at = HeaderSize;
            switch (cmd)
            {
                case CsItemSlotIn:
                    SlotIn(session, frame[at], frame[at + 1], BitConverter.ToUInt16(frame, at + 2));
                    break;
                case CsItemSlotOut:
                    SlotOut(session, frame[at], frame[at + 1]);
                    break;
                case CsItemBuyNew:
                    Send(session.Link, ScItemBuyNew, BuyItem(session.Account, BitConverter.ToUInt32(frame, at), frame[at + 4]));
                    break;
                case CsSaleDronPoint:
                    // A DP pack is paid in the app store; no payment reaches this server (the store
                    // stand-in never pays), so a pack is never granted.
                    Send(session.Link, ScSaleDronPoint, new byte[] { Fail });
                    break;
                case CsDronCharters:
                    ChangeDrone(session, frame[at]);
                    break;
                case CsRoomCreate:
                    CreateRoom(session);
                    break;
                case CsRoomIn:
                    EnterRoom(session, BitConverter.ToUInt32(frame, at));
                    break;
                case CsRoomOut:
                    if (session.Room == null)
                    {
                        Send(session.Link, ScRoomOut, new byte[] { Fail });
                        break;
                    }
                    LeaveRoom(session);
                    Send(session.Link, ScRoomOut, new byte[] { Ok });
                    break;
                case CsTeamChange:
                    ChangeTeam(session, frame[at]);
                    break;
                case CsWarReady:
                    if (session.Room == null || session.Room.Running)
                        break;
                    session.Ready = frame[at];
                    SendRoom(session.Room, ScWarReady, Concat(BitConverter.GetBytes(session.Account.UserIndex), new[] { session.Ready }));
                    break;
                case CsWarStart:
                    StartWar(session);
                    break;
                case CsLoadingEnd:
                    if (session.Room == null || !session.Room.Running)
                        break;
                    session.Loaded = true;
                    if (session.Room.Members.TrueForAll(m => m.Loaded))
                        SendRoom(session.Room, ScLoadingEnd, new[] { ReadyTime });
                    break;
                case CsWarAttack:
                    Attacked(session, BitConverter.ToUInt32(frame, at), BitConverter.ToUInt16(frame, at + 4), BitConverter.ToUInt32(frame, at + 6));
                    break;
                case CsWarHp:
                    SetHp(session, BitConverter.ToUInt32(frame, at + 1), BitConverter.ToUInt32(frame, at + 5));
                    break;
            }
        }

        // Puts products on sale and tells every logged-in game link the product numbers on sale
        // (PSC_SHOP_ITEM: u32 count, then u16 each).
        public void PutOnSale(params Product[] products)
        {
            lock (m_Lock)
            {
                m_Products.AddRange(products);
                MemoryStream body = new MemoryStream();
                BinaryWriter w = new BinaryWriter(body);
                w.Write((uint)m_Products.Count);
                foreach (Product p in m_Products)
                    w.Write(p.ProductNum);
                foreach (Session s in m_Sessions)
                    if (s.Account != null)
                        Send(s.Link, ScShopItem, body.ToArray());
            }
        }

        // Quick-slot equip: body 0 flight / 1 drive, slot 0-3, an item the account owns. The reply
        // (u8 result, u32 user, u8 body, u8 slot, u16 item) goes to the room, or to the sender alone.
        void SlotIn(Session session, byte body, byte slot, ushort itemNum)
        {
            Account account = session.Account;
            if (body > 1 || slot >= 4)
            {
                Send(session.Link, ScItemSlotIn, new[] { SlotWrongSlot });
                return;
            }
            if (!account.Items.Exists(i => i.ItemNum == itemNum))
            {
                Send(session.Link, ScItemSlotIn, new[] { SlotWrongItem });
                return;
            }
            (body == 0 ? account.FlightSlots : account.DriveSlots)[slot] = itemNum;
            byte[] reply = Concat(new[] { Ok }, BitConverter.GetBytes(account.UserIndex), new[] { body, slot }, BitConverter.GetBytes(itemNum));
            SendRoomOrSelf(session, ScItemSlotIn, reply);
        }

        // Quick-slot remove; reply u8 result, u32 user, u8 body, u8 slot.
        void SlotOut(Session session, byte body, byte slot)
        {
            Account account = session.Account;
            if (body > 1 || slot >= 4)
            {
                Send(session.Link, ScItemSlotOut, new[] { SlotWrongSlot });
                return;
            }
            (body == 0 ? account.FlightSlots : account.DriveSlots)[slot] = 0;
            SendRoomOrSelf(session, ScItemSlotOut, Concat(new[] { Ok }, BitConverter.GetBytes(account.UserIndex), new[] { body, slot }));
        }

        // A product bought with DP. Reply: u8 result, then u32 DB number, u32 product, u32 DP left,
        // u16 item, u8 cash type.
        byte[] BuyItem(Account account, uint productNum, byte cashType)
        {
            Product product = m_Products.Find(p => p.ProductNum == productNum);
            if (product == null)
                return new[] { BuyNoProduct };
            if (account.DP < product.Price)
                return new[] { BuyNoDronPoint };
            account.DP -= product.Price;
            Item item = account.AddItem(product.ItemNum);
            return Concat(new[] { Ok }, BitConverter.GetBytes(item.DbNum), BitConverter.GetBytes(productNum),
                BitConverter.GetBytes(account.DP), BitConverter.GetBytes(product.ItemNum), new[] { cashType });
        }

        // The drone the account plays (1 tiger, 2 rhino, 3 wolf); room members learn it.
        void ChangeDrone(Session session, byte drone)
        {
            if (drone < 1 || drone > 3)
                return;
            session.Account.DroneType = drone;
            Send(session.Link, ScDronCharters, new[] { drone });
            if (session.Room != null)
                SendRoom(session.Room, ScMemberDron, Concat(BitConverter.GetBytes(session.Account.UserIndex), new[] { drone }), session);
        }

        // A new room led by its maker, who takes red place 0. Reply: u8 result, u32 room key, u8 team,
        // u8 place, u8 mode, u8 type.
        void CreateRoom(Session session)
        {
            if (session.Room != null)
            {
                Send(session.Link, ScRoomCreate, new[] { RoomCreateIn });
                return;
            }
            Room room = new Room();
            do
                room.Key = (uint)m_Random.Next(1000, 10000);
            while (m_Rooms.Exists(r => r.Key == room.Key));
            room.Leader = session;
            m_Rooms.Add(room);
            Seat(session, room, TeamRed);
            Send(session.Link, ScRoomCreate, Concat(new[] { Ok }, BitConverter.GetBytes(room.Key), new byte[] { session.Team, session.Place, 0, 0 }));
        }

        // Joins the room with this key, on the smaller team. Reply: u8 result, u32 key, u32 leader,
        // u8 count, u8 team, u8 place, u8 mode, u8 type, u8 reserved, then every member (the joiner
        // too); the others get PSC_MEMBER_IN.
        void EnterRoom(Session session, uint key)
        {
            Room room = m_Rooms.Find(r => r.Key == key);
            byte result = session.Room != null ? RoomInRoom : room == null ? RoomInKey : room.Running ? RoomInRun
                : room.Members.Count >= 2 * TeamSize ? RoomInUserCount : Ok;
            if (result != Ok)
            {
                Send(session.Link, ScRoomIn, new[] { result });
                return;
            }
            int red = room.Members.FindAll(m => m.Team == TeamRed).Count;
            Seat(session, room, red <= room.Members.Count - red ? TeamRed : TeamBlue);

            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write(Ok);
            w.Write(room.Key);
            w.Write(room.Leader.Account.UserIndex);
            w.Write((byte)room.Members.Count);
            w.Write(new byte[] { session.Team, session.Place, 0, 0, 0 });
            foreach (Session m in room.Members)
            {
                w.Write(m.Account.UserIndex);
                w.Write(m.Account.Level);
                w.Write(Encoding.Unicode.GetBytes(m.Account.NickName ?? string.Empty));
                w.Write((ushort)0);
                w.Write(new byte[] { m.Account.DroneType, m.Team, m.Place, m.Ready, 0 });
                WriteSlots(w, m.Account);
            }
            Send(session.Link, ScRoomIn, body.ToArray());

            body = new MemoryStream();
            w = new BinaryWriter(body);
            w.Write(session.Account.UserIndex);
            w.Write(new byte[] { session.Account.Level, session.Account.DroneType, session.Team, session.Place, 0 });
            WriteSlots(w, session.Account);
            w.Write(Encoding.Unicode.GetBytes(session.Account.NickName ?? string.Empty));
            SendRoom(room, ScMemberIn, body.ToArray(), session);
        }

        // Takes the lowest free place of a team.
        void Seat(Session session, Room room, byte team)
        {
            byte place = 0;
            while (room.Members.Exists(m => m != session && m.Team == team && m.Place == place))
                place++;
            session.Room = room;
            session.Team = team;
            session.Place = place;
            session.Ready = 0;
            if (!room.Members.Contains(session))
                room.Members.Add(session);
        }

        // The rest get PSC_MEMBER_OUT (u32 user, u32 leader); the first one left leads when the
        // leader goes; an empty room closes. Leaving a battle counts as dying in it.
        void LeaveRoom(Session session)
        {
            Room room = session.Room;
            room.Members.Remove(session);
            session.Room = null;
            session.Ready = 0;
            if (room.Members.Count == 0)
            {
                m_Rooms.Remove(room);
                return;
            }
            if (room.Leader == session)
                room.Leader = room.Members[0];
            SendRoom(room, ScMemberOut, Concat(BitConverter.GetBytes(session.Account.UserIndex), BitConverter.GetBytes(room.Leader.Account.UserIndex)));
            if (room.Running)
                CheckWarEnd(room);
        }

        // Team change to 1 red / 2 blue, at the lowest free place; all members get the reply
        // (u8 result, u32 user, u8 team, u8 place), a refusal goes to the sender alone.
        void ChangeTeam(Session session, byte team)
        {
            Room room = session.Room;
            byte result = room == null ? TeamChangeNotRoom : session.Ready != 0 ? TeamChangeReady
                : session.Team == team ? TeamChangeEqual : (team != TeamRed && team != TeamBlue) ? Fail
                : room.Members.FindAll(m => m.Team == team).Count >= TeamSize ? TeamChangeSpace : Ok;
            if (result != Ok)
            {
                Send(session.Link, ScTeamChange, new[] { result });
                return;
            }
            Seat(session, room, team);
            SendRoom(room, ScTeamChange, Concat(new[] { Ok }, BitConverter.GetBytes(session.Account.UserIndex), new[] { session.Team, session.Place }));
        }

        // The leader starts once every other member is ready and both teams have someone. All get
        // u8 result, u8 group key, u8 count, then per member u32 user, u32 ATK, u32 TP, u32 DEF
        // (the drone's base values, ATK and DEF grown 2 % a level); a refusal goes to the leader.
        void StartWar(Session session)
        {
            Room room = session.Room;
            byte result = room == null || room.Running ? Fail : room.Leader != session ? StartNotBoss
                : room.Members.Exists(m => m != session && m.Ready == 0) ? StartNotReady
                : !room.Members.Exists(m => m.Team == TeamRed) ? StartNotRed
                : !room.Members.Exists(m => m.Team == TeamBlue) ? StartNotBlue : Ok;
            if (result != Ok)
            {
                Send(session.Link, ScWarStart, new byte[] { result, 0, 0 });
                return;
            }
            room.Running = true;
            room.GroupKey = (byte)m_Random.Next(1, 256);
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write(new byte[] { Ok, room.GroupKey, (byte)room.Members.Count });
            foreach (Session m in room.Members)
            {
                uint[] b = DroneBase[Math.Max(1, Math.Min(3, (int)m.Account.DroneType)) - 1];
                float grow = 1f + 0.02f * (m.Account.Level - 1);
                m.Ready = 0;
                m.Loaded = false;
                m.Hp = b[3];
                m.Contribution = 0;
                m.Kills = 0;
                w.Write(m.Account.UserIndex);
                w.Write((uint)(b[0] * grow));
                w.Write(b[2]);
                w.Write((uint)(b[1] * grow));
            }
            SendRoom(room, ScWarStart, body.ToArray());
        }

        // The victim reports the HP it lost, the item and who hit it. All get PSC_WAR_ATTACK
        // (u32 attacker, u32 victim, u32 HP left, u16 item); the attacker earns the HP taken as
        // contribution, and a kill when the victim's HP reaches 0 (PSC_WAR_USER_DIE, u32 user).
        void Attacked(Session victim, uint loss, ushort item, uint attackerIndex)
        {
            Room room = victim.Room;
            if (room == null || !room.Running || victim.Hp == 0)
                return;
            uint taken = Math.Min(loss, victim.Hp);
            victim.Hp -= taken;
            Session attacker = room.Members.Find(m => m != victim && m.Account.UserIndex == attackerIndex);
            if (attacker != null)
                attacker.Contribution += taken;
            SendRoom(room, ScWarAttack, Concat(BitConverter.GetBytes(attackerIndex), BitConverter.GetBytes(victim.Account.UserIndex),
                BitConverter.GetBytes(victim.Hp), BitConverter.GetBytes(item)));
            if (victim.Hp > 0)
                return;
            if (attacker != null)
                attacker.Kills++;
            SendRoom(room, ScWarUserDie, BitConverter.GetBytes(victim.Account.UserIndex));
            CheckWarEnd(room);
        }

        // HP set by an item (u8 type, u32 user, u32 HP), at most the drone's base HP; all get
        // PSC_WAR_HP (u32 user, u32 HP). A dead drone stays dead.
        void SetHp(Session session, uint userIndex, uint hp)
        {
            Room room = session.Room;
            Session target = room == null || !room.Running ? null : room.Members.Find(m => m.Account.UserIndex == userIndex);
            if (target == null || target.Hp == 0)
                return;
            target.Hp = Math.Min(hp, DroneBase[Math.Max(1, Math.Min(3, (int)target.Account.DroneType)) - 1][3]);
            SendRoom(room, ScWarHp, Concat(BitConverter.GetBytes(userIndex), BitConverter.GetBytes(target.Hp)));
        }

        // The war ends when a team has no drone left: PSC_WAR_END with u8 result (1 red won, 2 blue,
        // 3 draw), u8 count, then per member u32 user, nickname UTF-16 + u16 0, u8 team,
        // u32 contribution, u16 kills, u8 rank (by contribution, then kills). The room goes back to
        // its lobby and the accounts keep the record.
        void CheckWarEnd(Room room)
        {
            bool redAlive = room.Members.Exists(m => m.Team == TeamRed && m.Hp > 0);
            bool blueAlive = room.Members.Exists(m => m.Team == TeamBlue && m.Hp > 0);
            if (redAlive && blueAlive)
                return;
            byte result = redAlive ? TeamRed : blueAlive ? TeamBlue : (byte)3;
            List<Session> ranked = new List<Session>(room.Members);
            ranked.Sort((a, b) => a.Contribution != b.Contribution ? b.Contribution.CompareTo(a.Contribution) : b.Kills.CompareTo(a.Kills));
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write(new byte[] { result, (byte)ranked.Count });
            for (int i = 0; i < ranked.Count; i++)
            {
                Session m = ranked[i];
                w.Write(m.Account.UserIndex);
                w.Write(Encoding.Unicode.GetBytes(m.Account.NickName ?? string.Empty));
                w.Write((ushort)0);
                w.Write(m.Team);
                w.Write(m.Contribution);
                w.Write(m.Kills);
                w.Write((byte)(i + 1));
                m.Account.Battles++;
                m.Account.Kill += m.Kills;
                if (result == 3)
                    m.Account.Draw++;
                else if (result == m.Team)
                    m.Account.Win++;
                else
                    m.Account.Lose++;
            }
            room.Running = false;
            SendRoom(room, ScWarEnd, body.ToArray());
        }

        static void WriteSlots(BinaryWriter w, Account account)
        {
            foreach (ushort item in account.FlightSlots)
                w.Write(item);
            foreach (ushort item in account.DriveSlots)
                w.Write(item);
        }

        void SendRoomOrSelf(Session session, ushort cmd, byte[] body)
        {
            if (session.Room != null)
                SendRoom(session.Room, cmd, body);
            else
                Send(session.Link, cmd, body);
        }

        // To every member of a room but one (or all); a member whose link broke is skipped.
        static void SendRoom(Room room, ushort cmd, byte[] body, Session except = null)
        {
            foreach (Session m in room.Members.ToArray())
            {
                if (m == except)
                    continue;
                try
                {
                    Send(m.Link, cmd, body);
                }
                catch (Exception)
                {
                }
            }
        }

        static byte[] Concat(params byte[][] parts)
        {
            MemoryStream s = new MemoryStream();
            foreach (byte[] p in parts)
                s.Write(p, 0, p.Length);
            return s.ToArray();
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
            List<Channel> channels;
            lock (m_Lock)
                channels = new List<Channel>(m_Channels);
            w.Write((byte)channels.Count);
            for (int i = 0; i < channels.Count; i++)
            {
                w.Write(Fixed(m_EucKr.GetBytes(GameHost), IpLength));
                w.Write((ushort)channels[i].Port);
                w.Write(i + 1);
                w.Write(UserCount(channels[i]));
                w.Write(Fixed(m_EucKr.GetBytes(channels[i].Name), ChannelNameLength));
            }
            return body.ToArray();
        }

        // Open links to the channel's game port.
        public int UserCount(Channel channel)
        {
            lock (m_Lock)
                return m_Links.Count(l => ((IPEndPoint)l.LocalEndPoint).Port == channel.Port);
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
            // Replies to a room go out from other links' threads too.
            lock (link)
                link.Send(frame);
        }
    }
}
