using System;
using System.Collections;
using System.Collections.Generic;
using AsyncSocket;
using Core.Communication;
using Network.Communication;
using LanneBex.Manager;
using UnityEngine;

namespace Network
{
    public class UdpState
    {
        public System.Net.Sockets.UdpClient u = null;
        public System.Net.IPEndPoint e = null;
    }

    /// <summary>
    /// Holds a copy of a sent frame together with the time value it was stamped with.
    /// </summary>
    public class LorvovanFPVPacket
    {
        int _packetSize = 0;
        byte[] _sendBuffer = null;
        float _timestamp = 0.0f;

        /// <summary>
        /// Copies only the first packetSize bytes, so later changes to the caller's array do not
        /// affect this packet. packet must hold at least packetSize bytes.
        /// </summary>
        public LorvovanFPVPacket(byte[] packet, int packetSize, float timestamp)
        {
            _sendBuffer = new byte[packetSize];
            _packetSize = packetSize;
            _timestamp = timestamp;
            for (int i = 0; i < packetSize; i++)
            {
                _sendBuffer[i] = packet[i];
            }
        }
        public float TimeStamp
        {
            get { return _timestamp; }
        }

        public byte[] Buffer
        {
            get { return _sendBuffer; }
        }

        public int Size
        {
            get { return _packetSize; }
        }
    }

    /// <summary>
    /// Keeps two TCP links to the camera module at one fixed address: a control link on 23000 and a
    /// settings link on 23001. Firmware upload runs over the settings link.
    /// </summary>
    public class LorvovanFPVClient
    {
        private const ushort _controllPort = 23000;
        private const ushort _settingPort = 23001;

        private AsyncSocketClient m_client = new AsyncSocketClient(1);
        private AsyncSocketClient m_clientSetting = new AsyncSocketClient(2);
        private System.Net.Sockets.UdpClient m_control = null;
        private string _fpvIPAddress = "192.168.100.1";
        private bool _isConnecting = false;
        private bool _isConnectingSettting = false;
        private const float _timeOver = 20.0f;
        private const float _timeRepeat = 0.1f;
        byte[] firmware = null;
        int firmwareOffset = -1;
        List<byte> recvBuffer = new List<byte>();

        public Action<string, string, byte[]> actionFPVRecv;
        public Action connectAction;
        public Action errorAction;
        public Action closeAction;
        private Queue packetQueue = new Queue();
        private float timer = 0.0f;
        private bool _waitResponse = false;

        private void OnAccept(object sender, AsyncSocketAcceptEventArgs e)
        {
        }

        /// <summary>
        /// The connecting flag is cleared before the settings link is opened. Version and lookup
        /// requests are then sent, so both links are started from a single successful control
        /// connect.
        /// </summary>
        private void OnConnect(object sender, AsyncSocketConnectionEventArgs e)
        {
            _isConnecting = false;
            ConnectSetting();
            PairingManager.instance.SendCheckFPVFirmVersion();
            PairingManager.instance.SendBLELookup();
            if (null != connectAction)
            {
                connectAction();
            }
        }

        /// <summary>
        /// Handlers are removed before Disconnect drops the client. Connect adds them again, so a
        /// later reconnect does not register them twice.
        /// </summary>
        private void OnClose(object sender, AsyncSocketConnectionEventArgs e)
        {
            // 등록했던 이벤트 해제 후 초기화
            m_client.OnAccept -= new AsyncSocketAcceptEventHandler(this.OnAccept);
            m_client.OnClose -= new AsyncSocketCloseEventHandler(this.OnClose);
            m_client.OnError -= new AsyncSocketErrorEventHandler(this.OnError);
            m_client.OnSend -= new AsyncSocketSendEventHandler(this.OnSend);
            m_client.OnReceive -= new AsyncSocketReceiveEventHandler(this.OnRecv);
            m_client.OnConnet -= new AsyncSocketConnectEventHandler(this.OnConnect);

            _isConnecting = false;
            Disconnect();
            if (null != closeAction)
            {
                closeAction();
            }
        }

        /// <summary>
        /// Errors are handled only while a connect is pending. An error on an open link is left for
        /// OnClose.
        /// </summary>
        private void OnError(object sender, AsyncSocketErrorEventArgs e)
        {
            if (_isConnecting)
            {
                // 등록했던 이벤트 해제 후 초기화
                m_client.OnAccept -= new AsyncSocketAcceptEventHandler(this.OnAccept);
                m_client.OnClose -= new AsyncSocketCloseEventHandler(this.OnClose);
                m_client.OnError -= new AsyncSocketErrorEventHandler(this.OnError);
                m_client.OnSend -= new AsyncSocketSendEventHandler(this.OnSend);
                m_client.OnReceive -= new AsyncSocketReceiveEventHandler(this.OnRecv);
                m_client.OnConnet -= new AsyncSocketConnectEventHandler(this.OnConnect);

                m_client.Close();
                m_client = null;
                _isConnecting = false;
                if (null != errorAction)
                {
                    errorAction();
                }
            }
        }

        private void OnSend(object sender, AsyncSocketSendEventArgs e)
        {
            // Marks that a reply is expected. OnRecv clears this mark when a well-formed reply
            // arrives.
            _waitResponse = true;
        }

        /// <summary>
        /// Reply layout: two header bytes, a command at [2], a payload length at [3], the
        /// payload from [4], then a 2-byte CRC. Every complete reply received is handled; the
        /// bytes of an incomplete one are kept for the next read.
        /// </summary>
        private void OnRecv(object sender, AsyncSocketReceiveEventArgs e)
        {
            if (e != null && e.ReceiveData != null)
                recvBuffer.AddRange(e.ReceiveData);
            while (recvBuffer.Count >= 4
                && recvBuffer.Count >= 6 + recvBuffer[3])
            {
                byte[] frame = recvBuffer.GetRange(0, 6 + recvBuffer[3]).ToArray();
                recvBuffer.RemoveRange(0, frame.Length);
                string str = String.Format("{0:X}", frame[2]);
                for (int i = 0; i < frame[3]; i++)
                {
                    str = string.Format("{0}:{1:X}", str, frame[4 + i]);
                }

                // Only replies longer than 7 bytes are passed on. The app receives the command
                // byte followed by the payload, e.g. a 3-byte payload becomes a 4-byte array.
                if (frame.Length > 7)
                {
                    byte[] recvData = new byte[frame[3]+1];
                    recvData[0] = frame[2];
                    for (int i = 0; i < frame[3]; i++)
                    {
                        recvData[i+1] = frame[4 + i];
                    }
                    if (null != actionFPVRecv)
                    {
                        actionFPVRecv("FPV", "FPV", recvData);
                    }
                }
                _waitResponse = false;
            }
        }

        private void OnConnectSetting(object sender, AsyncSocketConnectionEventArgs e)
        {
            _isConnectingSettting = false;
        }

        private void OnCloseSetting(object sender, AsyncSocketConnectionEventArgs e)
        {
            // 등록했던 이벤트 해제 후 초기화
            m_clientSetting.OnClose -= new AsyncSocketCloseEventHandler(this.OnCloseSetting);
            m_clientSetting.OnError -= new AsyncSocketErrorEventHandler(this.OnErrorSetting);
            m_clientSetting.OnSend -= new AsyncSocketSendEventHandler(this.OnSendSetting);
            m_clientSetting.OnConnet -= new AsyncSocketConnectEventHandler(this.OnConnectSetting);
            m_clientSetting.OnReceive -= new AsyncSocketReceiveEventHandler(this.OnRecvSetting);
            _isConnectingSettting = false;
        }

        private void OnErrorSetting(object sender, AsyncSocketErrorEventArgs e)
        {
            if (_isConnectingSettting)
            {
                // 등록했던 이벤트 해제 후 초기화
                m_clientSetting.OnClose -= new AsyncSocketCloseEventHandler(this.OnCloseSetting);
                m_clientSetting.OnError -= new AsyncSocketErrorEventHandler(this.OnErrorSetting);
                m_clientSetting.OnSend -= new AsyncSocketSendEventHandler(this.OnSendSetting);
                m_clientSetting.OnConnet -= new AsyncSocketConnectEventHandler(this.OnConnectSetting);
                m_clientSetting.OnReceive -= new AsyncSocketReceiveEventHandler(this.OnRecvSetting);
                _isConnectingSettting = false;
            }
        }

        /// <summary>
        /// Uses the same layout as OnRecv. The length must be more than 4 so that the status byte
        /// at [4] exists.
        /// </summary>
        private void OnRecvSetting(object sender, AsyncSocketReceiveEventArgs e)
        {
            if (e != null && e.ReceiveData != null
                && e.ReceiveData.Length > 4
                && e.ReceiveData.Length >= 4 + e.ReceiveData[3])
            {
                String str = String.Format("{0:X}", e.ReceiveData[2]);
                for (int i = 0; i < e.ReceiveData[3]; i++)
                {
                    str = string.Format("{0}:{1:X}", str, e.ReceiveData[4 + i]);
                }

                // 0x81 acknowledges the upload start frame and 0x82 acknowledges a chunk. A status
                // of 0 moves the upload on to the next chunk, and any other status stops the
                // chain.
                if (e.ReceiveData[1] == 0x81)
                {
                    if (e.ReceiveData[4] == 0)
                    {
                        UpdateFirmware(true);
                    }
                }
                else if (e.ReceiveData[1] == 0x82)
                {
                    if (e.ReceiveData[4] == 0)
                    {
                        //success
                        UpdateFirmware(true);
                    }
                }
            }
        }

        private void OnSendSetting(object sender, AsyncSocketSendEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing while a connect is already pending. A client dropped by Disconnect or
        /// OnError is recreated here.
        /// </summary>
        public void Connect()
        {
            
            if (false == _isConnecting)
            {
                _isConnecting = true;
                if (m_client == null)
                {
                    m_client = new AsyncSocketClient(1);
                }
                m_client.OnAccept += new AsyncSocketAcceptEventHandler(this.OnAccept);
                m_client.OnClose += new AsyncSocketCloseEventHandler(this.OnClose);
                m_client.OnError += new AsyncSocketErrorEventHandler(this.OnError);
                m_client.OnSend += new AsyncSocketSendEventHandler(this.OnSend);
                m_client.OnReceive += new AsyncSocketReceiveEventHandler(this.OnRecv);
                m_client.OnConnet += new AsyncSocketConnectEventHandler(this.OnConnect);

                // 서버접속
                m_client.Connect(_fpvIPAddress, _controllPort);
            }
        }

        /// <summary>
        /// Guarded by its own flag, so repeated calls from OnConnect do not open a second settings
        /// link.
        /// </summary>
        public void ConnectSetting()
        {
            if (false == _isConnectingSettting)
            {
                _isConnectingSettting = true;
                if (m_clientSetting == null)
                {
                    m_clientSetting = new AsyncSocketClient(2);
                }
                m_clientSetting.OnClose += new AsyncSocketCloseEventHandler(this.OnCloseSetting);
                m_clientSetting.OnError += new AsyncSocketErrorEventHandler(this.OnErrorSetting);
                m_clientSetting.OnSend += new AsyncSocketSendEventHandler(this.OnSendSetting);
                m_clientSetting.OnConnet += new AsyncSocketConnectEventHandler(this.OnConnectSetting);
                m_clientSetting.OnReceive += new AsyncSocketReceiveEventHandler(this.OnRecvSetting);

                // 서버접속
                m_clientSetting.Connect(_fpvIPAddress, _settingPort);
            }
        }

        public void Disconnect()
        {
            if (m_client != null)
            {
                m_client.Close();
            }
            // The settings client is closed only when it reports a connection, but both references
            // are cleared either way.
            if (m_clientSetting != null && m_clientSetting.IsConnected())
            {
                m_clientSetting.Close();
            }
            m_client = null;
            m_clientSetting = null;
            firmware = null;
            firmwareOffset = -1;
            recvBuffer.Clear();

            _isConnecting = false;
            _isConnectingSettting = false;
        }

        public bool IsConnected
        {
            get
            {
                if (m_client != null)
                {
                    return m_client.IsConnected();
                }
                return false;
            }
        }

        public bool IsConnecting
        {
            get
            {
                return _isConnecting;
            }
        }

        public bool IsConnectedAPSetting
        {
            get
            {
                return m_clientSetting != null && m_clientSetting.IsConnected();
            }
        }

        public bool IsConnectingAPSetting
        {
            get
            {
                return _isConnectingSettting;
            }
        }

        /// <summary>
        /// A negative firmwareOffset means no upload is in progress. That call stores the image and
        /// sends the start frame. Later calls send the given data as one chunk frame under the
        /// given command.
        /// </summary>
        public void SendFirmware(byte command, byte[] sendData)
        {
            if (firmwareOffset < 0)
            {
                firmwareOffset = -1;
                firmware = sendData;

                // Start frame: type 0x02, command 0x01, length 8, the image size as 4 bytes, then
                // 4 zero bytes. That is 12 data bytes plus a 2-byte CRC, 14 bytes in all.
                byte[] packet = new byte[14];
                byte[] data = new byte[12];

                Serializer s = new Serializer();

                //start
                s.add(ref data, (byte)0x02);
                s.add(ref data, (byte)0x01);
                s.add(ref data, (ushort)8);
                //binary size
                s.add(ref data, (uint)sendData.Length);
                //0
                s.add(ref data, (uint)0x0);

                Serializer s2 = new Serializer();
                s2.add(ref packet, data);
                s2.add(ref packet, CRC16.getCrc(data));

                m_clientSetting.Send(packet);
            }
            else
            {
                if (m_clientSetting != null && sendData != null)
                {
                    // Layout is type, command, 2-byte length, then the data, followed by a CRC
                    // over everything before it. That adds 6 bytes to the data.
                    byte[] packet = new byte[sendData.Length + 6];
                    byte[] data = new byte[sendData.Length + 4];

                    Serializer s = new Serializer();

                    s.add(ref data, (byte)0x02);
                    s.add(ref data, command);
                    s.add(ref data, (ushort)sendData.Length);
                    s.add(ref data, sendData);

                    Serializer s2 = new Serializer();
                    s2.add(ref packet, data);
                    s2.add(ref packet, CRC16.getCrc(data));

                    m_clientSetting.Send(packet);
                }
            }
        }

        /// <summary>
        /// Each acknowledgement advances one 1024-byte chunk. The first call moves the offset from
        /// -1 to 0. For a 2500-byte image, chunk 0 covers bytes 0 to 1023, chunk 1 covers 1024 to
        /// 2047, and chunk 2 carries the last 452 bytes.
        /// </summary>
        public void UpdateFirmware(bool success)
        {
            if(firmware != null && success)
            {
                firmwareOffset++;
                int offset = firmwareOffset * 1024;
                byte[] data = null;
                if (offset < firmware.Length)
                {
                    // A chunk that ends exactly at the image end takes the else branch, which
                    // copies the same 1024 bytes.
                    if (offset + 1024 < firmware.Length)
                    {
                        data = new byte[1024 + 4];
                        Serializer s = new Serializer();
                        // Every chunk begins with its 4-byte chunk index, and the image bytes
                        // follow from offset 4.
                        s.add(ref data, firmwareOffset);
                        for (int i = 0; i < 1024; i++)
                        {
                            data[i + 4] = firmware[offset + i];
                        }
                    }
                    else
                    {
                        int size = firmware.Length - firmwareOffset * 1024;
                        data = new byte[size + 4];
                        Serializer s = new Serializer();
                        s.add(ref data, firmwareOffset);
                        for (int i = 0; i < size; i++)
                        {
                            data[i + 4] = firmware[offset + i];
                        }
                    }
                }
                // data stays null once the offset passes the image end: the last chunk is
                // acknowledged, so the upload ends and the next SendFirmware starts a new one.
                if (data != null)
                {
                    Debug.Log(string.Format("{0:X} {1:X} {2:X} {3:X} {4:X}", data[0], data[1], data[2], data[3], data[4]));
                    SendFirmware(0x02, data);
                }
                else
                {
                    firmwareOffset = -1;
                    firmware = null;
                }
            }
        }

        /// <summary>
        /// Control frame: 0x0A 0x55, the command byte, a length byte equal to the number of bytes
        /// after the command, those bytes, then a CRC over command, length and payload. A 3-byte
        /// input gives a 4-byte data block and an 8-byte frame.
        /// </summary>
        public void SendPacket(byte[] sendData)
        {
            if (m_client != null && sendData != null)
            {
                string str = String.Format("{0:X}", sendData[0]);
                for (int i = 0; i < sendData.Length - 1; i++)
                {
                    str = string.Format("{0}:{1:X}", str, sendData[1 + i]);
                }

                byte[] packet = new byte[sendData.Length + 5];
                byte[] data = new byte[sendData.Length + 1];
                data[0] = sendData[0];
                data[1] = (byte)(sendData.Length - 1);
                for (int i = 1; i < sendData.Length; i++)
                {
                    data[i + 1] = sendData[i];
                }

                Serializer s = new Serializer();

                s.add(ref packet, (byte)0x0A);
                s.add(ref packet, (byte)0x55);
                s.add(ref packet, data);
                s.add(ref packet, CRC16.getCrc(data));
                if (m_client != null)
                {
                    m_client.Send(packet);

                    // The time value grows by the frame delta on each send, so it accumulates
                    // across calls rather than being a clock reading.
                    timer += Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// Same layout as the firmware frames, but with type byte 0x01 instead of 0x02.
        /// </summary>
        public void SendPacketSetting(byte command, byte[] sendData)
        {
            if (m_clientSetting != null && sendData != null)
            {
                byte[] packet = new byte[sendData.Length + 6];
                byte[] data = new byte[sendData.Length + 4];

                Serializer s = new Serializer();

                s.add(ref data, (byte)0x01);
                s.add(ref data, command);
                s.add(ref data, (ushort)sendData.Length);
                s.add(ref data, sendData);

                Serializer s2 = new Serializer();
                s2.add(ref packet, data);
                s2.add(ref packet, CRC16.getCrc(data));

                m_clientSetting.Send(packet);
                
            }
        }

        /// <summary>
        /// Same layout as SendPacketSetting with type byte 0x02, which matches the frames used for
        /// the firmware upload.
        /// </summary>
        public void SendPacketFlash(byte command, byte[] sendData)
        {
            if (m_clientSetting != null && sendData != null)
            {
                byte[] packet = new byte[sendData.Length + 6];
                byte[] data = new byte[sendData.Length + 4];

                Serializer s = new Serializer();

                s.add(ref data, (byte)0x02);
                s.add(ref data, command);
                s.add(ref data, (ushort)sendData.Length);
                s.add(ref data, sendData);

                Serializer s2 = new Serializer();
                s2.add(ref packet, data);
                s2.add(ref packet, CRC16.getCrc(data));

                m_clientSetting.Send(packet);
            }
        }
    }
}
