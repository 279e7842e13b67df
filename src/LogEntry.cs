using System;

namespace AppAnalytics
{
    /// <summary>
    /// One logged action, with its time and parameters.
    /// </summary>
    sealed class LogEntry
    {
        public DateTime Time;
        public string Action;
        public string[] Parameters;
    }
}
