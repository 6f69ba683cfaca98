// Stand-in for the analytics client library (GoogleAnalyticsUtility.GABase). It sends nothing:
// each hit is appended as one line to analytics-hits.log in the temp folder.
using System;
using System.IO;

namespace GoogleAnalyticsUtility
{
    public class GABase
    {
        private static readonly object locker = new object();

        public void SendEvent(string category, string action, string label)
        {
            Record("event", category, action, label);
        }

        public void SendEvent(string category, string action, string label, long value)
        {
            Record("event", category, action, label, value.ToString());
        }

        public void SendView(string screenName)
        {
            Record("view", screenName);
        }

        public void SetCustomDimension(int index, string value)
        {
            Record("dimension", index.ToString(), value);
        }

        public void SendTiming(TimeSpan time, string category, string variable, string label)
        {
            Record("timing", ((long)time.TotalMilliseconds).ToString(), category, variable, label);
        }

        public void SetEndSession(bool endSession)
        {
            Record("endsession", endSession.ToString());
        }

        private static void Record(params string[] fields)
        {
            string line = DateTime.Now.ToString("o") + "\t" + string.Join("\t", fields);
            try
            {
                lock (locker)
                {
                    File.AppendAllText(Path.Combine(Path.GetTempPath(), "analytics-hits.log"), line + Environment.NewLine);
                }
            }
            catch (IOException)
            {
                // A hit that cannot be logged is dropped, as an unsent hit would be.
            }
        }
    }
}
