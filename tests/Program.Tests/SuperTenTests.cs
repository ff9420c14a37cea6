using Xunit;

namespace Program.Tests
{
    // Super Ten (lobby game 12): joined from the lobby, ante, three hole cards, a raise, a win by fold (examples/Host/scripts/superten.txt).
    public class SuperTenTests
    {
        [Fact]
        public void RoundFromLobbyShowsThreePicturesAndSendsRaise()
        {
            string output = Script.Run(Script.Example("superten.txt"));
            Assert.Contains(">> sfs2x ext g_getinfo {}", output);
            Assert.Contains("m_rankValue: SUPERTEN_ANY_THREE_PICTURES", output);
            Assert.Contains(">> sfs2x ext g_act {\"act\":\"raise\",\"amount\":300}", output);
        }
    }
}
