/*
 * Collects timestamped analytics events in memory and uploads them in batches. Every public
 * logging method funnels into Log, which pushes a LogEntry onto a shared stack under a lock. A
 * periodic thread-pool timer started by Start drains that stack through an
 * AnalyticsProtocolClient, connecting and checking in before writing each entry. Entries that fail
 * to send stay on the stack for a later tick.
 */
using AppAnalytics;
using System;
using System.Collections.Generic;
using Windows.ApplicationModel.Core;
using Windows.Phone.UI.Core;
using Windows.Storage;
using Windows.System;
using Windows.System.Profile;
using Windows.System.Threading;
using Windows.UI.Popups;

namespace AppAnalytics
{
    public sealed class AnalyticsClient
    {
        private const string serverHost = "analytics.example";
        private const string serverPort = "8001";

        ThreadPoolTimer timer;
        /// <summary>
        /// Set while an upload pass runs, so a tick that overlaps it returns at once instead of
        /// opening a second connection.
        /// </summary>
        bool busy;

        /// <summary>
        /// Being a stack, the newest entry is uploaded first. Each push and pop takes the lock
        /// because the timer callback runs on a thread-pool thread while logging can come from
        /// other threads.
        /// </summary>
        Stack<LogEntry> logStack = new Stack<LogEntry>();

        public AnalyticsClient()
        {
        }

        public void Start()
        {
            // The timer ticks every 600 seconds (10 minutes). The direct call after it runs a
            // first upload right away on the caller's thread instead of waiting for the first
            // tick.
            timer = ThreadPoolTimer.CreatePeriodicTimer(OnTimerElapsed, TimeSpan.FromSeconds(600));
            OnTimerElapsed(timer);
        }

        public void DeviceInfo()
        {
            Log("deviceinfo", AnalyticsInfo.VersionInfo.DeviceFamily, AnalyticsInfo.VersionInfo.DeviceFamilyVersion);
        }

        public void LogAppSuspending()
        {
            Log("appsuspending");
        }

        public void LogAppResuming()
        {
            Log("appresuming");
        }

        public void LogNavigation(params string[] parameters)
        {
            Log("navigation", parameters);
        }

        public void LogCustomAction(string action, params string[] parameters)
        {
            Log(action, parameters);
        }

        private void Log(string action, params string[] parameters)
        {
            var entry = new LogEntry
            {
                Time = DateTime.UtcNow,
                Action = action,
                Parameters = parameters
            };

            lock (logStack)
            {
                logStack.Push(entry);
            }
        }

        private void OnTimerElapsed(ThreadPoolTimer timer)
        {
            if (busy)
                return;
            busy = true;

            AnalyticsProtocolClient client = null;

            try
            {
                client = new AnalyticsProtocolClient();
                client.Connect(serverHost, serverPort);
                client.CheckIn();

                while (logStack.Count > 0)
                {
                    LogEntry entry = null;

                    lock (logStack)
                    {
                        entry = logStack.Pop();
                    }

                    if (entry != null)
                    {
                        try
                        {
                            client.WriteLog(entry);
                        }
                        catch
                        {
                            // Pushing the failed entry back and leaving the loop keeps it, and
                            // every older entry, queued for the next tick rather than discarding
                            // it.
                            lock (logStack)
                            {
                                logStack.Push(entry);
                            }
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                busy = false;
            }
        }
    }
}
