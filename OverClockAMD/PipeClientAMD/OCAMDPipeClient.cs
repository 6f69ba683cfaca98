using System;
using System.Globalization;
using System.Text;
using PipeClient;

namespace OverClockAMD.PipeClientAMD
{
    /// <summary>
    /// Requests and replies on the AMD service's pipe. Payloads are ASCII, comma-separated.
    /// </summary>
    public enum OverClockCommandID : ushort
    {
        COMMAND_X = 1,
        COMMAND_GetDefault,
        COMMAND_GetCurrent,
        COMMAND_GetMultiper,
        COMMAND_SetMultiper,
        COMMAND_GetVoltage,
        COMMAND_SetVoltage,
        COMMAND_GetFrequency,
        COMMAND_GetEffectiveFrequency,
        COMMAND_GetTemperature,
    }

    /// <summary>
    /// Each request only writes a command and returns whether the write succeeded; answers arrive
    /// through DataReceived.
    /// </summary>
    public class OCAMDPipeClient : PipeClientBase
    {
        public const string PipeName = "CruiserPipeOCAMD";

        public OCAMDPipeClient(string path) : base(path) { }

        /// <summary>
        /// Answered with "multiplier,voltage,frequency,".
        /// </summary>
        public bool GetDefault()
        {
            return Send(OverClockCommandID.COMMAND_GetDefault, null);
        }

        /// <summary>
        /// Answered with "multiplier,voltage,frequency," as the processor runs now.
        /// </summary>
        public bool GetCurrent()
        {
            return Send(OverClockCommandID.COMMAND_GetCurrent, null);
        }

        public bool GetFrequency()
        {
            return Send(OverClockCommandID.COMMAND_GetFrequency, null);
        }

        public bool GetEffectiveFrequency()
        {
            return Send(OverClockCommandID.COMMAND_GetEffectiveFrequency, null);
        }

        public bool GetTemperature()
        {
            return Send(OverClockCommandID.COMMAND_GetTemperature, null);
        }

        public bool SetMultiper(double multiplier)
        {
            return Send(OverClockCommandID.COMMAND_SetMultiper, multiplier.ToString(CultureInfo.InvariantCulture));
        }

        public bool SetVoltage(double voltage)
        {
            return Send(OverClockCommandID.COMMAND_SetVoltage, voltage.ToString(CultureInfo.InvariantCulture));
        }

        private bool Send(OverClockCommandID id, string payload)
        {
            PipeData command = new PipeData();
            command.commandId = (UInt16)id;
            command.Data = payload == null ? null : Encoding.ASCII.GetBytes(payload);

            return protocol != null && protocol.Write(command);
        }
    }
}
