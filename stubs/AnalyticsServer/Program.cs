// Stand-in for the analytics server: it listens where the component uploads and prints one line
// for every packet, until it is stopped.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace AnalyticsServer
{
    public static class Program
    {
        static void Main()
        {
            var listener = new TcpListener(IPAddress.Loopback, 8001);
            listener.Start();
            Console.WriteLine("Listening on 127.0.0.1:8001");
            while (true)
            {
                var stream = listener.AcceptTcpClient().GetStream();
                Task.Run(() =>
                {
                    while (true)
                        Console.WriteLine(string.Join(" ", Read(stream)));
                });
            }
        }

        /// <summary>
        /// Reads one packet: CheckIn, or WriteLog with the time in ISO 8601, the action and each
        /// parameter. Throws at the end of the stream.
        /// </summary>
        public static string[] Read(Stream stream)
        {
            var command = ReadUInt32(stream);
            ReadUInt32(stream);
            var body = new MemoryStream(ReadBytes(stream, ReadUInt32(stream)));
            if (command == 1)
                return new[] { "CheckIn" };
            var ticks = BinaryPrimitives.ReadInt64BigEndian(ReadBytes(body, 8));
            var fields = new List<string> { "WriteLog", new DateTime(ticks, DateTimeKind.Utc).ToString("o"), ReadString(body) };
            for (var count = ReadUInt32(body); count > 0; count--)
                fields.Add(ReadString(body));
            return fields.ToArray();
        }

        static byte[] ReadBytes(Stream stream, uint count)
        {
            var bytes = new byte[count];
            stream.ReadExactly(bytes);
            return bytes;
        }

        static uint ReadUInt32(Stream stream)
        {
            return BinaryPrimitives.ReadUInt32BigEndian(ReadBytes(stream, 4));
        }

        static string ReadString(Stream stream)
        {
            return Encoding.UTF8.GetString(ReadBytes(stream, ReadUInt32(stream)));
        }
    }
}
