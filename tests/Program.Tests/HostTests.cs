using Host;
using Xunit;

namespace Program.Tests
{
    public class HostTests
    {
        [Fact]
        public void SceneWithoutRootClassIsReportedAndTheLoopRuns()
        {
            string output = Script.Run("scene scene_nowhere", "wait 1");
            Assert.Contains("scene scene_nowhere has no root class in the host's table", output);
            Assert.Contains("-- scene loaded scene_nowhere", output);
            Assert.True(UnityEngine.Time.unscaledTime >= 1f);
        }

        [Fact]
        public void UnknownLineStopsTheScriptWithItsNumber()
        {
            ScriptException e = Assert.Throws<ScriptException>(() => Script.Run("wait 0.1", "", "jump now"));
            Assert.Equal("line 3: unknown line: jump now", e.Message);
        }
    }
}
