// The TCP side that the stand-ins GameServer, WebServer and FpvCamera share: listeners on 127.0.0.1,
// a thread for each accepted link, and the open links, all closed at once by Close.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Stubs.Servers
{
    internal sealed class TcpLinks
    {
        readonly object m_Lock = new object();
        readonly List<Socket> m_Listeners = new List<Socket>();
        readonly List<Socket> m_Links = new List<Socket>();
        volatile bool m_Stopped;

        // Listens on 127.0.0.1:port (0 = any free port) and returns the port. Each link accepted is
        // served on a thread of its own, then forgotten and closed when serve returns or throws.
        public int Listen(int port, Action<Socket> serve, bool reuseAddress = false)
        {
            Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            if (reuseAddress)
                listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Bind(new IPEndPoint(IPAddress.Loopback, port));
            listener.Listen(8);
            lock (m_Lock)
                m_Listeners.Add(listener);
            Start(() => Accept(listener, serve));
            return ((IPEndPoint)listener.LocalEndPoint).Port;
        }

        // How many open links match.
        public int Count(Predicate<Socket> match)
        {
            lock (m_Lock)
                return m_Links.FindAll(match).Count;
        }

        public void Close()
        {
            m_Stopped = true;
            lock (m_Lock)
            {
                foreach (Socket s in m_Listeners)
                    s.Close();
                foreach (Socket s in m_Links)
                    s.Close();
                m_Links.Clear();
            }
        }

        void Accept(Socket listener, Action<Socket> serve)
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
                Start(() =>
                {
                    try
                    {
                        serve(link);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        lock (m_Lock)
                            m_Links.Remove(link);
                        link.Close();
                    }
                });
            }
        }

        static void Start(ThreadStart work)
        {
            Thread t = new Thread(work);
            t.IsBackground = true;
            t.Start();
        }
    }
}
