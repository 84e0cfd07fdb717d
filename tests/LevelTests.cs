/*
 * Tests that drive the game through text commands, from the start screen into levels, and check
 * screen names, drawn text, log lines, time scale and saved progress. ToLevel walks the menus into
 * a level. Progress writes a profile into PlayerPrefs and starts the game again so that the
 * profile is read as saved progress. WaitFor and WaitUntil poll in small game-time steps. Catch
 * flicks the ravel and waits for the counted-up result. Text reads what an object last drew, so
 * every assertion sees the newest frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    /// <summary>From the start screen through the room browser and the level picker into a level.</summary>
    void ToLevel(string _level = "level1", string _door = "door1")
    {
        ToStartScreen();
        // Each click is followed by a wait so that the screen change finishes before the next
        // command; if any step lands elsewhere, the check below fails.
        Run("click Play", "wait 2", "tap 10 10", "wait 2", "click " + _door, "wait 3", "click " + _level, "wait 4");
        Assert.Equal("GameScreen", ScreenName);
    }

    /// <summary>Starts again with this progress: "episode-level/ravels/score/seconds ... :".</summary>
    void Progress(string _story, int _lastEpisode = 0)
    {
        PlayerPrefs.SetString("profiles", "Player");
        PlayerPrefs.SetString("cur_profile", "Player");
        // The story uses the summary's format: for example "0-0/1/1600/0 :" is episode 0, level 0,
        // one ravel, score 1600 and 0 seconds.
        PlayerPrefs.SetString("Player_progress", "story:" + _story);
        PlayerPrefs.SetInt("Player_episode", _lastEpisode);
        // Must come after the writes: the game starts again over the same PlayerPrefs file and
        // reads this profile at start.
        Restart();
    }

    void WaitFor(string _screen)
    {
        WaitUntil(() => ScreenName == _screen);
    }

    void WaitUntil(Func<bool> _done)
    {
        // At most 100 steps of 0.1 s, so about 10 s of game time; if the condition still fails
        // after that, the assertion below fails.
        for (int i = 0; i < 100 && !_done(); i++)
            Run("wait 0.1");
        Assert.True(_done());
    }

    /// <summary>A straight flick toward the kitten, up to the counted-up result.</summary>
    void Catch()
    {
        Run("drag Ravel 0 100");
        WaitFor("LevelResultScreen");
        // The extra 2.5 s lets the result finish counting up; after only 1 s the score is still
        // partial, as the result test shows.
        Run("wait 2.5");
    }

    static string Text(string _name)
    {
        // LINQ's Last throws when the object drew nothing, so a missing object fails the test;
        // when it drew more than once, the newest entry wins.
        return Host.Drawn.Last(_d => _d.Object == _name).Content;
    }

    static Animation Kitten
    {
        // The animation sits on KittenBody, not on the Kitten object that is turned.
        get { return GameObject.Find("KittenBody").animation; }
    }

    [Fact]
    public void LevelCountsFlicksMovesTheCameraAndACatchShowsTheResult()
    {
        ToLevel();
        Assert.Equal(" 0", Text("ravelsCount"));
        Transform camera = GameObject.Find("GameCamera").transform;
        Transform kitten = GameObject.Find("Kitten").transform;
        Assert.Equal(180f, kitten.eulerAngles.y, 1);
        Run("drag Floor 400 0", "wait 2");
        // A 400-pixel horizontal drag on the floor is expected to slide the camera to x = -6.
        Assert.Equal(-6f, camera.position.x, 2);

        Run("drag Ravel 0 100", "wait 0.5");
        Assert.Equal(" 1", Text("ravelsCount"));
        Assert.True(kitten.eulerAngles.y < 175f);
        // After the flick the kitten has turned away from 180 degrees, and the camera has come
        // back near x = 0 and moved forward past z = 0.
        Assert.True(camera.position.x > -1f && camera.position.z > 0f);
        Run("wait 1");
        Assert.True(Kitten.IsPlaying("catch") && Logged("KittenRavelGet plays"));
        WaitFor("LevelResultScreen");
    }

    [Fact]
    public void LevelResultCountsUpLightsStarsAndMovesOn()
    {
        ToLevel();
        Run("drag Ravel 0 100");
        WaitFor("LevelResultScreen");
        Run("wait 1");
        // One second in, the score is still counting, so it lies strictly between 0 and 1600.
        Assert.InRange(int.Parse(Text("resultScore")), 1, 1599);
        Assert.True(Drawn("star1") && !Drawn("star3") && !Drawn("newRecord"));
        Run("wait 1.5");
        // With one ravel, the settled result is 1300 plus the time score.
        Assert.Equal((1300 + int.Parse(Text("timeScore"))).ToString(), Text("resultScore"));
        Assert.True(Drawn("star3") && Drawn("newRecord") && Drawn("next"));
        Assert.Equal(3, Host.Log.Count(_l => _l.Contains("Star plays")));
        Assert.True(Logged("HiScores plays"));
        // The score sound must be logged before the first star sound.
        Assert.True(Host.Log.FindIndex(_l => _l.Contains("ScoresSound plays")) < Host.Log.FindIndex(_l => _l.Contains("Star plays")));

        Run("click replay", "wait 4");
        Catch();
        Assert.Equal("hall_1", Application.loadedLevelName);
        // A replay with the same result sets no new record.
        Assert.False(Drawn("newRecord"));
        Run("click next", "wait 4");
        Assert.Equal("hall_2", Application.loadedLevelName);
        Catch();
        Run("click levelsSelect", "wait 4");
        Assert.Equal("LevelsScreen", ScreenName);
        Run("click level2", "wait 4");
        Catch();
        // Escape on the result screen is expected to lead back to the episode screen.
        Run("key escape", "wait 5");
        Assert.Equal("EpisodeScreen", ScreenName);
        Assert.True(Drawn("Left"));
    }

    [Fact]
    public void FlickAwayLosesAndTheFinalResultCountsUpTheTotal()
    {
        // The saved best for episode 0, level 0 is 1600, so the final total of the lost run is
        // checked against that.
        Progress("0-0/1/1600/0 :");
        ToLevel();
        Run("drag Ravel 0 -100");
        WaitUntil(() => Logged("KittenRavelLost plays"));
        Assert.True(Kitten.IsPlaying("loss"));
        WaitFor("FinalResultScreen");
        Run("wait 4.5", "click next", "wait 0.1");
        // The first next, clicked while the total is still counting, keeps the final result screen
        // up with a partial total; only the second next, 2 s later, returns to the start screen.
        Assert.InRange(int.Parse(Text("finalScore")), 1, 1599);
        Assert.Equal("FinalResultScreen", ScreenName);
        Run("wait 2", "click next", "wait 4");
        Assert.Equal("StartScreen", ScreenName);
    }

    [Fact]
    public void PauseMenuFreezesResumesRestartsAndLeaves()
    {
        ToLevel();
        Run("click Menu", "wait 0.3");
        Assert.True(Drawn("resume") && Time.timeScale == 1f);
        Run("wait 0.3");
        // The menu leaves time running for a moment and has frozen it by 0.6 s.
        Assert.Equal(0f, Time.timeScale);
        Run("click resume", "wait 0.1");
        Assert.True(!Drawn("resume") && Time.timeScale == 1f);

        Run("drag Ravel 10 0", "key escape", "wait 1", "click restart", "wait 0.1");
        Assert.Equal(" 0", Text("ravelsCount"));
        // Restart puts the ravel back at its starting point and clears the flick count, even
        // though a drag was made just before.
        Assert.Equal(new Vector3(0f, 0.55f, -4f), GameObject.Find("Ravel").transform.position);
        Run("click resume", "pause", "wait 1");
        Assert.True(Drawn("resume") && Time.timeScale == 0f);
        // Real time spent paused: a result time of 0:00 or 0:01 shows that these 2.2 s of wall
        // clock are not counted as level time.
        Thread.Sleep(2200);
        Run("click resume");
        Catch();
        Assert.Contains(Text("resultTime"), new[] { "0:00", "0:01" });

        Run("click replay", "wait 4", "key menu", "wait 1", "click replay", "wait 4");
        // Three loads of hall_1: the first entry, the replay from the result screen and the replay
        // from the pause menu.
        Assert.Equal(3, Host.Log.Count(_l => _l == "Loading level hall_1"));
        Run("drag Floor 400 0", "key menu", "wait 1", "click skip", "wait 4");
        Assert.Equal("hall_2", Application.loadedLevelName);
        // Skipping to the next level puts the camera back at its start, despite the earlier floor
        // drag.
        Assert.Equal(new Vector3(0f, 0f, -4f), GameObject.Find("GameCamera").transform.position);
        Run("key menu", "wait 1", "click levelSelect", "wait 4");
        Assert.Equal("LevelsScreen", ScreenName);
    }

    [Fact]
    public void HintAsksThenTogglesWaitsAnHourOrIsBoughtAndHelpShowsAfterMisses()
    {
        ToLevel();
        Assert.False(Drawn("unlockHelp"));
        Run("click hint", "wait 0.1");
        Assert.Contains("once per hour", Text("message"));
        Run("click yes", "wait 0.1");
        // Accepting uses the hint, which logs a four-point path; later clicks only switch the
        // picture between hint3 and hint2.
        Assert.True(Logged("Hint path: 4 points") && Logged("wakethecat.hint"));
        Assert.Equal("GUI/hint3", Text("hint"));
        Run("click hint", "wait 0.1");
        Assert.Equal("GUI/hint2", Text("hint"));
        Run("click hint", "wait 0.1");
        Assert.Equal("GUI/hint3", Text("hint"));

        for (int i = 0; i < 5; i++)
            Run("drag Ravel 10 0", "wait 6");
        Assert.True(Drawn("unlockHelp"));
        Run("tap 100 700", "wait 1");
        Assert.False(Drawn("unlockHelp"));

        Run("key escape", "wait 1", "click skip", "wait 4", "click hint", "wait 0.1");
        // A hint in the next level within the hour offers to wait 59 or 60 minutes or to buy, and
        // the price reads N/A.
        Assert.Matches("available in (60|59) min \\d+ sec.*for N/A!", Text("message"));
        Run("click yes", "wait 1");
        Assert.True(Logged("buy hint_timer_unlock") && Logged("IAP Failed") && !Drawn("message"));
        Run("click hint", "wait 0.1", "click yes");
        // Calls the purchase success handler directly for the timer unlock, as a store would;
        // after that, the hint is given with no message, making three hint paths in all.
        CoreObject.GetComponent<InAppPurchaseGoogle>().Success(OptionsManager.TimerUnlockedId);
        Run("wait 0.1", "click hint", "wait 0.1");
        Assert.Equal(3, Host.Log.Count(_l => _l.StartsWith("Hint path")));
        Assert.True(!Drawn("message") && Text("hint") == "GUI/hint3");
    }

    [Fact]
    public void ProgressStarsLastEpisodeAndHintTimeAreReadBackAfterARestart()
    {
        ToLevel();
        Run("click hint", "wait 0.1", "click yes");
        Catch();
        Run("click next", "wait 4");
        Catch();
        Run("click next", "wait 5", "click door2", "wait 3", "click level1", "wait 4");
        Catch();

        Restart();
        ToStartScreen();
        Run("click Play", "wait 3");
        // Three caught levels with three stars each give 9 stars.
        Assert.True(Text("Stars") == "9" && Drawn("Left"));
        Run("click door2", "wait 3");
        Assert.Equal("GUI/LevelsScreen/kitchen_bg", Text("background"));
        Assert.Contains(Host.Drawn, _d => _d.Object == "level2" && _d.Content == "GUI/LevelsScreen/level_icon2");
        Run("click level2", "wait 4", "click hint", "wait 0.1");
        // The hint used before the restart still blocks this one, so the time of the last hint was
        // saved.
        Assert.Contains("available in", Text("message"));
    }

    [Fact]
    public void ScoreAndStarsComeFromTheWinsRavelsAndSeconds()
    {
        ToLevel();
        // Ends the level directly with a win and the given ravel count, without any flick.
        Action<int> win = _ravels => ((GameManager)UnityEngine.Object.FindObjectOfType(typeof(GameManager))).mOnLevelDone(true, _ravels);
        win(25);
        Run("wait 3");
        Assert.Equal("0", Text("ballScore"));
        // With 25 ravels the ball score is 0, the result is 100 plus the time score, and no star
        // is lit.
        Assert.Equal((100 + int.Parse(Text("timeScore"))).ToString(), Text("resultScore"));
        Assert.False(Drawn("star1"));
        Run("click next", "wait 4");
        win(15);
        Run("wait 3");
        // With 15 ravels the ball score is 360 and exactly one star is lit.
        Assert.True(Text("ballScore") == "360" && Drawn("star1") && !Drawn("star2"));
        // Two stars do not open the next episode, so the room browser stays on this one.
        Run("click next", "wait 5");
        Assert.True(Text("Stars") == "1" && !Drawn("Left"));
    }

    [Fact]
    public void AddLevelDoneKeepsTheBestResultAndTheTotal()
    {
        ProfileManager.GameResult result = new ProfileManager.GameResult();
        Assert.True(result.AddLevelDone(0, 0, 3, 1000, 20, true));
        Assert.False(result.AddLevelDone(0, 0, 5, 900, 30, true));
        // A 900 after a 1000 for the same level returns false and keeps 1000; a later 1500
        // replaces it.
        Assert.Equal(1000, result.mScore);
        Assert.True(result.AddLevelDone(0, 0, 1, 1500, 10, true));
        Assert.True(result.AddLevelDone(1, 0, 2, 800, 5, true));
        // With 800 from episode 1, the total is 1500 + 800 = 2300 over two levels, and the stored
        // ravel count is that of the best entry, 1.
        Assert.True(result.mScore == 2300 && result.GetDoneLevelsCount() == 2);
        Assert.Equal(1, result.GetDoneLevels(0)[0].mRavelsCount);
        // Loading does not check the score, and an entry without ravels is always replaced.
        Assert.False(result.AddLevelDone(0, 0, 1, 1600, 10, false));
        Assert.False(result.AddLevelDone(2, 0, 0, 500, 1, true));
        Assert.True(result.AddLevelDone(2, 0, 4, 100, 1, false));
        Assert.Equal(1500 + 800 + 100, result.mScore);
    }

    [Fact]
    public void HintTimerTellsTheMinutesAndSecondsLeftOfTheHour()
    {
        ToLevel();
        // Sets the last hint use to the given number of seconds before now, counted in seconds
        // from the fixed start date in the lambda.
        Action<int> usedAgo = _seconds => OptionsManager.Instance.mLastHintUseTime = (DateTime.Now - new DateTime(2012, 1, 1)).TotalSeconds - _seconds;
        usedAgo(3475);
        Run("click hint", "wait 0.1");
        // 3475 s ago leaves 125 s of the hour, that is 2 min 5 sec, or 4 sec if a second ticks
        // over before the message is drawn.
        Assert.Matches("in 2 min [45] sec\\.", Text("message"));
        Assert.Equal("GUI/I_ll_ wait", Text("no"));
        Run("click no", "wait 0.1");
        usedAgo(3590);
        Run("click hint", "wait 0.1");
        // 3590 s ago leaves 10 s, or 9 s after a tick.
        Assert.Matches("in (9|10) sec\\. Don't", Text("message"));
        Run("click no", "wait 0.1");
        usedAgo(3601);
        Run("click hint", "wait 0.1");
        // Past the hour, the plain offer returns and the refuse button reads No again.
        Assert.Contains("once per hour", Text("message"));
        Assert.Equal("GUI/No", Text("no"));
    }

    [Fact]
    public void FinalResultNextWorksWithANothingTotal()
    {
        ToLevel();
        Run("drag Ravel 0 -100");
        WaitFor("FinalResultScreen");
        Run("wait 3.5");
        // With no saved progress, a lost level gives a final total of 0, and next still leads to
        // the start screen.
        Assert.Equal("0", Text("finalScore"));
        Run("click next", "wait 4");
        Assert.Equal("StartScreen", ScreenName);
    }

    [Fact]
    public void AllLevelsDoneAndAllPerfectEachShowTheirNoticeOnce()
    {
        string hall = "0-0/1/1600/0 1/3/1480/0 :";
        foreach (string story in new[] { hall + "1-0/1/1600/0 :", "0-0/1/1600/0 1/1/1600/0 :1-0/1/1600/0 :" })
        {
            Progress(story, 1);
            ToLevel("level2", "door2");
            Catch();
            // The first story holds an entry with three ravels, so finishing the last level
            // completes every level but not perfectly; the second story holds only one-ravel
            // entries, so its notice is about perfection.
            Assert.Contains(story == hall + "1-0/1/1600/0 :" ? "completed all" : "perfected every", Text("message"));
            Run("click ok", "click replay", "wait 4");
            Catch();
            // After a replay and a second catch, the notice does not come back.
            Assert.False(Drawn("message"));
        }
    }

    [Fact]
    public void SceneComponentsDoTheirJobs()
    {
        GameObject go = new GameObject("Parts");
        go.transform.position = new Vector3(1f, 2f, 3f);
        go.AddComponent<Renderer>();
        go.AddComponent<Freezer>().mLockPos = true;
        go.AddComponent<TransformAfterAnimation>().mScale = 2f;
        go.AddComponent<ScrollingUVs>();
        go.AddComponent<SetQueue>().m_Queue = 10;
        GameObject scrolled = new GameObject("Scrolled");
        GuiScroller scroller = scrolled.AddComponent<GuiScroller>();
        scroller.mMaxY = 0.2f;
        go.transform.position = Vector3.zero;
        Run("wait 1");
        // Freezer with mLockPos puts the object back where it was after it was moved to zero.
        Assert.Equal(new Vector3(1f, 2f, 3f), go.transform.position);
        Assert.Equal(new Vector3(2f, 2f, 2f), go.transform.localScale);
        Assert.Equal(1f, go.renderer.material.GetTextureOffset("_MainTex").x, 1);
        // SetQueue is expected to add its 10 to a render queue of 2000 and then remove itself.
        Assert.True(go.renderer.material.renderQueue == 2010 && go.GetComponent<SetQueue>() == null);

        Host.MouseDown(new Vector2(500, 300));
        Host.Frame();
        Host.MouseMove(new Vector2(500, 376.8f));
        Host.Frame();
        // A drag of 76.8 pixels is expected to scroll by 0.1; the longer drag below stops at
        // mMaxY, 0.2.
        Assert.Equal(0.1f, scrolled.transform.position.y, 3);
        Host.MouseMove(new Vector2(500, 700));
        Host.Frame();
        Host.MouseUp(new Vector2(500, 700));
        Host.Frame();
        Assert.Equal(0.2f, scrolled.transform.position.y, 3);

        go.AddComponent<SelfDestructTimer>().m_TimeToDie = 0.5f;
        Run("wait 0.4");
        Assert.NotNull(GameObject.Find("Parts"));
        Run("wait 0.3");
        // With m_TimeToDie at 0.5, the object is still there at 0.4 s and gone by 0.7 s.
        Assert.Null(GameObject.Find("Parts"));
    }

    [Fact]
    public void SavedWaypointsLoadBack()
    {
        string old = Directory.GetCurrentDirectory();
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(Path.Combine(dir, "Assets/Resources/Xml/Waypoints"));
        // The save is written under the current directory, so the test points that at a fresh
        // temporary folder with the Resources path, and the finally block restores the old
        // directory and deletes the folder.
        Directory.SetCurrentDirectory(dir);
        try
        {
            Vector3[] points = { new Vector3(1.25f, 0f, -3.5f), new Vector3(-0.5f, 2f, 10f) };
            WaypointManager.SaveWaypoints(new Queue<GameObject>(points.Select(_p => new GameObject("Point") { transform = { position = _p } })), "saved");
            // The points are compared exactly, so the saved values must load back unchanged.
            Assert.Equal(points, WaypointManager.LoadWaypoints("saved").ToArray());
        }
        finally
        {
            Directory.SetCurrentDirectory(old);
            Directory.Delete(dir, true);
        }
    }
}
