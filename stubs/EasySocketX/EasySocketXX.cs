// Stand-in for the EasySocketX socket component: a TCP server on System.Net.Sockets with only the
// members that DXMainWindow calls. Events are raised synchronously on the thread that created it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace EasySocketX
{
    public delegate void OnSConnectEventHandler(string LocalName, string PeerIP, string PeerPort, string IP, string Port, ref bool Connected, ref string SaveDataID, ref int UserDataSize);
    public delegate void OnSConnectedEventHandler(string DataID, string LocalName, string PeerIP, string PeerPort, string IP, string Port, int UserDataSize, int UserDataPoint);
    public delegate void OnSDataReceiveStringEventHandler(string DataID, string DataString, int DataSize, int UserDataSize, int UserDataPoint, bool OnTimeOut);

    public class EasySocketXX
    {
        private static readonly Encoding singleByte = Encoding.GetEncoding(28591);
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly Dictionary<string, TcpClient> clients = new Dictionary<string, TcpClient>();
        private TcpListener listener;

        public event OnSConnectEventHandler OnSConnect;
        public event OnSConnectedEventHandler OnSConnected;
        public event OnSDataReceiveStringEventHandler OnSDataReceiveString;

        public int SPort { get; set; }
        public int SOneBlockSize { get; set; } = 1024;

        public int SConnectedCount
        {
            get { lock (clients) return clients.Count; }
        }

        public bool ServerActive
        {
            get { return listener != null; }
            set
            {
                if (value && listener == null)
                {
                    listener = new TcpListener(IPAddress.Any, SPort);
                    listener.Start();
                    TcpListener accepting = listener;
                    new Thread(() => Accept(accepting)) { IsBackground = true }.Start();
                }
                else if (!value && listener != null)
                {
                    listener.Stop();
                    listener = null;
                    SDisconnectAll();
                }
            }
        }

        public void SSendString(string DataID, string text)
        {
            TcpClient client;
            lock (clients)
                if (!clients.TryGetValue(DataID, out client)) return;
            byte[] data = singleByte.GetBytes(text);
            client.GetStream().Write(data, 0, data.Length);
        }

        public int SBrodcastMsg(string text)
        {
            List<string> ids;
            lock (clients) ids = new List<string>(clients.Keys);
            int reached = 0;
            foreach (string id in ids)
            {
                try
                {
                    SSendString(id, text);
                    reached++;
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
                catch (InvalidOperationException) { }
            }
            return reached;
        }

        public void SDisconnectAll()
        {
            lock (clients)
            {
                foreach (TcpClient client in clients.Values) client.Close();
                clients.Clear();
            }
        }

        private void Accept(TcpListener accepting)
        {
            try
            {
                while (true)
                {
                    TcpClient client = accepting.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            IPEndPoint peer = (IPEndPoint)client.Client.RemoteEndPoint;
            IPEndPoint local = (IPEndPoint)client.Client.LocalEndPoint;
            string localName = Dns.GetHostName(), peerIP = peer.Address.ToString(), peerPort = peer.Port.ToString();
            string ip = local.Address.ToString(), port = local.Port.ToString();
            bool connected = true;
            string id = peerIP + "(" + peerPort + ")";
            int userDataSize = 0;
            try
            {
                Raise(() => OnSConnect?.Invoke(localName, peerIP, peerPort, ip, port, ref connected, ref id, ref userDataSize));
                if (!connected) return;
                lock (clients) clients[id] = client;
                Raise(() => OnSConnected?.Invoke(id, localName, peerIP, peerPort, ip, port, userDataSize, 0));

                NetworkStream stream = client.GetStream();
                byte[] block = new byte[SOneBlockSize];
                int size;
                while ((size = stream.Read(block, 0, block.Length)) > 0)
                {
                    string text = singleByte.GetString(block, 0, size);
                    Raise(() => OnSDataReceiveString?.Invoke(id, text, size, userDataSize, 0, false));
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
            finally
            {
                lock (clients)
                    if (clients.TryGetValue(id, out TcpClient kept) && kept == client) clients.Remove(id);
                client.Close();
            }
        }

        private void Raise(Action handler)
        {
            if (context == null) handler();
            else context.Send(_ => handler(), null);
        }
    }
}
