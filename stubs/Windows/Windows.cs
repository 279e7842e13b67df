// Stand-in for the phone's Windows Runtime: the types the component uses, with only the members
// it calls, over .NET's timer and real TCP. The phone raises the events; here the host does.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace Windows.Foundation.Metadata
{
    public sealed class VersionAttribute : Attribute
    {
        public VersionAttribute(uint version)
        {
        }
    }

    public sealed class DefaultOverloadAttribute : Attribute
    {
    }
}

namespace Windows.UI.Xaml
{
    public class RoutedEventArgs
    {
    }

    public class Application
    {
        public EventHandler<Windows.ApplicationModel.SuspendingEventArgs> Suspending;
        public EventHandler<object> Resuming;
    }
}

namespace Windows.UI.Xaml.Controls
{
    public class Page
    {
        public EventHandler<RoutedEventArgs> Loaded;
        public EventHandler<RoutedEventArgs> Unloaded;
        public object DataContext;
    }
}

namespace Windows.ApplicationModel
{
    public sealed class SuspendingEventArgs
    {
    }
}

namespace Windows.Phone.UI.Input
{
    public sealed class BackPressedEventArgs
    {
    }

    public static class HardwareButtons
    {
        public static EventHandler<BackPressedEventArgs> BackPressed;
    }
}

namespace Windows.System.Profile
{
    public sealed class AnalyticsVersionInfo
    {
        /// <summary>
        /// The real values name the phone's device family and its version. This stub gives the
        /// host's OS description and dotted version instead.
        /// </summary>
        public string DeviceFamily = RuntimeInformation.OSDescription;
        public string DeviceFamilyVersion = Environment.OSVersion.Version.ToString();
    }

    public static class AnalyticsInfo
    {
        public static AnalyticsVersionInfo VersionInfo = new AnalyticsVersionInfo();
    }
}

namespace Windows.ApplicationModel.Core
{
}

namespace Windows.Phone.UI.Core
{
}

namespace Windows.UI.Popups
{
}

namespace Windows.System.Threading
{
    public sealed class ThreadPoolTimer
    {
        global::System.Threading.Timer timer;

        public static ThreadPoolTimer CreatePeriodicTimer(Action<ThreadPoolTimer> handler, TimeSpan period)
        {
            var result = new ThreadPoolTimer();
            result.timer = new global::System.Threading.Timer(state => handler(result), null, period, period);
            return result;
        }
    }
}

namespace Windows.Networking
{
    public sealed class HostName
    {
        public string CanonicalName;

        public HostName(string hostName)
        {
            CanonicalName = hostName;
        }
    }
}

namespace Windows.Networking.Sockets
{
    public sealed class StreamSocket
    {
        public Stream OutputStream;

        public async Task ConnectAsync(HostName remoteHostName, string remoteServiceName)
        {
            var client = new TcpClient();
            // int.Parse accepts only a numeric port, while the real socket also takes a service
            // name.
            await client.ConnectAsync(remoteHostName.CanonicalName, int.Parse(remoteServiceName));
            OutputStream = client.GetStream();
        }
    }
}

namespace Windows.Storage.Streams
{
    /// <summary>
    /// Holds what is written, big-endian, until StoreAsync sends it.
    /// </summary>
    public sealed class DataWriter
    {
        Stream stream;
        MemoryStream buffer = new MemoryStream();

        public DataWriter(Stream outputStream)
        {
            stream = outputStream;
        }

        public void WriteUInt32(uint value)
        {
            var bytes = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(bytes, value);
            buffer.Write(bytes);
        }

        public void WriteInt64(long value)
        {
            WriteUInt32((uint)(value >> 32));
            WriteUInt32((uint)value);
        }

        public void WriteString(string value)
        {
            buffer.Write(Encoding.UTF8.GetBytes(value));
        }

        public uint MeasureString(string value)
        {
            return (uint)Encoding.UTF8.GetByteCount(value);
        }

        /// <summary>
        /// Returns a plain Task, whereas the real StoreAsync's operation also yields the number of
        /// bytes stored.
        /// </summary>
        public async Task StoreAsync()
        {
            await stream.WriteAsync(buffer.ToArray());
            buffer.SetLength(0);
        }
    }
}
