// Stand-in for the AMD overclocking service that OverClockAMD's pages talk to. It drives no
// processor: it keeps the default and current multiplier and voltage, and computes the frequency,
// effective frequency and temperature from them. Replies are ASCII, comma-separated.
using System;
using System.Globalization;
using System.Text;
using OverClockAMD.PipeClientAMD;
using PipeClient;

namespace Services
{
    public class AmdService
    {
        private const int DefaultMultiplier = 36;
        private const double DefaultVoltage = 1.25;

        private readonly object locker = new object();
        private int multiplier = DefaultMultiplier;
        private double voltage = DefaultVoltage;

        public void Handle(PipeData request, PipeProtocol connection)
        {
            OverClockCommandID id = (OverClockCommandID)request.commandId;
            string reply;
            lock (this.locker)
            {
                switch (id)
                {
                    case OverClockCommandID.COMMAND_GetDefault:
                        reply = Format(DefaultMultiplier, DefaultVoltage, Frequency(DefaultMultiplier));
                        break;
                    case OverClockCommandID.COMMAND_GetCurrent:
                        reply = Format(this.multiplier, this.voltage, Frequency(this.multiplier));
                        break;
                    case OverClockCommandID.COMMAND_GetFrequency:
                        reply = Format(Frequency(this.multiplier));
                        break;
                    case OverClockCommandID.COMMAND_GetEffectiveFrequency:
                        // A little below the set frequency, as a loaded core averages.
                        reply = Format(Frequency(this.multiplier) * 0.97);
                        break;
                    case OverClockCommandID.COMMAND_GetTemperature:
                        reply = Format(30 + this.multiplier * 0.5 + Math.Max(0, this.voltage - 1) * 40);
                        break;
                    case OverClockCommandID.COMMAND_SetMultiper:
                        this.multiplier = (int)Math.Round(Parse(request.Data));
                        return;
                    case OverClockCommandID.COMMAND_SetVoltage:
                        this.voltage = Parse(request.Data);
                        return;
                    default:
                        return;
                }
            }
            connection.Write(new PipeData { commandId = (ushort)id, Data = Encoding.ASCII.GetBytes(reply) });
        }

        /// <summary>
        /// MHz: the multiplier times the 100 MHz reference clock.
        /// </summary>
        private static double Frequency(int multiplier)
        {
            return multiplier * 100.0;
        }

        private static string Format(params object[] values)
        {
            StringBuilder text = new StringBuilder();
            foreach (object value in values)
            {
                text.Append(Convert.ToString(value, CultureInfo.InvariantCulture)).Append(',');
            }
            return text.ToString();
        }

        private static double Parse(byte[] data)
        {
            return double.Parse(Encoding.ASCII.GetString(data), CultureInfo.InvariantCulture);
        }
    }
}
