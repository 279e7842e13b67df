/*
 * Builds one analytics packet from a command and an optional log entry. Length adds up the header
 * and each field's encoded size. Serialize writes the body size as Length minus the header, so the
 * two must cover the same fields in the same order, or the server misreads the stream.
 */
using System.Text;
using Windows.Storage.Streams;

namespace AppAnalytics
{
    /// <summary>
    /// A header of the command, the flags and the body's length; for WriteLog, the entry's UTC
    /// ticks, action and parameters follow, each string after its length.
    /// </summary>
    sealed class Packet : IPDU
    {
        Command command;
        LogEntry entry;

        public Packet(Command command, LogEntry entry = null)
        {
            this.command = command;
            this.entry = entry;
        }

        public uint Length
        {
            get
            {
                if (entry == null)
                    return 12;
                // Adds the header, the ticks, the length words for the action and the count, and
                // the action bytes. For search with cats and größe this gives 12 + 16 + 6, then 8
                // and 11 (größe is seven UTF-8 bytes), for 53 in all.
                uint length = 12 + 8 + 4 + 4 + (uint)Encoding.UTF8.GetByteCount(entry.Action);
                foreach (var parameter in entry.Parameters)
                    length += 4 + (uint)Encoding.UTF8.GetByteCount(parameter);
                return length;
            }
        }

        public void Serialize(DataWriter writer)
        {
            writer.WriteUInt32((uint)command);
            writer.WriteUInt32((uint)PacketFlags.None);
            writer.WriteUInt32(Length - 12);
            if (entry == null)
                return;
            writer.WriteInt64(entry.Time.Ticks);
            WriteString(writer, entry.Action);
            writer.WriteUInt32((uint)entry.Parameters.Length);
            foreach (var parameter in entry.Parameters)
                WriteString(writer, parameter);
        }

        static void WriteString(DataWriter writer, string value)
        {
            writer.WriteUInt32(writer.MeasureString(value));
            writer.WriteString(value);
        }
    }
}
