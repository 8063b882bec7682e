// Stand-in for the phone: starts App through PhoneHost and reads one command a line from standard
// input (tap TEXT, type FIELD TEXT, menu, back, pull, wait SECONDS, gps LAT LON, network on|off,
// quit); the screen is printed whenever it changes. End of input ends the host.
using System;
using System.Threading;

namespace QuanoVio.Host
{
    static class Program
    {
        static void Main()
        {
            var host = PhoneHost.Start(Console.WriteLine);
            new Thread(() =>
            {
                string line;
                while (!host.Ended && (line = Console.ReadLine()) != null)
                    host.Do(line);
                host.End();
            }) { IsBackground = true }.Start();
            host.EndedEvent.Wait();
        }
    }
}
