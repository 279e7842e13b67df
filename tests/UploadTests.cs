/*
 * Drives uploads end to end: each test opens its own listener on the port the client uses, accepts
 * the connection and parses packets with the stub server's Read. An upload starts with a CheckIn,
 * then sends entries newest first. Entries outlive both a failed upload and the Application that
 * logged them, because a later Start or a second enabled Application sends them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Windows.ApplicationModel;
using Windows.Phone.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;
using static AnalyticsServer.Program;

namespace AppAnalytics.Tests
{
    /// <summary>
    /// The tests listen on 127.0.0.1:8001 in turn, being in one class.
    /// </summary>
    public class UploadTests
    {
        /// <summary>
        /// Reads a WriteLog packet, checks that its time is near now, and returns the rest.
        /// </summary>
        static string[] ReadEntry(Stream stream)
        {
            var fields = Read(stream);
            Assert.Equal("WriteLog", fields[0]);
            // RoundtripKind keeps the UTC kind of the round-trip string. Without it, the parsed
            // time would be converted to local time and the comparison with UtcNow would be off by
            // the zone offset.
            var time = DateTime.Parse(fields[1], null, DateTimeStyles.RoundtripKind);
            Assert.InRange(time, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            // Drops the command and the time, which leaves the action and then its parameters.
            return fields[2..];
        }

        [Fact]
        public void StartSendsCheckInThenEntriesNewestFirst()
        {
            using var listener = new TcpListener(IPAddress.Loopback, 8001);
            listener.Start();
            var client = new AnalyticsClient();
            client.LogCustomAction("opened");
            // The non-ASCII parameter checks that string lengths count UTF-8 bytes: seven here for
            // five characters.
            client.LogCustomAction("search", "cats", "größe");
            client.Start();

            using var stream = listener.AcceptTcpClient().GetStream();
            Assert.Equal(new[] { "CheckIn" }, Read(stream));
            // The search entry was logged last, so it is read first.
            Assert.Equal(new[] { "search", "cats", "größe" }, ReadEntry(stream));
            Assert.Equal(new[] { "opened" }, ReadEntry(stream));
        }

        [Fact]
        public void StartWithNoServerKeepsEntriesForTheNextUpload()
        {
            var client = new AnalyticsClient();
            // This Start finds nothing listening. The test expects it not to throw and expects the
            // entry to wait for the next Start.
            client.DeviceInfo();
            client.Start();

            using var listener = new TcpListener(IPAddress.Loopback, 8001);
            listener.Start();
            client.Start();
            using var stream = listener.AcceptTcpClient().GetStream();
            Assert.Equal(new[] { "CheckIn" }, Read(stream));
            var entry = ReadEntry(stream);
            Assert.Equal(3, entry.Length);
            Assert.Equal("deviceinfo", entry[0]);
            Assert.All(entry, Assert.NotEmpty);
        }

        [Fact]
        public void EnabledAppLogsPageLoadsBackButtonAndAppEvents()
        {
            var application = new Application();
            AppAnalyticsExt.EnableAnalyticsAsync(application);
            var page = new Page();
            AppAnalyticsExt.EnableAnalytics(page);
            // The expectations below list three navigation entries for these four loads, so one of
            // the ArrayList and null loads is expected to log nothing. The Entity property is not
            // expected in any entry.
            foreach (var context in new object[] { new { Item = "item", Entity = "e" }, new { Data = 42 }, new System.Collections.ArrayList(), null })
            {
                page.DataContext = context;
                page.Loaded(page, new RoutedEventArgs());
            }
            HardwareButtons.BackPressed(null, new BackPressedEventArgs());
            application.Suspending(application, new SuspendingEventArgs());
            application.Resuming(application, null);

            using var listener = new TcpListener(IPAddress.Loopback, 8001);
            listener.Start();
            // Enabling a second Application starts the upload of the entries raised through the
            // first one.
            AppAnalyticsExt.EnableAnalyticsAsync(new Application());
            using var stream = listener.AcceptTcpClient().GetStream();
            Assert.Equal(new[] { "CheckIn" }, Read(stream));
            Assert.Equal(new[] { "appresuming" }, ReadEntry(stream));
            Assert.Equal(new[] { "appsuspending" }, ReadEntry(stream));
            Assert.Equal(new[] { "backpressed" }, ReadEntry(stream));
            Assert.Equal(new[] { "navigation", "Page" }, ReadEntry(stream));
            Assert.Equal(new[] { "navigation", "Page", "42" }, ReadEntry(stream));
            Assert.Equal(new[] { "navigation", "Page", "item" }, ReadEntry(stream));
        }
    }
}
