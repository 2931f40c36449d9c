namespace Server.Common
{
    using AllCommon;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using Telecontrol.Properties;

    /// <summary>
    /// The service the teacher's tablet connects to: listens on every local IPv4 address at the port of the
    /// setting Port and logs each client's connection, lines and disconnection.
    /// </summary>
    public class ServerManger
    {
        public static readonly ServerManger Instance = new ServerManger();
        private TcpListener listener;

        private ServerManger()
        {
        }

        /// <summary>
        /// A second call returns early, so a changed port setting takes effect only after a
        /// restart.
        /// </summary>
        public void Start()
        {
            if (this.listener != null)
            {
                return;
            }
            this.listener = new TcpListener(IPAddress.Any, Settings.Default.Port);
            this.listener.Start();
            LogHelper.WriteLog(typeof(ServerManger), "监听端口 " + Settings.Default.Port);
            Thread thread = new Thread(new ThreadStart(this.Accept));
            // Background threads let the process exit when the form's message loop ends, even
            // while clients are connected.
            thread.IsBackground = true;
            thread.Start();
        }

        private void Accept()
        {
            while (true)
            {
                Thread thread = new Thread(new ParameterizedThreadStart(this.Receive));
                thread.IsBackground = true;
                // AcceptTcpClient blocks until a client connects, and each client gets its own
                // thread.
                thread.Start(this.listener.AcceptTcpClient());
            }
        }

        private void Receive(object state)
        {
            TcpClient client = (TcpClient)state;
            // Read before Close, because the endpoint is unavailable on a closed socket.
            string address = client.Client.RemoteEndPoint.ToString();
            LogHelper.WriteLog(typeof(ServerManger), "客户端连接 " + address);
            try
            {
                using (StreamReader reader = new StreamReader(client.GetStream()))
                {
                    string line;
                    // ReadLine returns null once the client closes its side. StreamReader decodes
                    // UTF-8 by default.
                    while ((line = reader.ReadLine()) != null)
                    {
                        LogHelper.WriteLog(typeof(ServerManger), "收到 " + address + " " + line);
                    }
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                client.Close();
            }
            // Logged after Close, whether the stream ended or an IOException cut it short.
            LogHelper.WriteLog(typeof(ServerManger), "客户端断开 " + address);
        }
    }
}
