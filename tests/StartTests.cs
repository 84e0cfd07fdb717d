using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartShowsBothLogosThenTheStartScreenWithMusic()
    {
        ToStartScreen();

        Assert.True(Host.Log.IndexOf("Logo: Zalrizo") < Host.Log.IndexOf("Logo: SylaRia"));
        Assert.True(Logged("Loading level main_menu"));
        Assert.True(Logged("Flurry: session started"));
        Assert.True(Logged("cat_f plays"));
        Assert.True(Drawn("Play") && Drawn("Options") && Drawn("Credits"));
    }
}
