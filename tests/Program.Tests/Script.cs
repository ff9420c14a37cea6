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

    }
}
