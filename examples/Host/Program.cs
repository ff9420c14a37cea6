// The host's part (what Unity does): runs one script of plain lines on the simulated engine.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: dotnet run --project examples/Host -- <script>");
                return 2;
            }
            try
            {
                new ScriptRunner(Console.Out).Run(File.ReadAllLines(args[0]));
                return 0;
            }
            catch (ScriptException e)
            {
                Console.Error.WriteLine("script: " + e.Message);
                return 1;
            }
        }
    }
}
