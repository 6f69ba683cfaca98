/*
 * Plain value holders for a monitor reading keyed by MONITOR_ID and for one benchmark run's
 * results.
 */
using System;

namespace OverClock
{
    public struct MonitorData
    {
        public MONITOR_ID Id;
        public Double Value;
    }

    public struct XtuBenchmarkData
    {
        public double BenchmarkScore;
        public double HighestCpuTemperature;
        public double MaxCpuFrequency;
        public int Status;
        public long Timestamp;
    }
}
