using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;

namespace AppAnalytics
{
    /// <summary>
    /// Sends packets to the analytics server; each call blocks until done and throws on failure.
    /// </summary>
    sealed class AnalyticsProtocolClient
    {
        DataWriter writer;

        public void Connect(string host, string port)
        {
            var socket = new StreamSocket();
            socket.ConnectAsync(new HostName(host), port).Wait();
            writer = new DataWriter(socket.OutputStream);
        }

        public void CheckIn()
        {
            Send(new Packet(Command.CheckIn));
        }

        public void WriteLog(LogEntry entry)
        {
            Send(new Packet(Command.WriteLog, entry));
        }

        void Send(IPDU packet)
        {
            packet.Serialize(writer);
            writer.StoreAsync().Wait();
        }
    }
}
