/*
 * Holds the numeric codes used with the overclocking pipe and the tags for its UI states.
 * OverClockCommandID values go out as commandId on requests and come in as report IDs, and
 * COMMAND_ID values use the same numbering written in hex. MONITOR_ID and CONTROL_ID values are
 * argument codes for monitoring and tuning requests.
 */
namespace OverClock
{
    /// <summary>
    /// The underlying type is int, but each value is cast to UInt16 when it is sent or compared, so
    /// any value has to fit in 16 bits; 177 to 189 do.
    /// </summary>
    public enum OverClockCommandID : int
    {
        COMMAND_START_BENCHMARK = 177,
        COMMAND_STOP_BENCHMARK = 178,
        COMMAND_BENCHMARK_PERCENT_DONE = 179,
        COMMAND_BENCHMARK_RUN_COMPLETE = 180,
        COMMAND_GET_MONITORING_DATA = 181,
        COMMAND_GET_PHYSICAL_CORES = 182,
        COMMAND_GET_TUNING_CONTROL = 183,
        COMMAND_TUNING = 184,
        COMMAND_TUNING_RESULT = 185,
        COMMAND_GET_CPU_USAGE = 186,
        COMMAND_GET_WATCHDOG_FAILED = 187,
        COMMAND_GET_XTU_SERVICE_STATUS = 188,
        COMMAND_XTU_SERVICE_STATUS_REPORT = 189,
    }

 
    /// <summary>
    /// Reply codes that PageTunning switches on. Each is the commandId of the reply to one
    /// OverClockCommandID request.
    /// </summary>
    public enum COMMAND_ID : ushort
    {
        /// <summary>Reply to COMMAND_GET_PHYSICAL_CORES: the active-core count as a UInt32.</summary>
        GET_TUNING_USENUM_EX = 0xB6,
        /// <summary>Reply to COMMAND_GET_TUNING_CONTROL: the 35-byte control layout.</summary>
        GET_TUNING_CONTROLSETTING_ALL_EX = 0xB7,
        /// <summary>Reply to COMMAND_TUNING: the proposal sent back, with Result at offset 9.</summary>
        GET_TUNING_CONTROLSETTING_EX = 0xB9,
    }

    /// <summary>
    /// Without explicit values these members number 0, 1 and 2 in the order they are declared, so
    /// reordering them changes their numbers.
    /// </summary>
    public enum LAYOUT_MODE
    {
        ADVANCED,
        NORMAL,
        RESTORE_TO_DEFAULT_OK,
    }

    /// <summary>
    /// The uint values widen to UInt64 when they are passed to GetMonitoringValue and sit in the
    /// low four bytes of the payload.
    /// </summary>
    public enum MONITOR_ID : uint
    {
        CpuUtilization = 0x00000000,
        ActiveCoreCount = 0x00000004,
        MaxProcessorFrequency = 0x00000005,
        CurrentProcessorFrequency = 0x00000006,
        PackageTemperature = 0xA0F00301,

    }

    public enum BenchMarkStatus : int
    {
        BenchmarkCanceledByUser = 0,
        BenchmarkFailed = 1,
        BenchmarkCanceledByMonitors = 2,
        BenchmarkSuccess = 3,
    }

    public enum CONTROL_ID: uint
    {
        CORE_RATIO_01 = 0x0000001D,
        CORE_RATIO_02 = 0x0000001E,
        CORE_RATIO_03 = 0x0000001F,
        CORE_RATIO_04 = 0x00000020,
        CORE_RATIO_05 = 0x0000002A,
        CORE_RATIO_06 = 0x0000002B,
        CORE_RATIO_07 = 0x00000060,
        CORE_RATIO_08 = 0x00000061,
        CORE_RATIO_09 = 0x0000006B,
        CORE_RATIO_10 = 0x0000006C,
        REFERENCE_CLOCK_FREQUENCY = 0x00000001,
        PROCESSOR_VOLTAGE_OVERRIDE_TARGET = 0x00000002,
        PROCESSOR_CACHE_RATIO = 0x0000004c,
        PROCESSOR_CORE_RATIO = 0xD0000005,
        ACTIVE_CORE_COUNT = 0x00000004,
        PROCESSOR_CORE_VOLTAGE_MODE = 0x00000058,
    }

    /// <summary>
    /// The members number 0 to 3 in the order they are declared.
    /// </summary>
    public enum TUTORIAL_MODE 
    {
        JOYRIDE_BENCHMARK_FIRST,
        JOYRIDE_TUNNING,
        JOYRIDE_BENCHMARK_SECOND,
        JOYRIDE_DONE,
    }
}
