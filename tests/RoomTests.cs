/*
 * Tests the room browser, the level picker, the unlock purchase flow, star counting and saving of
 * progress. Scripted tests reach the rooms through Play and read state back with the Room, Text
 * and Door helpers, while two tests call star counting, level openness and the level XML parser
 * directly with no scene loaded. FirstLevelDone stores a done first level and saves the profile,
 * so the progress is in place when the room browser shows it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RoomTests : GameTest
{
    static ProfileManager.Profile Profile
    {
        get { return ProfileManager.Instance.GetCurProfile(); }
    }

    static int Room
    {
        // Reads the current room number from the scene's MainMenuManager; with none in the scene
        // the cast yields null and reading the field throws.
        get { return ((MainMenuManager)Object.FindObjectOfType(typeof(MainMenuManager))).mCurRoomNum; }
    }

    static string Text(string _name, string _kind = null)
    {
        // Takes the newest drawn item with that object name, and with that kind when one is given;
        // Last throws when nothing matches, which fails the test.
        return Host.Drawn.Last(_d => _d.Object == _name && (_kind == null || _d.Kind == _kind)).Content;
    }

    void Turn(string _button, int _times)
    {
        // Each turn is a click followed by a one second wait, so Turn("Right", 2) runs click
        // Right, wait 1, click Right, wait 1.
        Run(Enumerable.Repeat(new[] { "click " + _button, "wait 1" }, _times).SelectMany(_c => _c).ToArray());
    }

    static EpisodeDoor Door(int _room)
    {
        return GameObject.Find("door" + _room).GetComponent<EpisodeDoor>();
    }

    /// <summary>A done first level with that score, saved as a played level is.</summary>
    static void FirstLevelDone(int _score)
    {
        Profile.AddLevelDone(0, 0, 3, _score, 20);
        // Saved so the done level is part of the stored progress, as after a level really played.
        ProfileManager.Instance.SaveProfile();
    }

    [Fact]
    public void ComicsOnANewProfileLeadToTheFirstRoomThenPlayOpensTheLastEpisode()
    {
        ToStartScreen();
        // The tap is away from the first door: its release reaches the room browser as a tap there.
        foreach (string skip in new[] { "tap 100 100", "key escape", "wait 6" })
        {
            // No level is done yet, so each Play shows the comics again, and each way of skipping
            // them lands in room 1.
            Run("click Play", "wait 0.5");
            Assert.Equal("ComicsScreen", ScreenName);
            Run(skip, "wait 1");
            Assert.Equal("EpisodeScreen", ScreenName);
            Assert.Equal(1, Room);
            // Escape leaves the room browser so the next pass can click Play again.
            Run("key escape", "wait 0.5");
        }

        // A score of 1600 gives three stars, enough to open the kitchen door in room 2.
        FirstLevelDone(1600);
        Run("click Play", "wait 1", "click Right", "wait 1", "click door2", "wait 1.5");
        Assert.Equal("kitchen", CoreObject.GetComponent<LevelsScreen>().Data.TryGetData<Episode>("episode").Name);
        // Once the kitchen has been entered, Play skips the comics and lands in room 2, the last
        // episode visited.
        Run("key escape", "wait 0.5", "key escape", "wait 0.5", "click Play", "wait 1.5");
        Assert.Equal("EpisodeScreen", ScreenName);
        Assert.Equal(2, Room);
    }

    [Fact]
    public void RoomBrowserTurnsCountsStarsOpensDoorsAndOffersTheUnlock()
    {
        ToStartScreen();
        Run("click MenuKitten", "wait 0.5");
        Assert.Equal("Happy Kitty", Text("AchievementName"));

        // 1000 points give two stars, shown in the Stars counter and too few for door 2 further
        // down.
        FirstLevelDone(1000);
        Run("click Play", "wait 1");
        Assert.Equal("2", Text("Stars"));
        Assert.False(Drawn("Left"));
        // A leftward drag of 200 from the first door swipes to room 2.
        Run("drag door1 -200 0", "wait 1");
        Assert.Equal(2, Room);
        Turn("Right", 4);
        // Four turns right from room 2 reach room 6, the last, where the Right button is no longer
        // drawn.
        Assert.Equal(6, Room);
        Assert.False(Drawn("Right"));
        // One slide to the first room on Play, one for the swipe, one for each turn.
        Assert.Equal(6, Host.Log.Count(_l => _l.Contains("RoomSlide plays")));
        Turn("Left", 4);
        Assert.Equal(2, Room);

        Run("click door2", "wait 1.5");
        // With two stars door 2 refuses and offers the unlock purchase instead.
        Assert.Equal("You don't have enough stars. Earn more by playing the levels, or unlock all levels for N/A.", Text("message"));
        Run("click yes", "wait 1");
        Assert.True(Logged("IAP Failed : levels_opened not paid"));
        // The purchase fails here, so the door stays closed.
        Assert.True(Door(2).mIsClosed);
        Run("click unlock", "wait 0.2");
        Assert.Equal("Unlock all levels for N/A?", Text("message"));
        Run("click no", "click back", "wait 0.5");
        Assert.Equal("StartScreen", ScreenName);

        Run("click Play", "wait 1", "click door1");
        // Door 1 plays its opening animation first, and the hall level picker shows once it ends.
        Assert.True(Door(1).animation.IsPlaying("doors_open01"));
        Run("wait 1.5");
        Assert.Equal("GUI/LevelsScreen/hall_bg", Text("background"));
        Run("key escape", "wait 0.5", "key escape", "wait 0.5");
        Assert.Equal("StartScreen", ScreenName);
    }

    [Fact]
    public void LevelPickerStartsOpenLevelsOffersLockedOnesAndGoesBackToTheRoom()
    {
        ToStartScreen();
        FirstLevelDone(1600);
        Run("click Play", "wait 1", "click Right", "wait 1", "click door2", "wait 1.5");
        // With only level 1 done, level 2 shows a lock icon and no number label.
        Assert.Equal("GUI/LevelsScreen/level_icon_lock", Text("level2", "texture"));
        Assert.DoesNotContain(Host.Drawn, _d => _d.Object == "level2" && _d.Kind == "label");
        Run("click level2", "wait 0.2");
        Assert.Equal("Unlock all levels for N/A?", Text("message"));
        Run("click yes", "wait 1");
        Assert.True(Logged("IAP Failed : levels_opened not paid"));
        Assert.Equal("GUI/LevelsScreen/level_icon_lock", Text("level2", "texture"));

        // Escape from the picker, and its back button, both return to room 2.
        Run("key escape", "wait 0.5");
        Assert.Equal("EpisodeScreen", ScreenName);
        Assert.Equal(2, Room);
        Run("click door2", "wait 1.5", "click back", "wait 0.5");
        Assert.Equal(2, Room);
        Run("click door2", "wait 1.5", "click level1", "wait 0.5");
        // Level 1 of the kitchen is logged as 2-1, episode and level counted from one, and loads
        // the kitchen_1 scene.
        Assert.True(Logged("Flurry: event Start Level {Level=2-1}"));
        Assert.True(Logged("Loading level kitchen_1"));
    }

    [Fact]
    public void AReportedPurchaseOpensEveryDoorAndLevel()
    {
        ToStartScreen();
        Run("click Play", "wait 0.5", "key escape", "wait 1", "click unlock", "wait 0.2", "click yes");
        // The store's success report is called directly after yes, as if the purchase went
        // through.
        InAppPurchase.Instance.mInAppGoogle.Success(OptionsManager.LevelsOpenedId);
        Run("wait 1");
        // The unlock button is gone and door 2 is open with no stars earned.
        Assert.False(Drawn("unlock"));
        Assert.False(Door(2).mIsClosed);

        Run("click Right", "wait 1", "click door2", "wait 1.5");
        // Level 2 now shows its numbered icon and label, and starts as 2-2.
        Assert.Equal("GUI/LevelsScreen/level_icon2", Text("level2", "texture"));
        Assert.Equal("2", Text("level2", "label"));
        Run("click level2", "wait 0.5");
        Assert.True(Logged("Flurry: event Start Level {Level=2-2}"));
    }

    [Fact]
    public void StarsCountFromThresholdsAndLevelsOpenInOrder()
    {
        // Thresholds traced: 459 gives 0 stars, 460 to 999 give 1, 1000 to 1539 give 2, and 1540
        // gives 3.
        Assert.Equal(new[] { 0, 1, 1, 2, 2, 3 }, new[] { 459, 460, 999, 1000, 1539, 1540 }.Select(Core.GetStarsCount));

        // This test loads no scene, so an OptionsManager is made directly before
        // OptionsManager.Instance is used further down.
        new OptionsManager();
        ProfileManager.Profile profile = new ProfileManager.Profile(new ProfileManager.GameResult());
        profile.AddLevelDone(0, 0, 3, 1540, 20);
        profile.AddLevelDone(0, 1, 3, 459, 20);
        profile.AddLevelDone(1, 0, 3, 1000, 20);
        // The expected counts equal the threshold stars summed over episodes from the first
        // argument up to, not including, the second: 3 + 0 + 2 = 5, then 3 for episode 0 alone and
        // 2 for episode 1 alone.
        Assert.Equal(new[] { 5, 3, 2 }, new[] { profile.GetCurStars(0, 2), profile.GetCurStars(0, 1), profile.GetCurStars(1, 2) });

        Assert.True(profile.LevelOpened(1, 1));
        Assert.False(profile.LevelOpened(1, 2));
        Assert.True(profile.AllLevelsOpened(2, 2));
        Assert.False(profile.AllLevelsOpened(2, 3));
        // Without the purchase flag the range (2, 3) is not open; with mLevelsOpened set even (3,
        // 5) is.
        OptionsManager.Instance.mLevelsOpened = true;
        Assert.True(profile.AllLevelsOpened(3, 5));
    }

    [Fact]
    public void LevelDataChainsLevelsWithinEachEpisode()
    {
        LevelsSet set = LevelSetParser.GetLevelSet("Xml/Levels");

        // The level file holds hall then kitchen; the first needs no stars to open and the second
        // needs some.
        Assert.Equal(new[] { "hall", "kitchen" }, set.Episodes.Select(_e => _e.Name));
        Assert.Equal(0, set.Episodes[0].NeedToOpen);
        Assert.True(set.Episodes[1].NeedToOpen > 0);
        foreach (Episode episode in set.Episodes)
        {
            for (int i = 0; i < episode.Levels.Count; i++)
                Assert.Same(i + 1 < episode.Levels.Count ? episode.Levels[i + 1] : null, episode.Levels[i].NextLevel);
        }
        // A missing resource path gives null instead of throwing.
        Assert.Null(LevelSetParser.GetLevelSet("Xml/None"));
    }

    [Fact]
    public void ProgressSurvivesSavingAndLoading()
    {
        ToStartScreen();
        Profile.AddLevelDone(0, 0, 3, 1500, 40);
        Profile.AddLevelDone(0, 1, 5, 1300, 60);
        Profile.AddLevelDone(1, 0, 2, 1600, 30);
        Profile.mLastEpisode = 1;
        ProfileManager.Instance.SaveProfile();

        new ProfileManager().LoadAllProfiles();
        // Saved format traced: story, then for each episode its index, a dash and space-separated
        // level/ravels/score/seconds entries, each episode closed by " :".
        Assert.Equal("story:0-0/3/1500/40 1/5/1300/60 :1-0/2/1600/30 :", PlayerPrefs.GetString("Player_progress"));
        // Reloaded totals: scores 1500 + 1300 + 1600 = 4400, seconds 40 + 60 + 30 = 130, three
        // levels done, last episode 1.
        Assert.Equal(new[] { 1, 4400, 130, 3 }, new[] { Profile.mLastEpisode, Profile.CurScores, Profile.TimeLevelsDone, Profile.GetDoneLevelsCount() });
        // The third AddLevelDone argument comes back as mRavelsCount and the fifth as mSeconds.
        Assert.Equal(new[] { 5, 1300, 60 }, Profile.GetDoneLevels(0).Where(_l => _l.mLevel == 1).Select(_l => new[] { _l.mRavelsCount, _l.mScore, _l.mSeconds }).Single());
    }
}
