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
}
