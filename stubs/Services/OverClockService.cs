// Stand-in for the overclocking service that OverClock's pages talk to. It commands no hardware:
// it keeps its tuning controls in memory, answers each request as the pages read the answer, and
// computes its readouts and benchmark scores from the active values.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using OverClock;
using PipeClient;

namespace Services
{
    public class OverClockService
    {
        public const string PipeName = "HPCruiserPipeOC";
        private const uint ActiveCores = 4;
        private static readonly TimeSpan BenchmarkStep = TimeSpan.FromMilliseconds(300);

        private class Control
        {
            public float Default;
            public float Active;
            public float Min;
            public float Max;
        }

        private readonly object locker = new object();
        private readonly Dictionary<uint, Control> controls = new Dictionary<uint, Control>();
        private readonly List<uint> coreRatioIds = new List<uint>();
        private int benchmarkRun;
        private bool benchmarkRunning;

        /// <summary>
        /// Whether the last StopBenchmark was a user's cancel.
        /// </summary>
        public bool StoppedByUser { get; private set; }

        public OverClockService()
        {
            this.Add(CONTROL_ID.PROCESSOR_CORE_RATIO, 43, 8, 50);
            this.Add(CONTROL_ID.PROCESSOR_VOLTAGE_OVERRIDE_TARGET, 0, 0, 1.52f);
            this.Add(CONTROL_ID.PROCESSOR_CACHE_RATIO, 38, 8, 45);
            CONTROL_ID[] perCore = { CONTROL_ID.CORE_RATIO_01, CONTROL_ID.CORE_RATIO_02, CONTROL_ID.CORE_RATIO_03, CONTROL_ID.CORE_RATIO_04 };
            for (int i = 0; i < ActiveCores; i++)
            {
                this.Add(perCore[i], 46 - i, 8, 50);
                this.coreRatioIds.Add((uint)perCore[i]);
            }
        }

        private void Add(CONTROL_ID id, float value, float min, float max)
        {
            this.controls.Add((uint)id, new Control { Default = value, Active = value, Min = min, Max = max });
        }

        public void Handle(PipeData request, PipeProtocol connection)
        {
            switch ((OverClockCommandID)request.commandId)
            {
                case OverClockCommandID.COMMAND_GET_XTU_SERVICE_STATUS:
                    Reply(connection, OverClockCommandID.COMMAND_XTU_SERVICE_STATUS_REPORT, BitConverter.GetBytes(true));
                    break;
                case OverClockCommandID.COMMAND_GET_WATCHDOG_FAILED:
                    // A 4-byte false, the marshalled size of the bool the page reads.
                    Reply(connection, OverClockCommandID.COMMAND_GET_WATCHDOG_FAILED, BitConverter.GetBytes(0));
                    break;
                case OverClockCommandID.COMMAND_GET_PHYSICAL_CORES:
                    Reply(connection, OverClockCommandID.COMMAND_GET_PHYSICAL_CORES, BitConverter.GetBytes(ActiveCores));
                    break;
                case OverClockCommandID.COMMAND_GET_TUNING_CONTROL:
                    this.SendControl(connection, BitConverter.ToUInt32(request.Data, 0));
                    break;
                case OverClockCommandID.COMMAND_TUNING:
                    this.Tune(connection, request.Data);
                    break;
                case OverClockCommandID.COMMAND_GET_MONITORING_DATA:
                    this.SendMonitorData(connection, (MONITOR_ID)BitConverter.ToUInt32(request.Data, 0));
                    break;
                case OverClockCommandID.COMMAND_GET_CPU_USAGE:
                    Reply(connection, OverClockCommandID.COMMAND_GET_CPU_USAGE, BitConverter.GetBytes((int)this.Utilization()));
                    break;
                case OverClockCommandID.COMMAND_START_BENCHMARK:
                    this.StartBenchmark(connection);
                    break;
                case OverClockCommandID.COMMAND_STOP_BENCHMARK:
                    lock (this.locker)
                    {
                        this.benchmarkRun++;
                        this.benchmarkRunning = false;
                        this.StoppedByUser = BitConverter.ToBoolean(request.Data, 0);
                    }
                    Console.WriteLine(this.StoppedByUser ? "Benchmark cancelled by the user" : "Benchmark stopped");
                    break;
            }
        }

        /// <summary>
        /// The 35-byte layout PageTunning decodes: Id, default, active, three flag bytes, Ratio,
        /// TrailLength, min, max, type.
        /// </summary>
        private void SendControl(PipeProtocol connection, uint id)
        {
            byte[] data = new byte[256];
            lock (this.locker)
            {
                Control control;
                if (!this.controls.TryGetValue(id, out control))
                {
                    return;
                }
                BitConverter.GetBytes(id).CopyTo(data, 0);
                BitConverter.GetBytes(control.Default).CopyTo(data, 4);
                BitConverter.GetBytes(control.Active).CopyTo(data, 8);
                data[14] = 1;
                BitConverter.GetBytes(1.0f).CopyTo(data, 15);
                BitConverter.GetBytes(control.Min).CopyTo(data, 23);
                BitConverter.GetBytes(control.Max).CopyTo(data, 27);
            }
            Reply(connection, OverClockCommandID.COMMAND_GET_TUNING_CONTROL, data);
        }

        /// <summary>
        /// Sets the proposed value when it lies within the control's bounds, and sends the
        /// proposal back with Result (offset 9) telling whether it was set.
        /// </summary>
        private void Tune(PipeProtocol connection, byte[] proposal)
        {
            byte[] data = (byte[])proposal.Clone();
            uint id = BitConverter.ToUInt32(data, 0);
            float value = BitConverter.ToSingle(data, 4);
            lock (this.locker)
            {
                Control control;
                bool applied = this.controls.TryGetValue(id, out control) && value >= control.Min && value <= control.Max;
                if (applied)
                {
                    control.Active = value;
                }
                data[9] = applied ? (byte)1 : (byte)0;
            }
            Reply(connection, OverClockCommandID.COMMAND_TUNING_RESULT, data);
        }

        private void SendMonitorData(PipeProtocol connection, MONITOR_ID id)
        {
            double value;
            switch (id)
            {
                case MONITOR_ID.CpuUtilization:
                    value = this.Utilization();
                    break;
                case MONITOR_ID.ActiveCoreCount:
                    value = ActiveCores;
                    break;
                case MONITOR_ID.MaxProcessorFrequency:
                    value = this.MaxFrequency();
                    break;
                case MONITOR_ID.CurrentProcessorFrequency:
                    lock (this.locker)
                    {
                        float ratio = this.Active(CONTROL_ID.PROCESSOR_CORE_RATIO);
                        value = (this.benchmarkRunning ? ratio : ratio / 2) / 10.0;
                    }
                    break;
                case MONITOR_ID.PackageTemperature:
                    value = this.Temperature();
                    break;
                default:
                    return;
            }
            Reply(connection, OverClockCommandID.COMMAND_GET_MONITORING_DATA, ToBytes(new MonitorData { Id = id, Value = value }));
        }

        /// <summary>
        /// Sends 0xB3 progress from 0 to 100 over a few seconds, then 0xB4 with the result, unless
        /// StopBenchmark or a later start ends the run first.
        /// </summary>
        private void StartBenchmark(PipeProtocol connection)
        {
            int run;
            lock (this.locker)
            {
                run = ++this.benchmarkRun;
                this.benchmarkRunning = true;
            }

            Thread worker = new Thread(() =>
            {
                for (int percent = 0; percent <= 100; percent += 10)
                {
                    if (!this.IsCurrentRun(run))
                    {
                        return;
                    }
                    Reply(connection, OverClockCommandID.COMMAND_BENCHMARK_PERCENT_DONE, BitConverter.GetBytes((double)percent));
                    Thread.Sleep(BenchmarkStep);
                }

                XtuBenchmarkData result;
                lock (this.locker)
                {
                    if (run != this.benchmarkRun)
                    {
                        return;
                    }
                    result = new XtuBenchmarkData
                    {
                        BenchmarkScore = this.Score(),
                        HighestCpuTemperature = this.Temperature(),
                        MaxCpuFrequency = this.MaxFrequency(),
                        Status = (int)BenchMarkStatus.BenchmarkSuccess,
                        Timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                    };
                    this.benchmarkRunning = false;
                }
                Reply(connection, OverClockCommandID.COMMAND_BENCHMARK_RUN_COMPLETE, ToBytes(result));
            });
            worker.IsBackground = true;
            worker.Start();
        }

        private bool IsCurrentRun(int run)
        {
            lock (this.locker)
            {
                return run == this.benchmarkRun;
            }
        }

        private float Active(CONTROL_ID id)
        {
            return this.controls[(uint)id].Active;
        }

        /// <summary>
        /// Five points for each per-core ratio step and two for each cache ratio step.
        /// </summary>
        private double Score()
        {
            double score = 2 * this.Active(CONTROL_ID.PROCESSOR_CACHE_RATIO);
            foreach (uint id in this.coreRatioIds)
            {
                score += 5 * this.controls[id].Active;
            }
            return score;
        }

        private double MaxFrequency()
        {
            lock (this.locker)
            {
                float ratio = 0;
                foreach (uint id in this.coreRatioIds)
                {
                    ratio = Math.Max(ratio, this.controls[id].Active);
                }
                return ratio / 10.0;
            }
        }

        private double Utilization()
        {
            lock (this.locker)
            {
                return this.benchmarkRunning ? 100 : 5;
            }
        }

        /// <summary>
        /// Warmer under the benchmark, and warmer with a raised voltage.
        /// </summary>
        private double Temperature()
        {
            lock (this.locker)
            {
                float voltage = this.Active(CONTROL_ID.PROCESSOR_VOLTAGE_OVERRIDE_TARGET);
                return (this.benchmarkRunning ? 80 : 40) + (voltage > 1 ? (voltage - 1) * 50 : 0);
            }
        }

        private static void Reply(PipeProtocol connection, OverClockCommandID id, byte[] bytes)
        {
            byte[] data = new byte[Math.Max(256, bytes.Length)];
            bytes.CopyTo(data, 0);
            connection.Write(new PipeData { commandId = (ushort)id, Data = data });
        }

        private static byte[] ToBytes(object value)
        {
            int size = Marshal.SizeOf(value);
            byte[] data = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(value, buffer, false);
                Marshal.Copy(buffer, data, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return data;
        }
    }
}
