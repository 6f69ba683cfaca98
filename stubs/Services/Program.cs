// The services stand-in's start: it serves the modules' pipes on this machine until Enter is
// pressed. See README.md, "Stand-ins".
using System;

namespace Services
{
    public static class Program
    {
        public static void Main()
        {
            new PipeServer(OverClockService.PipeName, new OverClockService().Handle).Start();
            Console.WriteLine("Serving \\\\.\\pipe\\{0}. Press Enter to stop.", OverClockService.PipeName);
            Console.ReadLine();
        }
    }
}
