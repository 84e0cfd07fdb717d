using UnityEngine;
using System;

public partial class Core : MonoBehaviour
{
    /// <summary>
    /// The game screen's exits: a restart loads the level again, a level change and a skip go on
    /// as the level result's "levelsSelect" and "next" do. Otherwise the level ended: a win is
    /// scored and kept and shows the level result, a loss shows the final result.
    /// </summary>
    void GameScreenDone(GameScreenData _screenData)
    {
        if (_screenData.TryGetData<bool>("restart"))
        {
            mLevelManager.ReloadLevel(mCurLevel.SceneId);
            BeginLoading(_screenData, mCurLevel.SceneId);
            return;
        }

        bool changeLevel = _screenData.TryGetData<bool>("changeLevel");
        if (changeLevel || _screenData.TryGetData<bool>("skip"))
        {
            _screenData.AddData("replay", false);
            _screenData.AddData("levels", changeLevel);
            LevelResultScreenDone(_screenData);
            return;
        }

        if (!_screenData.TryGetData<bool>("win"))
        {
            ShowScreen<FinalResultScreen>(_screenData);
            return;
        }

        int ravelsCount = _screenData.TryGetData<int>("ravelsCount");
        int seconds = (int)_screenData.TryGetData<TimeSpan>("time").TotalSeconds;
        int ballScore;
        int timeScore;
        int score = GetLevelScore(ravelsCount, seconds, out ballScore, out timeScore);

        Episode episode = mLevels.Episodes[mCurEpisode];
        int index = episode.Levels.IndexOf(mCurLevel);

        ProfileManager.Profile profile = ProfileManager.Instance.GetCurProfile();
        bool newRecord = profile.AddLevelDone(mCurEpisode, index, ravelsCount, score, seconds);
        profile.mLastEpisode = mCurEpisode;
        ProfileManager.Instance.SaveProfile();

        // The episode is done when each of its levels is, and perfect when each has three stars.
        int doneCount = 0;
        int perfectCount = 0;
        foreach (ProfileManager.LevelResult result in profile.GetDoneLevels(mCurEpisode))
        {
            doneCount++;
            if (GetStarsCount(result.mScore) == 3)
            {
                perfectCount++;
            }
        }
        if (doneCount >= episode.Levels.Count)
        {
            mAchievementManager.AchievementDone("com.zalrizo.wakethecat." + episode.Name + "_complete");
        }
        if (perfectCount >= episode.Levels.Count)
        {
            mAchievementManager.AchievementDone("com.zalrizo.wakethecat." + episode.Name + "_perfect");
        }

        _screenData.AddData<string>("curLevel", string.Format("{0}-{1}", mCurEpisode + 1, index + 1));
        _screenData.AddData<int>("ballBonus", ballScore);
        _screenData.AddData<int>("timeBonus", timeScore);
        _screenData.AddData<int>("score", score);
        _screenData.AddData<bool>("newRecord", newRecord);
        _screenData.AddData<int>("levelsCount", mLevelsCount);
        _screenData.AddData<int>("starsCount", profile.GetCurStars(0, mLevels.Episodes.Count));

        ShowScreen<LevelResultScreen>(_screenData);
    }
}
