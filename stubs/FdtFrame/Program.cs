// Stands in for an FDT frame application: `FdtFrame <ProgId> [key=value ...]` runs one DTM through a frame's
// sequence (see FrameSession, settings in FrameSettings) and prints each step and what came back.
using System;
using System.Linq;

namespace StandIns.FdtFrame
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: FdtFrame <ProgId> [key=value ...]");
                return 2;
            }

            try
            {
                using (var session = new FrameSession(FrameSettings.Parse(args.Skip(1)), Console.Out))
                {
                    session.Run(args[0]);
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("The frame stopped: " + ex);
                return 1;
            }
        }
    }
}
