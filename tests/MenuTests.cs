/*
 * Drives the start screen, options, credits, EULA page, achievement pop-ups, reminder
 * notifications and GUI panel rules with scripted input, then checks screen names, drawn items,
 * log lines and saved state. Every test here starts with ToStartScreen, feeds commands such as
 * click, press, release, key, tap, pause and wait to Run, and reads Host.Drawn and Host.Log
 * afterwards. Restart is used where a setting, a reset or an achievement has to outlive a restart
 * of the game.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    static ProfileManager.Profile Profile
    {
        get { return ProfileManager.Instance.GetCurProfile(); }
    }

    /// <summary>
    /// Counts log lines that contain the text anywhere, so a fragment such as the end of an
    /// achievement id matches every line mentioning it.
    /// </summary>
    static int Count(string _text)
    {
        return Host.Log.Count(_l => _l.Contains(_text));
    }

    [Fact]
    public void StartScreenOpensOptionsAndCreditsAndAsksBeforeQuitting()
    {
        ToStartScreen();
        Run("click Options", "wait 0.1");
        Assert.Equal("OptionsScreen", ScreenName);
        Run("click Back", "wait 0.1", "click Credits", "wait 0.5");
        Assert.Equal("CreditsScreen", ScreenName);
        Assert.Contains(Host.Drawn, _d => _d.Content == "Curiosity is Harmless");
        Run("click back", "wait 0.1", "click Credits", "wait 0.1", "click back", "wait 0.1");
        // Credits are opened twice, yet the achievement is logged once, so the second visit must
        // not report it again.
        Assert.Equal(1, Count("wakethecat.curiosity"));

        // While the dialog shows, Play behind it does not click; No stays, Yes quits.
        Run("key escape", "wait 0.1", "click Play", "click no", "wait 0.1");
        Assert.Equal("StartScreen", ScreenName);
        Assert.False(Drawn("yes"));
        Run("key escape", "wait 0.1", "click yes", "wait 1");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void OptionsKeepChecksAndMusicResetOnHoldRestoreAndEula()
    {
        ToStartScreen();
        Run("click Options", "wait 0.1", "click MusicCheckBox", "click NotificationCheckBox");
        // Unchecking music stops the cat_f track at once; the notification box is turned off in
        // the same step and checked after the restart.
        Assert.True(Logged("cat_f stops"));
        Restart();
        ToStartScreen();
        // The music setting was kept across the restart, so the start screen does not start the
        // track.
        Assert.False(Logged("cat_f plays"));
        Run("click Options", "wait 0.1");
        Assert.Contains(Host.Drawn, _d => _d.Object == "MusicCheckBox" && _d.Content == "off");
        Assert.Contains(Host.Drawn, _d => _d.Object == "SoundCheckBox" && _d.Content == "on");
        Run("click MusicCheckBox");
        // Checking music again plays the track, while the notification setting stays off from
        // before the restart.
        Assert.True(Logged("cat_f plays") && OptionsManager.Instance.mMusicOn && !OptionsManager.Instance.mNotificationsOn);

        Profile.AddLevelDone(0, 0, 3, 1500, 20);
        // Reset needs a held yes: the first try answers no, and the second holds yes for only 2
        // seconds, which is too short, so the done level survives.
        Run("click ResetGame", "wait 0.1", "click no", "click ResetGame", "wait 0.1", "press yes", "wait 2", "release yes");
        Assert.Equal("OptionsScreen", ScreenName);
        Assert.Equal(1, Profile.GetDoneLevelsCount());
        // Held for 3.1 seconds the reset goes through, so the needed hold lies above 2 and at most
        // 3.1 seconds; it ends on the start screen with no levels done.
        Assert.Equal("", Run("click ResetGame", "wait 0.1", "press yes", "wait 3.1", "release yes"));
        Assert.Equal("StartScreen", ScreenName);
        Assert.Equal(0, Profile.GetDoneLevelsCount());

        Run("wait 0.1", "click Options", "wait 0.1", "click Restore", "wait 0.1");
        // Restore shows a message that is gone one second later.
        Assert.True(Drawn("message") && Logged("Google Play: restore"));
        Run("wait 1");
        Assert.False(Drawn("message"));
        Run("click EULA", "wait 0.1");
        Assert.Equal("EULAScreen", ScreenName);
        // Escape steps back one screen at a time: EULA to options, then options to start.
        Run("key escape", "wait 0.1", "key escape", "wait 0.1");
        Assert.Equal("StartScreen", ScreenName);
    }

    [Fact]
    public void EulaPageOpensItsLinksAndGoesBackToTheOptions()
    {
        ToStartScreen();
        // The second EULA click hits the link on the EULA page itself; with Policy and Terms that
        // makes three opened addresses.
        Run("click Options", "wait 0.1", "click EULA", "wait 0.1", "click EULA", "click Policy", "click Terms");
        Assert.Equal(3, Count("Application.OpenURL http://legal."));
        Run("click back", "wait 0.1");
        Assert.Equal("OptionsScreen", ScreenName);
        Run("click EULA", "wait 0.1", "key escape", "wait 0.1");
        Assert.Equal("OptionsScreen", ScreenName);
    }

    [Fact]
    public void CreditsGoBackOnBackOrEscape()
    {
        ToStartScreen();
        Run("click Credits", "wait 0.1", "click back", "wait 0.1");
        Assert.Equal("StartScreen", ScreenName);
        Run("click Credits", "wait 0.1", "key escape");
        Assert.True(ScreenName == "StartScreen" && Drawn("Play"));
    }

    [Fact]
    public void AchievementsPopUpOneAfterTheOther()
    {
        ToStartScreen();
        AchievementManager.Instance.AchievementDone("com.zalrizo.wakethecat.hint");
        AchievementManager.Instance.AchievementDone("com.zalrizo.wakethecat.sleepy");
        // Two achievements done at once are queued: after 0.5 seconds only the first is shown,
        // with its icon.
        Run("wait 0.5");
        Assert.Contains(Host.Drawn, _d => _d.Content == "I get the hint");
        Assert.Contains(Host.Drawn, _d => _d.Object == "AchievementIcon" && _d.Content == "GUI/Achivement_02");
        Assert.DoesNotContain(Host.Drawn, _d => _d.Content == "Sleepy Kitty");
        // Two seconds later the second has replaced the first, and two seconds after that the
        // pop-up screen is gone.
        Run("wait 2");
        Assert.Contains(Host.Drawn, _d => _d.Content == "Sleepy Kitty");
        Assert.DoesNotContain(Host.Drawn, _d => _d.Content == "I get the hint");
        Run("wait 2");
        Assert.False(Drawn("AchievementScreen"));
    }

    [Fact]
    public void RemindersAreScheduledOnPauseAndCancelledOnResumeUnlessOff()
    {
        ToStartScreen();
        Run("pause");
        LocalNotification[] scheduled = NotificationServices.scheduledLocalNotifications;
        // Pausing schedules exactly one reminder, whose text contains one of these fragments.
        Assert.Single(scheduled);
        Assert.Contains(new[] { "asleep", "Wake your", "forget", "bored" }, scheduled[0].alertBody.Contains);
        Run("resume");
        // Resuming cancels it; with the notification box unchecked, a later pause schedules none.
        Assert.Empty(NotificationServices.scheduledLocalNotifications);
        Run("click Options", "wait 0.1", "click NotificationCheckBox", "pause");
        Assert.Empty(NotificationServices.scheduledLocalNotifications);
    }

    [Fact]
    public void AnAchievementIsDoneOnceEvenAfterARestart()
    {
        ToStartScreen();
        // Two pushes from the episode screen log the happy kitty achievement once, and a push from
        // a level logs sleepy once.
        AchievementManager.Instance.PushTheCat(AchievementManager.CatPosition.EPISODE_SCREEN);
        AchievementManager.Instance.PushTheCat(AchievementManager.CatPosition.EPISODE_SCREEN);
        AchievementManager.Instance.PushTheCat(AchievementManager.CatPosition.LEVEL);
        Assert.True(Count("wakethecat.happykitty") == 1 && Count("wakethecat.sleepy") == 1);
        Restart();
        ToStartScreen();
        AchievementManager.Instance.PushTheCat(AchievementManager.CatPosition.EPISODE_SCREEN);
        Run("wait 0.1");
        // The count drops from one to zero across Restart, so the log starts empty and the push
        // after it reports nothing and shows no pop-up, while the saved key for the other
        // achievement remains.
        Assert.Equal(0, Count("wakethecat.happykitty"));
        Assert.True(PlayerPrefs.HasKey("achievement_com.zalrizo.wakethecat.sleepy"));
        Assert.False(Drawn("AchievementScreen"));
    }

    [Fact]
    public void DisabledButtonDoesNotClick()
    {
        ToStartScreen();
        GameObject.Find("Options").GetComponent<GuiButton>().SetEnabled(false);
        Run("click Options", "wait 0.1");
        Assert.Equal("StartScreen", ScreenName);
        // A disabled button is still drawn, at alpha below 1, and a click on it leaves the start
        // screen showing.
        Assert.Contains(Host.Drawn, _d => _d.Object == "Options" && _d.Alpha < 1f);
    }

    [Fact]
    public void FullScreenArtIsCroppedToTheScreenAndChildrenFollowTheirParentsClip()
    {
        ToStartScreen();
        // Portrait: a 2048 x 1536 full-screen texture laid on 1024 x 768 samples half of each side.
        Screen.width = 768;
        Screen.height = 1024;
        try
        {
            GuiPanel art = new GameObject("Art").AddComponent<GuiPanel>();
            art.mFullScreen = true;
            art.mTexture = new Texture2D(2048, 1536);
            Run("wait 0.1");
            // The sampled rectangle is centred: half of each side, with 0.25 cut from both ends.
            Assert.Equal(new Rect(0.25f, 0.25f, 0.5f, 0.5f), Host.Drawn.Last(_d => _d.Object == "Art").TexCoords);
        }
        finally
        {
            // Screen size goes back to 1024 x 768 even when the check fails, so the rest of this
            // test runs at that size.
            Screen.width = 1024;
            Screen.height = 768;
        }

        // The parent panel plays a 0.5 second Show clip on start; the child has an Animation with
        // no clip of its own.
        GameObject parent = new GameObject("Parent");
        parent.AddComponent<Animation>().AddClip(new AnimationClip { name = "Show", length = 0.5f }, "Show");
        parent.AddComponent<GuiPanel>().mStartAnimation = "Show";
        GameObject child = new GameObject("Child");
        child.transform.parent = parent.transform;
        child.AddComponent<Animation>();
        GuiPanel childPanel = child.AddComponent<GuiPanel>();
        Run("wait 0.2");
        // At 0.2 seconds the child counts as animating and is not clickable because its parent
        // still plays; at 0.7 seconds both have ended.
        Assert.True(childPanel.AnimationPlaying && !childPanel.Clickable);
        Run("wait 0.5");
        Assert.True(!childPanel.AnimationPlaying && childPanel.Clickable);
    }
}
