using Xunit;

public class StartScreenTests
{
    [Fact]
    public void StartScreenShowsLogoAndButtons()
    {
        using (var host = new HostRun())
        {
            string screen = host.Play("wait 1", "show");
            Assert.Contains("sprite logo", screen);
            Assert.Contains("PlayButton", screen);
            Assert.Contains("Settings", screen);
            Assert.DoesNotContain("ERROR", screen);
        }
    }
}
