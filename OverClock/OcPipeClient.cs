/*
 * Builds request messages for the overclocking service and writes them to the pipe through the
 * base class's protocol. Each method sets a command ID from OverClockCommandID, cast to UInt16,
 * and most also fill a zeroed 256-byte payload with their arguments at fixed offsets. A method's
 * return value only shows whether the request was written. The reply comes back separately as
 * PipeData through the DataReceived event, which MainControl subscribes to after creating the
 * client and before calling Connect.
 */
using PipeClient;
using System;
using System.Collections.Generic;
using System.Text;

namespace OverClock
{
    public class OCPipeClient : PipeClientBase,IOverclockCommand
    {
        public OCPipeClient(string path) : base(path) { }

        public bool GetMonitoringValue(UInt64 monitorId)
        {
            PipeData command = new PipeData();
            command.commandId = (UInt16)OverClockCommandID.COMMAND_GET_MONITORING_DATA;
            // The payload size is fixed at 256 bytes whatever the arguments, and the bytes that
            // are not written stay zero.
            command.Data = new byte[256];

            // BitConverter writes the 8-byte monitor ID at offset 0 in the machine's byte order; a
            // uint MONITOR_ID widens to UInt64 with its upper four bytes zero.
            BitConverter.GetBytes(monitorId).CopyTo(command.Data, 0);

            // Returns false without writing when the protocol object is null, and returns false
            // when Write fails.
            return protocol != null && protocol.Write(command);
        }

        public bool GetPhysicalCores()
        {
            PipeData command = new PipeData();
            command.commandId = (UInt16)OverClockCommandID.COMMAND_GET_PHYSICAL_CORES;
            command.Data = new byte[256];

            return protocol != null && protocol.Write(command);
        }

        public bool GetTuningControl(UInt64 controlId)
        {
            PipeData command = new PipeData();
            command.commandId = (UInt16)OverClockCommandID.COMMAND_GET_TUNING_CONTROL;
            command.Data = new byte[256];

            BitConverter.GetBytes(controlId).CopyTo(command.Data, 0);

            return protocol != null && protocol.Write(command);
        }

        public bool StartBenchmark()
        {
            PipeData command = new PipeData();
            command.commandId = (UInt16)OverClockCommandID.COMMAND_START_BENCHMARK;
            command.Data = new byte[256];


            return protocol != null && protocol.Write(command);
        }

        public bool StopBenchmark(bool userCancel)
        {
            PipeData command = new PipeData();
            command.commandId = (UInt16)OverClockCommandID.COMMAND_STOP_BENCHMARK;
            command.Data = new byte[256];

            // One byte at offset 0 tells a user's cancel from any other stop.
            BitConverter.GetBytes(userCancel).CopyTo(command.Data, 0);

            return protocol != null && protocol.Write(command);
        }

        public bool Tuning(CruiserTuningProposal proposal)
        {
            int offset = 0;

            PipeData command = new PipeData();
            command.commandId = (UInt16)OverClockCommandID.COMMAND_TUNING;
            command.Data = new byte[256];

            // The offset moves by 4, then 4, then 1, so Value starts at byte 4, Reboot is the
            // single byte at 8, and Result starts at byte 9.
            BitConverter.GetBytes(proposal.Id).CopyTo(command.Data, offset);
            offset += sizeof(UInt32);
            BitConverter.GetBytes(proposal.Value).CopyTo(command.Data, offset);
            offset += sizeof(Single);
            BitConverter.GetBytes(proposal.Reboot).CopyTo(command.Data, offset);
            offset += sizeof(Boolean);
            BitConverter.GetBytes(proposal.Result).CopyTo(command.Data, offset);

            return protocol != null && protocol.Write(command);
        }

        public bool GetCpuUsage()
        {
            PipeData command = new PipeData();
            command.commandId = (UInt16)OverClockCommandID.COMMAND_GET_CPU_USAGE;
            command.Data = new byte[256];

            return protocol != null && protocol.Write(command);
        }

        public bool GetWatchdogFailed()
        {
            PipeData command = new PipeData();
            // This request and GetXtuServiceStatus leave the payload unfilled and send just the
            // command ID.
            command.commandId = (UInt16)OverClockCommandID.COMMAND_GET_WATCHDOG_FAILED;

            return protocol != null && protocol.Write(command);
        }

        public bool GetXtuServiceStatus()
        {
            PipeData command = new PipeData();
            command.commandId = (UInt16)OverClockCommandID.COMMAND_GET_XTU_SERVICE_STATUS;

            return protocol != null && protocol.Write(command);
        }
    }
}
