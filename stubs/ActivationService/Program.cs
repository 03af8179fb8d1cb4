// STAND-IN: starts the refusing activation service (see RefusingActivationService.cs).
using System;
using System.Threading;

namespace TELTATRO.Stubs.ActivationService
{
    public static class Program
    {
        /// <summary>
        /// ActivationService PORT: listens on http://127.0.0.1:PORT/ until Ctrl+C.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: ActivationService PORT");
                return 2;
            }

            using (new RefusingActivationService(port))
            {
                Console.WriteLine("Activation service stand-in on http://127.0.0.1:{0}/ (refuses every request). Ctrl+C stops it.", port);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }

            return 0;
        }
    }
}
