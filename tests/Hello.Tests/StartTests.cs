using Xunit;

public class StartTests
{
    [Fact]
    public void TheProgramStartsAtTheLaunchScreen()
    {
        using var s = new Session();
        string screen = s.WaitShow("OnLineLogin [button]", "Canvas/LaunchPage");
        Assert.Contains("Account [input: ]", screen);
        Assert.Contains("Password [input: ]", screen);
        Assert.Contains("Register [button]", screen);
    }

    [Fact]
    public void ASignedInUserReachesTheMainPage()
    {
        using var s = new Session();
        s.SignIn();
        Assert.Contains("ResBtn", s.Show("Canvas/MainPage"));
    }
}
