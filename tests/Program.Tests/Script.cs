using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    // Runs a host script from the program's start and returns what the run printed.
    public static class Script
    {
        public static string Run(params string[] lines)
        {
            StringWriter output = new StringWriter();
            new ScriptRunner(output).Run(lines);
            return output.ToString();
        }
    }
}
