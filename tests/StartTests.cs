/*
 * Checks the start-up path from both logos to the main menu with its music, cutting the logos
 * short, LevelManager's loading state, and stopping a sound that was played twice.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartShowsBothLogosThenTheStartScreenWithMusic()
    {
        ToStartScreen();

        // The first logo is logged before the second.
        Assert.True(Host.Log.IndexOf("Logo: Zalrizo") < Host.Log.IndexOf("Logo: SylaRia"));
        Assert.True(Logged("Loading level main_menu"));
        Assert.True(Logged("Flurry: session started"));
        Assert.True(Logged("cat_f plays"));
        Assert.True(Drawn("Play") && Drawn("Options") && Drawn("Credits"));
    }

    [Fact]
    public void ATapAndEscapeCutTheLogosShort()
    {
        Run("wait 0.1", "tap 10 10", "key escape");

        Assert.True(Logged("Logo: SylaRia"));
        Assert.True(Logged("Loading level main_menu"));
        // A tap and escape skip both logos, so the menu loads within half a second of game time.
        Assert.True(Time.time < 0.5f);
    }

    [Fact]
    public void LevelManagerLoadsANewSceneAndReloadsOnRequest()
    {
        ToStartScreen();
        LevelManager manager = CoreObject.GetComponent<LevelManager>();

        // Loading the scene already shown starts no load; a reload does and finishes within half a
        // second, and after UnloadCurLevel the same name loads again.
        manager.LoadLevel("main_menu");
        Assert.False(manager.IsInLoadProgress());

        manager.ReloadLevel("main_menu");
        Assert.True(manager.IsInLoadProgress());
        Run("wait 0.5");
        Assert.False(manager.IsInLoadProgress());

        manager.UnloadCurLevel();
        manager.LoadLevel("main_menu");
        Assert.True(manager.IsInLoadProgress());
    }

    [Fact]
    public void AUniqueSoundPlayedAgainKeepsNoSourceSoStoppingItLeavesOtherSounds()
    {
        ToStartScreen();
        SoundSystem.Instance.PlaySound("OpenDoor");
        SoundSystem.Instance.PlaySound("OpenDoor");
        SoundSystem.Instance.PlaySound("Star", false);
        SoundSystem.Instance.StopSound("OpenDoor");
        // Stopping the repeated unique sound leaves the Star sound playing.
        Assert.True(Logged("OpenDoor stops") && !Logged("Star stops"));
    }
}
