/*
 * Runs the client until the form has hidden itself and its log reports the socket as Open, then
 * checks that the splash faded below 5% opacity and that the server was asked for /api/wh/today.
 */
using System.IO;
using Xunit;

namespace zalrenia.Tests
{
    public class StartTests
    {
        [Fact]
        public void The_splash_fades_and_hides_and_the_open_socket_is_logged()
        {
            using (var platform = new Platform())
            {
                MainForm form = platform.Run(f => !f.Visible && File.Exists(Identify.logFileName)
                    && File.ReadAllText(Identify.logFileName).Contains("the state: Open"));

                Assert.False(form.Visible);
                Assert.True(form.Opacity < 0.05);
                Assert.Contains("the state: Open", File.ReadAllText(Identify.logFileName));
                Assert.True(platform.Saw("GET /api/wh/today"));
            }
        }
    }
}
