// Stands in for the AsyncSocket library (namespace AsyncSocket: AsyncSocketClient, its events, sic
// OnConnet) used by the game-server session (Network.NetworkManager) and the FPV camera links
// (Network.LorvovanFPVClient). Real TCP over System.Net.Sockets. Connect and receive run in the
// background; every event is raised on the engine's frame loop (EngineHost.Post), and the connected
// state changes together with the event that tells of it. Close() from the caller raises nothing.
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

namespace AsyncSocket
{
    public delegate void AsyncSocketConnectEventHandler(object sender, AsyncSocketConnectionEventArgs e);
    public delegate void AsyncSocketCloseEventHandler(object sender, AsyncSocketConnectionEventArgs e);
    public delegate void AsyncSocketSendEventHandler(object sender, AsyncSocketSendEventArgs e);
    public delegate void AsyncSocketReceiveEventHandler(object sender, AsyncSocketReceiveEventArgs e);
    public delegate void AsyncSocketErrorEventHandler(object sender, AsyncSocketErrorEventArgs e);
    public delegate void AsyncSocketAcceptEventHandler(object sender, AsyncSocketAcceptEventArgs e);

    public class AsyncSocketConnectionEventArgs : EventArgs
    {
    }

    public class AsyncSocketSendEventArgs : EventArgs
    {
    }

    public class AsyncSocketErrorEventArgs : EventArgs
    {
    }

    public class AsyncSocketAcceptEventArgs : EventArgs
    {
    }

    // One received chunk: ReceiveData holds exactly the ReceiveBytes bytes read.
    public class AsyncSocketReceiveEventArgs : EventArgs
    {
        readonly int m_ReceiveBytes;
        readonly byte[] m_ReceiveData;

        public AsyncSocketReceiveEventArgs(int receiveBytes, byte[] receiveData)
        {
            m_ReceiveBytes = receiveBytes;
            m_ReceiveData = receiveData;
        }

        public int ReceiveBytes { get { return m_ReceiveBytes; } }
        public byte[] ReceiveData { get { return m_ReceiveData; } }
    }

    public interface AsyncSocketInterface
    {
        bool Connect(string ip, int port);
        bool Send(byte[] data);
        void Close();
        bool IsConnected();
    }

    public class AsyncSocketClass
    {
        public event AsyncSocketConnectEventHandler OnConnet;
        public event AsyncSocketCloseEventHandler OnClose;
        public event AsyncSocketSendEventHandler OnSend;
        public event AsyncSocketReceiveEventHandler OnReceive;
        public event AsyncSocketErrorEventHandler OnError;
        public event AsyncSocketAcceptEventHandler OnAccept;

        protected void RaiseConnect()
        {
            AsyncSocketConnectEventHandler h = OnConnet;
            if (h != null)
                h(this, new AsyncSocketConnectionEventArgs());
        }

        protected void RaiseClose()
        {
            AsyncSocketCloseEventHandler h = OnClose;
            if (h != null)
                h(this, new AsyncSocketConnectionEventArgs());
        }

        protected void RaiseSend()
        {
            AsyncSocketSendEventHandler h = OnSend;
            if (h != null)
                h(this, new AsyncSocketSendEventArgs());
        }

        protected void RaiseReceive(int count, byte[] data)
        {
            AsyncSocketReceiveEventHandler h = OnReceive;
            if (h != null)
                h(this, new AsyncSocketReceiveEventArgs(count, data));
        }

        protected void RaiseError()
        {
            AsyncSocketErrorEventHandler h = OnError;
            if (h != null)
                h(this, new AsyncSocketErrorEventArgs());
        }
    }

    public class AsyncSocketClient : AsyncSocketClass, AsyncSocketInterface
    {
        const int ReceiveBufferSize = 8192;

        readonly int m_Id;
        Socket m_Socket;
        volatile bool m_Connected;

        public AsyncSocketClient(int id)
        {
            m_Id = id;
        }

        // Starts the connect and returns at once; OnConnet or OnError follows on a later frame.
        // The host goes through EngineHost.HostMap first.
        public bool Connect(string ip, int port)
        {
            if (ip == null)
                return false;
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            s.NoDelay = true;
            m_Socket = s;
            m_Connected = false;
            string host = EngineHost.MapHost(ip);
            if (!EngineHost.IsThisMachine(host))
            {
                // No other machine is called: an unmapped host fails as an unreachable one would.
                Deliver(s, RaiseError);
                return true;
            }
            Task.Run(async () =>
            {
                try
                {
                    await s.ConnectAsync(host, port);
                }
                catch (Exception)
                {
                    Deliver(s, RaiseError);
                    return;
                }
                Deliver(s, () =>
                {
                    m_Connected = true;
                    RaiseConnect();
                });
                await ReceiveLoop(s);
            });
            return true;
        }

        async Task ReceiveLoop(Socket s)
        {
            byte[] buffer = new byte[ReceiveBufferSize];
            while (true)
            {
                int n;
                try
                {
                    n = await s.ReceiveAsync(new ArraySegment<byte>(buffer), SocketFlags.None);
                }
                catch (Exception)
                {
                    // The link broke: the error first, then the close.
                    Deliver(s, RaiseError);
                    Deliver(s, () =>
                    {
                        m_Connected = false;
                        RaiseClose();
                    });
                    return;
                }
                if (n == 0)
                {
                    Deliver(s, () =>
                    {
                        m_Connected = false;
                        RaiseClose();
                    });
                    return;
                }
                byte[] data = new byte[n];
                Array.Copy(buffer, 0, data, 0, n);
                Deliver(s, () => RaiseReceive(n, data));
            }
        }

        // Raised on the frame loop, and only while s is still this client's open socket.
        void Deliver(Socket s, Action raise)
        {
            EngineHost.Post(() =>
            {
                if (ReferenceEquals(s, m_Socket))
                    raise();
            });
        }

        public bool Send(byte[] data)
        {
            Socket s = m_Socket;
            if (s == null || !m_Connected || data == null)
                return false;
            try
            {
                int sent = 0;
                while (sent < data.Length)
                    sent += s.Send(data, sent, data.Length - sent, SocketFlags.None);
            }
            catch (Exception)
            {
                return false;
            }
            Deliver(s, RaiseSend);
            return true;
        }

        public void Close()
        {
            Socket s = m_Socket;
            m_Socket = null;
            m_Connected = false;
            if (s == null)
                return;
            try
            {
                s.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            s.Close();
        }

        public bool IsConnected()
        {
            return m_Connected && m_Socket != null;
        }
    }
}
