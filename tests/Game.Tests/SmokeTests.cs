using UnityEngine;
using Xunit;

public class SmokeTests
{
    [Fact]
    public void Start()
    {
        G.Start(server: true);
        string s = G.Run("screen");
        System.Console.Error.WriteLine(s);
        Assert.Contains("StartButton", s);
    }
}
