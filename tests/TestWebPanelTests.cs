/*
 * Presses each button of the "TestWeb" scene through "gui" commands, with a short wait after each,
 * and checks that every server answer was logged with code 0.
 */
using System.Net.Http;
using Xunit;

namespace JumpWarrior.Tests
{
    public class TestWebPanelTests
    {
        [Fact]
        public void EachPanelButtonReachesTheServerAndLogsItsAnswer()
        {
            using var game = new GameSession().Start("TestWeb");
            game.Run("wait 0.1", "gui authorized v3", "wait 0.1", "gui save v3", "wait 0.1", "gui purchase", "wait 0.1",
                "gui add rank v2", "wait 0.1", "gui get rank", "wait 0.1");
            // The season is ended through the server's admin endpoint before the mail buttons are
            // pressed.
            new HttpClient().GetStringAsync("http://127.0.0.1:" + game.Server.Port + "/admin/end-season").Wait();
            game.Run("gui get mail", "wait 0.1", "gui accept mail", "wait 0.1");

            string log = game.Log.ToString();
            // Pulls the share key out of the logged JSON.
            string shareKey = System.Text.RegularExpressions.Regex.Match(log, "\"share_key\":\"([A-Z0-9]+)\"").Groups[1].Value;
            Assert.NotEmpty(shareKey);
            // The key must also appear alone on a log line, so CRLF line endings are reduced to LF
            // first.
            Assert.Contains("\n" + shareKey + "\n", log.Replace("\r", ""));
            Assert.Contains("<Armor>", log);
            foreach (string answer in new[] { "Purchase", "AddTimeattackRank", "GetTimeattackRank", "GetMail", "AcceptMail" })
                Assert.Contains("( " + answer + " code=0 ) received!", log);
        }
    }
}
