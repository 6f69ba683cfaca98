namespace OverClock
{
    /// <summary>
    /// One benchmark run: its score and the service's timestamp for it.
    /// </summary>
    public class BenchmarkResult
    {
        public double BenchmarkScore { get; set; }
        public long TimeStamp { get; set; }

        public BenchmarkResult(double score, long timestamp)
        {
            BenchmarkScore = score;
            TimeStamp = timestamp;
        }
    }
}
