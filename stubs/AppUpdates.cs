// Stand-in for the update agent's API that DorleTro calls. It works on a plain text file of
// pending updates, one a line: UpdateId|PackageTitle|PackageVersion|Importance. The file's path
// is the appSettings value UpdateAgentFile of the program's config, relative to its folder.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace HP.SupportAssistant
{
    public class HPSAUpdate
    {
        public string UpdateId { get; set; }
        public string PackageTitle { get; set; }
        public string PackageVersion { get; set; }
        public int Importance { get; set; }
    }

    /// <summary>
    /// The caller creates one to be sure the agent is up; the stand-in is always up.
    /// </summary>
    public class HPSAMessage
    {
    }

    public class AppUpdates
    {
        private static readonly TimeSpan AnalysisTime = TimeSpan.FromSeconds(6);
        private static DateTime analysisEnd = DateTime.MinValue;
        private readonly string file;

        public AppUpdates()
        {
            string setting = ConfigurationManager.AppSettings["UpdateAgentFile"] ?? "pending-updates.txt";
            this.file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, setting);
        }

        public List<HPSAUpdate> GetUpdatesList(string category, string filter)
        {
            return this.ReadLines().Select(line => line.Split('|')).Select(fields => new HPSAUpdate
            {
                UpdateId = fields[0].Trim(),
                PackageTitle = fields[1],
                PackageVersion = fields[2].Trim(),
                Importance = int.Parse(fields[3])
            }).ToList();
        }

        /// <summary>
        /// Takes every line of each id off the file. Returns false when an id is not pending, as
        /// when the list named the same update twice.
        /// </summary>
        public bool ApplyUpdates(string[] updateIds)
        {
            List<string> lines = this.ReadLines();
            bool allPending = true;
            foreach (string id in updateIds)
            {
                allPending &= lines.RemoveAll(line => line.Split('|')[0].Trim() == id) > 0;
            }
            File.WriteAllLines(this.file, lines);
            return allPending;
        }

        public bool IsAnalysisRunning()
        {
            return DateTime.Now < analysisEnd;
        }

        /// <summary>
        /// The analysis runs for a few seconds from the call.
        /// </summary>
        public bool RunAnalysis(string category, int mode)
        {
            analysisEnd = DateTime.Now + AnalysisTime;
            return true;
        }

        private List<string> ReadLines()
        {
            if (!File.Exists(this.file))
            {
                return new List<string>();
            }
            return File.ReadAllLines(this.file).Where(line => line.Trim().Length > 0).ToList();
        }
    }
}
