// Stands in for the drone itself (main board firmware): decodes the frames written to it with its
// own small code and answers as the drone does (State reports, Ack, UpdateInformation for a lookup,
// counts for a request, firmware update blocks written into the image slot they name). Frames are
// [1 byte type][body], multi-byte fields little-endian.
using System;
using System.Collections.Generic;

namespace Stubs.Devices
{
    public class Drone
    {
        // Frame type bytes the drone knows.
        public const byte TypeAck = 0x02;
        public const byte TypeRequest = 0x04;
        public const byte TypeControl = 0x10;
        public const byte TypeCommand = 0x11;
        public const byte TypeLedModeCommand = 0x22;
        public const byte TypeLedModeColor2 = 0x25;
        public const byte TypeLedModeDefaultColor2 = 0x2D;
        public const byte TypeLedEventCommand = 0x28;
        public const byte TypeTrimAll = 0x34;
        public const byte TypeIrMessage = 0x40;
        public const byte TypeState = 0x41;
        public const byte TypeCountFlight = 0x50;
        public const byte TypeCountDrive = 0x51;
        public const byte TypeUpdateLookupTarget = 0x90;
        public const byte TypeUpdateInformation = 0x91;
        public const byte TypeUpdate = 0x92;
        public const byte TypeUpdateLocationCorrect = 0x93;

        // Command types: 1 flight event (option 1 take off, or turn over when upside down; 6 stop, 7 landing), 5 mode change.
        const byte CommandFlightEvent = 1;
        const byte CommandModeChange = 5;

        // Flight states: 1 ready, 3 flight.
        const byte FlightReady = 1;
        const byte FlightFlight = 3;

        public string Name;
        public string Address;
        public int Rssi;
        // Off, the drone neither advertises nor accepts a connection.
        public bool PoweredOn = true;

        // State fields as the drone reports them.
        public byte ModeLorvovan = 1;
        public byte ModeFlight = FlightReady;
        public byte ModeDrive;
        public byte Battery = 100;
        // Set by the host: the drone lies upside down, and reports an orientation other than 1
        // (Normal) until a take-off command turns it back over, on the ground.
        public bool TurnedOver;

        public sbyte[] LastControl;
        public short[] Trim = new short[5];
        public byte[] EyeColor = new byte[3];
        public byte[] ArmColor = new byte[3];

        public ushort MainVersion = 3;
        public ushort SubVersion = 2;

        // Firmware of the two boards (device type 1 main, 2 sub): the slot each runs (1 = image A,
        // 2 = image B) and the image each slot holds (index 1 = A, 2 = B) once an update wrote it.
        public byte MainImage = 1;
        public byte SubImage = 1;
        public readonly byte[][] MainSlots = new byte[3][];
        public readonly byte[][] SubSlots = new byte[3][];

        // The image being written: board and slot from its header, bytes so far, next block expected.
        uint m_UpdateDevice;
        byte m_UpdateSlot;
        byte[] m_UpdateImage;
        ushort m_NextBlock;

        public ulong FlightTime;
        public ushort TakeOffCount;
        public ushort LandingCount;
        public ushort AccidentCount;
        public ulong DriveTime;
        public ushort DriveAccidentCount;

        // Every frame written to the drone, as written.
        public readonly List<byte[]> Received = new List<byte[]>();

        // Set by the plugin (or the FPV camera's drone link) while connected: sends a frame to the phone.
        internal Action<byte[]> Notify;

        readonly DateTime _bootTime = DateTime.UtcNow;

        public Drone(string name, string address, int rssi)
        {
            Name = name;
            Address = address;
            Rssi = rssi;
        }

        public bool IsConnected
        {
            get { return Notify != null; }
        }

        /// <summary>
        /// The drone sends a frame of its own (e.g. an IR hit); false when nothing is connected.
        /// </summary>
        public bool Send(byte[] frame)
        {
            Action<byte[]> notify = Notify;
            if (notify == null)
                return false;
            notify(frame);
            return true;
        }

        public bool SendState()
        {
            return Send(StateFrame());
        }

        internal byte[] StateFrame()
        {
            return new byte[] { TypeState, ModeLorvovan, 0, ModeFlight, ModeDrive, (byte)(TurnedOver ? 2 : 1), 0, Battery };
        }

        /// <summary>
        /// An IR hit received from another drone: direction byte and 32-bit IR data.
        /// </summary>
        public bool SendIrMessage(byte direction, uint irData)
        {
            byte[] frame = new byte[6];
            frame[0] = TypeIrMessage;
            frame[1] = direction;
            PutUInt32(frame, 2, irData);
            return Send(frame);
        }

        /// <summary>
        /// Handles one frame written by the phone.
        /// </summary>
        public void Receive(byte[] frame)
        {
            Received.Add((byte[])frame.Clone());
            if (frame.Length < 1)
                return;

            byte type = frame[0];
            switch (type)
            {
                case TypeRequest:
                    if (frame.Length == 2)
                        AnswerRequest(frame[1]);
                    break;

                case TypeControl:
                    if (frame.Length == 5)
                        LastControl = new sbyte[] { (sbyte)frame[1], (sbyte)frame[2], (sbyte)frame[3], (sbyte)frame[4] };
                    break;

                case TypeCommand:
                    if (frame.Length == 3)
                    {
                        ApplyCommand(frame[1], frame[2]);
                        SendAck(type);
                    }
                    break;

                case TypeLedModeCommand:
                    // LED mode (mode, colour, interval), then the command.
                    if (frame.Length == 6)
                    {
                        ApplyCommand(frame[4], frame[5]);
                        SendAck(type);
                    }
                    break;

                case TypeLedEventCommand:
                    // LED event (event, colour, interval, repeat), then the command.
                    if (frame.Length == 7)
                    {
                        ApplyCommand(frame[5], frame[6]);
                        SendAck(type);
                    }
                    break;

                case TypeLedModeColor2:
                case TypeLedModeDefaultColor2:
                    // Two entries of mode, r, g, b, interval: eye then arm.
                    if (frame.Length == 11)
                    {
                        Array.Copy(frame, 2, EyeColor, 0, 3);
                        Array.Copy(frame, 7, ArmColor, 0, 3);
                        SendAck(type);
                    }
                    break;

                case TypeTrimAll:
                    if (frame.Length == 11)
                    {
                        for (int i = 0; i < 5; i++)
                            Trim[i] = (short)(frame[1 + i * 2] | (frame[2 + i * 2] << 8));
                        SendAck(type);
                    }
                    break;

                case TypeUpdateLookupTarget:
                    if (frame.Length == 5)
                        SendUpdateInformation(GetUInt32(frame, 1));
                    break;

                case TypeUpdate:
                    // Block index, 16 bytes: the next expected block is reported back.
                    if (frame.Length == 19)
                        TakeUpdateBlock((ushort)(frame[1] | (frame[2] << 8)), frame);
                    break;

                default:
                    if (type < TypeState)
                        SendAck(type);
                    break;
            }
        }

        void AnswerRequest(byte dataType)
        {
            if (dataType == TypeState)
            {
                SendState();
            }
            else if (dataType == TypeCountFlight)
            {
                byte[] frame = new byte[15];
                frame[0] = TypeCountFlight;
                PutUInt64(frame, 1, FlightTime);
                PutUInt16(frame, 9, TakeOffCount);
                PutUInt16(frame, 11, LandingCount);
                PutUInt16(frame, 13, AccidentCount);
                Send(frame);
            }
            else if (dataType == TypeCountDrive)
            {
                byte[] frame = new byte[11];
                frame[0] = TypeCountDrive;
                PutUInt64(frame, 1, DriveTime);
                PutUInt16(frame, 9, DriveAccidentCount);
                Send(frame);
            }
            else
            {
                SendAck(TypeRequest);
            }
        }

        void ApplyCommand(byte commandType, byte option)
        {
            if (commandType == CommandModeChange)
            {
                ModeLorvovan = option;
            }
            else if (commandType == CommandFlightEvent)
            {
                if (option == 1 && TurnedOver)
                {
                    TurnedOver = false;
                }
                else if (option == 1)
                {
                    ModeFlight = FlightFlight;
                    TakeOffCount++;
                }
                else if (option == 6 || option == 7)
                {
                    if (ModeFlight == FlightFlight && option == 7)
                        LandingCount++;
                    ModeFlight = FlightReady;
                }
            }
        }

        void SendAck(byte dataType)
        {
            byte[] frame = new byte[6];
            frame[0] = TypeAck;
            PutUInt32(frame, 1, (uint)(DateTime.UtcNow - _bootTime).TotalMilliseconds);
            frame[5] = dataType;
            Send(frame);
        }

        // Block 0 starts an image and carries its 16-byte header: the length (main: u32 bytes at 2;
        // sub: u16 words of 4 at 4), the version (u16 at 9), the image type (byte 11; 1/3/5 are A,
        // 2/4/6 are B) and the device type (u32 at 12). Blocks are taken in order only; each answer
        // names the next block expected, so a lost block is sent again. With the last byte in, the
        // board keeps the image in that slot, runs it from then on and reports Complete.
        void TakeUpdateBlock(ushort index, byte[] frame)
        {
            const int data = 3;
            if (index == 0)
            {
                m_UpdateDevice = GetUInt32(frame, data + 12);
                m_UpdateSlot = (byte)(frame[data + 11] % 2 == 1 ? 1 : 2);
                int length = m_UpdateDevice == 1 ? (int)GetUInt32(frame, data + 2) : (frame[data + 4] | (frame[data + 5] << 8)) * 4;
                m_UpdateImage = new byte[length];
                m_NextBlock = 0;
            }
            if (m_UpdateImage != null && index == m_NextBlock)
            {
                Array.Copy(frame, data, m_UpdateImage, index * 16, Math.Min(16, m_UpdateImage.Length - index * 16));
                m_NextBlock++;
            }
            Send(new byte[] { TypeUpdateLocationCorrect, (byte)m_NextBlock, (byte)(m_NextBlock >> 8) });

            if (m_UpdateImage == null || m_NextBlock * 16 < m_UpdateImage.Length)
                return;
            ushort version = (ushort)(m_UpdateImage[9] | (m_UpdateImage[10] << 8));
            if (m_UpdateDevice == 1)
            {
                MainSlots[m_UpdateSlot] = m_UpdateImage;
                MainImage = m_UpdateSlot;
                MainVersion = version;
            }
            else
            {
                SubSlots[m_UpdateSlot] = m_UpdateImage;
                SubImage = m_UpdateSlot;
                SubVersion = version;
            }
            m_UpdateImage = null;
            SendUpdateInformation(m_UpdateDevice, 2);
        }

        // Device types: 1 main, 2 sub; the board's running slot; mode 0 none, 2 update complete.
        void SendUpdateInformation(uint deviceType, byte mode = 0)
        {
            ushort version = deviceType == 1 ? MainVersion : SubVersion;
            byte[] frame = new byte[12];
            frame[0] = TypeUpdateInformation;
            frame[1] = mode;
            PutUInt32(frame, 2, deviceType);
            frame[6] = deviceType == 1 ? MainImage : SubImage;
            PutUInt16(frame, 7, version);
            frame[9] = 16;
            frame[10] = 3;
            frame[11] = 1;
            Send(frame);
        }

        static void PutUInt16(byte[] b, int at, ushort v)
        {
            b[at] = (byte)v;
            b[at + 1] = (byte)(v >> 8);
        }

        static void PutUInt32(byte[] b, int at, uint v)
        {
            for (int i = 0; i < 4; i++)
                b[at + i] = (byte)(v >> (8 * i));
        }

        static void PutUInt64(byte[] b, int at, ulong v)
        {
            for (int i = 0; i < 8; i++)
                b[at + i] = (byte)(v >> (8 * i));
        }

        static uint GetUInt32(byte[] b, int at)
        {
            return (uint)(b[at] | (b[at + 1] << 8) | (b[at + 2] << 16) | (b[at + 3] << 24));
        }
    }
}
