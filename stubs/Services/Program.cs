// The services stand-in's start: it serves the modules' pipes on this machine until Enter is
// pressed. See README.md, "Stand-ins".
using System;
using LorreNo.PipeClient;
using OverClockAMD.PipeClientAMD;

namespace Services
{
    public static class Program
    {
        public static void Main()
        {
            new PipeServer(OverClockService.PipeName, new OverClockService().Handle).Start();
            new PipeServer(MacroKeyPipeClient.PipeName, new KeyboardService().Handle).Start();
            new PipeServer(OCAMDPipeClient.PipeName, new AmdService().Handle).Start();
            Console.WriteLine("Serving the pipes {0}, {1} and {2}. Press Enter to stop.", OverClockService.PipeName, MacroKeyPipeClient.PipeName, OCAMDPipeClient.PipeName);
            Console.ReadLine();
        }
    }
}
