using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    // Runs host script lines from the program's start and gives what the run printed.
    public class Script
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly ScriptRunner _runner;

        public Script()
        {
            _runner = new ScriptRunner(_output);
        }

        public string Output
        {
            get { return _output.ToString(); }
        }

        public Script Do(params string[] lines)
        {
            _runner.Run(lines);
            return this;
        }

        public static string Run(params string[] lines)
        {
            return new Script().Do(lines).Output;
        }

        // The lines of one of the example scripts in examples/Host/scripts.
        public static string[] Example(string name)
        {
            DirectoryInfo dir = new DirectoryInfo(System.AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Program.sln")))
                dir = dir.Parent;
            return File.ReadAllLines(Path.Combine(dir.FullName, "examples", "Host", "scripts", name));
        }
    }
}
