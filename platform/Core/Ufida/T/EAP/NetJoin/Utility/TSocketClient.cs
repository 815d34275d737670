/*
 * Keeps a TCP connection to a relay server on a background thread. Connect starts a loop that
 * opens the socket, raises AfterConnected, then hands each chunk it reads to AfterRecived until
 * the stream ends or fails. After every disconnect the loop closes the client and sleeps five
 * seconds before retrying. Send writes on the current socket under a lock. Dispose sets a flag and
 * closes the socket, which ends any blocking read and stops the loop.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using Ufida.T.EAP.Logging;

namespace Ufida.T.EAP.NetJoin.Utility
{
    public delegate void TSocketClient_RecivedEventHandler(byte[] data);

    public delegate void TSocketClient_ConnectionEventHnadle();

    /// <summary>
    /// Passed by ref so that a handler can put in a whole new connection info object, which Run
    /// then uses for the following attempts.
    /// </summary>
    public delegate void TSocketClient_ReFreshConnectionInfo(ref TSocketConnectionInfo connectionInfo);

    /// <summary>中转服务器的地址、心跳（秒），及 Socks 代理（记下，连接时不经代理）</summary>
    public class TSocketConnectionInfo
    {
        public TSocketConnectionInfo(string host, int port, int heartBeat)
        {
            Host = host;
            Port = port;
            HeartBeat = heartBeat;
        }

        public TSocketConnectionInfo(string host, int port, string socksHost, int socksPort, string socksUser, string socksPassword, int heartBeat)
            : this(host, port, heartBeat)
        {
            SocksHost = socksHost;
            SocksPort = socksPort;
            SocksUser = socksUser;
            SocksPassword = socksPassword;
        }

        public string Host { get; set; }
        public int Port { get; set; }
        public int HeartBeat { get; set; }
        public string SocksHost { get; set; }
        public int SocksPort { get; set; }
        public string SocksUser { get; set; }
        public string SocksPassword { get; set; }
    }

    /// <summary>
    /// 到中转服务器的 TCP 连接：后台线程连接并读取，每读到一段数据触发 AfterRecivedEventHandler；
    /// 断开后每 5 秒重连，连续失败 3 次先经 ReFreshConnectionInfoEventHandler 刷新地址。
    /// </summary>
    public class TSocketClient : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger("TSocketClient");
        private TSocketConnectionInfo info;
        private TcpClient client;
        private bool disposed;
        private int reConnectCount;
        private readonly object sendLock = new object();

        public event TSocketClient_RecivedEventHandler AfterRecivedEventHandler;
        public event TSocketClient_ConnectionEventHnadle AfterConnectedEventHandler;
        public event TSocketClient_ReFreshConnectionInfo ReFreshConnectionInfoEventHandler;

        public TSocketClient(TSocketConnectionInfo info, string flag)
        {
            this.info = info;
        }

        /// <summary>
        /// The field is copied to a local first because Run and Close can set it to null from
        /// another thread.
        /// </summary>
        public bool Connected { get { TcpClient c = client; return c != null && c.Connected; } }

        public void Connect()
        {
            Thread thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        private void Run()
        {
            // Each chunk is copied out of this shared 64 KB buffer so that handlers can keep it
            // after the next read overwrites the buffer.
            byte[] buffer = new byte[65536];
            while (!disposed)
            {
                try
                {
                    // The counter is reset only here or by ClearReConnectRecord, not on a
                    // successful connect. Without a reset, passes 1 to 3 raise it to 3, and the
                    // fourth pass asks the handler for fresh connection info before connecting.
                    if (reConnectCount >= 3 && ReFreshConnectionInfoEventHandler != null)
                    {
                        ReFreshConnectionInfoEventHandler(ref info);
                        reConnectCount = 0;
                    }
                    reConnectCount++;
                    client = new TcpClient(info.Host, info.Port);
                    if (AfterConnectedEventHandler != null) AfterConnectedEventHandler();
                    NetworkStream stream = client.GetStream();
                    int n;
                    // Chunks follow TCP read boundaries, not protocol frames, so handlers must
                    // reassemble length-prefixed messages themselves.
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        byte[] data = new byte[n];
                        Buffer.BlockCopy(buffer, 0, data, 0, n);
                        if (AfterRecivedEventHandler != null) AfterRecivedEventHandler(data);
                    }
                }
                catch (Exception ex)
                {
                    if (!disposed) log.Warn(info.Host + ":" + info.Port + " " + ex.Message);
                }
                Close();
                if (!disposed) Thread.Sleep(5000);
            }
        }

        public void Send(byte[] data)
        {
            lock (sendLock)
            {
                // Callers should check Connected first: between attempts client is null and this
                // call throws.
                client.GetStream().Write(data, 0, data.Length);
            }
        }

        public void ClearReConnectRecord()
        {
            reConnectCount = 0;
        }

        private void Close()
        {
            TcpClient c = client;
            client = null;
            if (c != null) c.Close();
        }

        public void Dispose()
        {
            disposed = true;
            Close();
        }
    }
}
