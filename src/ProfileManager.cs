/*
 * Keeps the player's level progress in PlayerPrefs. A GameResult holds, per episode index, the
 * list of finished levels with their ravel count, score and seconds, and keeps running totals of
 * score and seconds in step with that list. A Profile wraps one GameResult with an id and the last
 * episode played. ResultBuilder turns a GameResult into a text string and back, and ProfileManager
 * reads and writes those strings, the profile id list and the current profile id. The constructor
 * sets the static Instance, and GetCurProfile returns a profile only after LoadAllProfiles has
 * run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Сохраняет прогресс прохождения лабиринтов.
/// </summary>
public class ProfileManager
{
    /// <summary>
    /// Converts a GameResult to and from text of the form story:E-L/R/S/T L/R/S/T :E-..., where E
    /// is the episode, L the level, R the ravels, S the score and T the seconds. For example,
    /// episode 0 level 2 with 5 ravels, 1320 points and 40 seconds, plus episode 1 level 0 with 3
    /// ravels, 900 points and 75 seconds, gives story:0-2/5/1320/40 :1-0/3/900/75 :
    /// </summary>
    class ResultBuilder
    {
        ///  телеграфирует о пиратке
        const string mFree = "free";

        const string mStoryLabel = "story:";

        public ResultBuilder() { }

        public string BuildString(GameResult _story)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(mStoryLabel);
            ApplyResult(_story, builder);

            return builder.ToString();
        }

        /// <summary>
        /// Each episode ends with a colon and each level entry with a space. The parser below
        /// therefore has to skip the empty pieces these trailing separators leave.
        /// </summary>
        void ApplyResult(GameResult _result, StringBuilder _builder)
        {
            foreach (var ep in _result.mLevelsDone)
            {
                _builder.Append(ep.Key);
                _builder.Append("-");
                foreach (var lvl in ep.Value)
                {
                    _builder.Append(lvl.mLevel);
                    _builder.Append("/");
                    _builder.Append(lvl.mRavelsCount);
                    _builder.Append("/");
                    _builder.Append(lvl.mScore);
                    _builder.Append("/");
                    _builder.Append(lvl.mSeconds);
                    _builder.Append(" ");
                }
                _builder.Append(":");
            }
        }

        /// <summary>
        /// Empty input yields an empty result. Otherwise everything from the first occurrence of
        /// the mFree marker onward is cut off. The story label is then skipped by its length alone,
        /// so the data must start with it.
        /// </summary>
        public void BuildResult(string _data, out GameResult _story)
        {
            if (string.IsNullOrEmpty(_data))
            {
                _story = new GameResult();
                return;
            }

            // делаем игру полной ВСЕГДА, так как в магазинной версии этого символа не будет
            if (_data.Contains(mFree))    // игра была скопирована
            {
                int index = _data.IndexOf(mFree);
                _data = _data.Remove(index, _data.Length - index);
            }

            string data = _data.Substring(mStoryLabel.Length);
            _story = ParseGameResult(data);
        }

        /// <summary>
        /// Splits on colons into episodes, then on the first dash into the episode number and its
        /// level entries. Each non-empty episode piece must contain a dash. An unparsable episode
        /// number skips the whole piece, while an unparsable field skips just that level entry.
        /// </summary>
        GameResult ParseGameResult(string _data)
        {
            GameResult story = new GameResult();
            string[] episodeParts = _data.Split(':');

            foreach (var episodePart in episodeParts)
            {
                if (string.IsNullOrEmpty(episodePart))
                    continue;

                string episodeText = episodePart.Substring(0, episodePart.IndexOf("-"));
                string[] levelParts = episodePart.Substring(episodePart.IndexOf("-") + 1).Split(' ');

                int episode;
                if (!int.TryParse(episodeText.Trim(), out episode))
                {
                    Debug.LogError("Cant parse int:" + episodeText);
                    continue;
                }

                foreach (var levelPart in levelParts)
                {
                    if (string.IsNullOrEmpty(levelPart))
                        continue;

                    string[] fields = levelPart.Split('/');

                    int level;
                    if (!int.TryParse(fields[0].Trim(), out level))
                    {
                        Debug.LogError("Cant parse int:" + fields[0].Trim());
                        continue;
                    }
                    int ravelsCount;
                    // Every entry needs at least level and ravels; an entry with only one field
                    // throws on fields[1].
                    if (!int.TryParse(fields[1].Trim(), out ravelsCount))
                    {
                        Debug.LogError("Cant parse int:" + fields[1].Trim());
                        continue;
                    }

					int scores;
					// Entries with two fields load with zero score and zero seconds; entries with
					// three fields load with zero seconds.
					if (fields.Length < 3)
					{
						scores = 0;
					}
					else if (!int.TryParse(fields[2].Trim(), out scores))
					{
						Debug.LogError("Cant parse int:" + fields[2].Trim());
						continue;
					}
					
					int seconds;
					if (fields.Length < 4)
					{
						seconds = 0;
					}
					else if (!int.TryParse(fields[3].Trim(), out seconds))
					{
						Debug.LogError("Cant parse int:" + fields[3].Trim());
						continue;
					}
										
                    // Parsed entries are added with _check off, so a repeated level keeps its
                    // first entry unless that entry has zero ravels.
                    story.AddLevelDone(episode, level, ravelsCount, scores, seconds, false);
                }
            }

            return story;
        }
    }


    /// <summary>
    /// One player's progress plus the episode index to resume at. All progress queries go to the
    /// wrapped GameResult.
    /// </summary>
    public class Profile
    {
        /// <summary>
        /// This initial value is replaced by the constructor's argument.
        /// </summary>
        GameResult mGameResult = new GameResult();
        
        public string mId;
        public int mLastEpisode;

        public Profile(GameResult _story)
        {
            mGameResult = _story;
        }

        public int CurScores
        {
            get { return mGameResult.mScore; }
        }

        public int TimeLevelsDone
        {
            get { return mGameResult.mSeconds; }
        }

        /// <summary>
        /// Returns the live object, not a copy, so changes made through it affect this profile.
        /// </summary>
        public GameResult GameResult
        {
            get { return mGameResult; }
        }

        public int GetDoneLevelsCount()
        {
            return mGameResult.GetDoneLevelsCount();
        }

        /// <summary>
        /// Resets the result and sets the resume episode to zero. Nothing is written to PlayerPrefs
        /// here.
        /// </summary>
        public void ClearProgress()
        {
            mGameResult = new GameResult();
            mLastEpisode = 0;
        }

        public void FullClear()
        {
            ClearProgress();
        }

        /// <summary>
        /// Records a finished level with checking on, so a stored result is replaced only by a
        /// higher score or when its ravel count is zero. Returns true only if something changed and
        /// the ravel count is above zero.
        /// </summary>
        public bool AddLevelDone(int _episode, int _level, int _ravelsCount, int _score, int _seconds)
        {
            return mGameResult.AddLevelDone(_episode, _level, _ravelsCount, _score, _seconds, true);
        }

        public IList<LevelResult> GetDoneLevels(int _episode)
        {
            return mGameResult.GetDoneLevels(_episode);
        }

        /// <summary>
        /// True when the episode has an entry for this level number.
        /// </summary>
        public bool LevelDone(int _episode, int _level)
        {
            if (mGameResult.mLevelsDone.ContainsKey(_episode))
            {
                return (mGameResult.mLevelsDone[_episode].FindIndex(_g => _g.mLevel == _level) >= 0);
            }
            return false;
        }

        /// <summary>
        /// Stars of the done levels of the episodes from _from up to, not including, _to.
        /// </summary>
        public int GetCurStars(int _from, int _to)
        {
            int stars = 0;
            for (int episode = _from; episode < _to; episode++)
            {
                foreach (LevelResult level in GetDoneLevels(episode))
                {
                    // For example, done scores of 1320, 459 and 1600 add 2 + 0 + 3 = 5 stars.
                    stars += Core.GetStarsCount(level.mScore);
                }
            }
            return stars;
        }

        /// <summary>
        /// A level is open when all levels are bought, when it is the first of its episode, or
        /// when the level before it is done.
        /// </summary>
        public bool LevelOpened(int _episode, int _level)
        {
            // Levels are numbered from 0 here; level 3 opens once level 2 has an entry.
            return OptionsManager.Instance.mLevelsOpened || _level == 0 || LevelDone(_episode, _level - 1);
        }

        /// <summary>
        /// Checks every pair of episode below _episodes and level below _levels, returning false at
        /// the first closed one. It assumes each episode has _levels levels.
        /// </summary>
        public bool AllLevelsOpened(int _episodes, int _levels)
        {
            for (int episode = 0; episode < _episodes; episode++)
            {
                for (int level = 0; level < _levels; level++)
                {
                    if (!LevelOpened(episode, level))
                        return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Finished levels per episode index, with running totals. mScore and mSeconds match the sums
    /// over mLevelsDone only because AddLevelDone adjusts them on every add or replace; editing
    /// mLevelsDone directly skips that.
    /// </summary>
    public class GameResult
    {
        public int mScore = 0;
		public int mSeconds = 0;
        public Dictionary<int, List<LevelResult>> mLevelsDone = new Dictionary<int, List<LevelResult>>();

        public GameResult()
        {
        }

        /// <summary>
        /// Returns a read-only view of the stored list, or a new empty list for an episode with no
        /// entry. Either way, callers cannot change the stored results through it.
        /// </summary>
        public IList<LevelResult> GetDoneLevels(int _episode)
        {
            if (mLevelsDone.ContainsKey(_episode))
            {
                return mLevelsDone[_episode].AsReadOnly();
            }
            return new List<LevelResult>();
        }

        /// <summary>
        /// Adds or replaces one level result. A new episode or level is appended and the totals
        /// raised. An existing entry is replaced when _check is set and the new score is higher, or
        /// whenever the stored ravel count is zero, since &amp;&amp; binds tighter than ||. For
        /// example, a stored 900 points and 60 seconds replaced by 1320 and 40 raises mScore by 420
        /// and lowers mSeconds by 20. Returns true only if something changed and _ravelsCount is
        /// above zero.
        /// </summary>
        public bool AddLevelDone(int _episode, int _level, int _ravelsCount, int _score, int _seconds, bool _check)
        {
            bool didEdit = false;
            if (mLevelsDone.ContainsKey(_episode))
            {
                List<LevelResult> levels = mLevelsDone[_episode];

                // This method appends a level only when none with that number is stored, so
                // SingleOrDefault finds at most one match here.
                LevelResult stored = levels.SingleOrDefault(result => result.mLevel == _level);
                if (stored == null)
                {
                    // такого уровня не существует, пишем впервые
                    levels.Add(new LevelResult { mLevel = _level, mRavelsCount = _ravelsCount, mScore = _score, mSeconds = _seconds });

                    mScore += _score;
                    didEdit = true;
					mSeconds += _seconds;
                }
                else if (_check && (stored.mScore < _score) || stored.mRavelsCount == 0)
                {
                    // такой уровень есть, но набранные очки выше, нежели предыдущие!
                    // стало быть, можно записывать result на новое место
                    mScore -= stored.mScore;
                    mScore += _score;

                    mSeconds -= stored.mSeconds;
                    mSeconds += _seconds;

                    stored.mRavelsCount = _ravelsCount;
                    stored.mScore = _score;
                    stored.mSeconds = _seconds;
                    didEdit = true;
                }
            }
            else
            {
                // такого эпизода не существует, пишем впервые
                mLevelsDone.Add(_episode, new List<LevelResult>
				{
					new LevelResult
					{
						mLevel = _level,
						mRavelsCount = _ravelsCount,
						mScore = _score,
						mSeconds = _seconds
					}

				});
                mScore += _score;
                didEdit = true;
				mSeconds += _seconds;
            }

            if (didEdit && _ravelsCount > 0)
                return true;
            else
                return false;
        }

        public int GetDoneLevelsCount()
        {
            int count = 0;
            foreach (var episode in mLevelsDone)
            {
                count += episode.Value.Count;
            }
            return count;
        }
    }

    public class LevelResult
    {
        public int mLevel;
        public int mRavelsCount;
		public int mScore;
		public int mSeconds;
    }


    /// <summary>
    /// Id of the profile created when none is stored; SaveProfile also builds its keys from it.
    /// </summary>
    const string mDefaultName = "Player";

    Dictionary<string, Profile> mProfiles = new Dictionary<string, Profile>();

    Profile mCurProfile;

    /// <summary>
    /// Game-finished and perfect flags, stored as 0 or 1 under was_done and was_perfect.
    /// </summary>
    int mGameDone;
    int mPerfectDone;
    
    /// <summary>
    /// Each newly constructed manager becomes the static Instance.
    /// </summary>
    public ProfileManager()
    {
        Instance = this;
    }

    public static ProfileManager Instance {get;set;}

    public bool GameWasDone
    {
        get { return mGameDone > 0; }
    }

    public void GameDone()
    {
        mGameDone = 1;
        PlayerPrefs.SetInt("was_done", mGameDone);
    }

    public bool PerfectWasDone
    {
        get { return mPerfectDone > 0; }
    }

    public void PerfectDone()
    {
        mPerfectDone = 1;
        PlayerPrefs.SetInt("was_perfect", mPerfectDone);
    }

    /// <summary>
    /// Ignores a duplicate id. Otherwise it stores the profile, rewrites the id list, makes the
    /// profile current and saves its progress, then SetCurProfile records it as cur_profile.
    /// mCurProfile is set first because SaveProfile reads it.
    /// </summary>
    public void AddNewProfile(Profile _profile)
    {
        if (mProfiles.ContainsKey(_profile.mId))
        {
            Debug.LogError("Try to add profile with existing id : " + _profile.mId);
            return;
        }
        mProfiles.Add(_profile.mId, _profile);
        SaveProfilesId();
        mCurProfile = _profile;

        SaveProfile();

        SetCurProfile(_profile.mId);

    }

    public Profile GetCurProfile()
    {
        return mCurProfile;
    }

    /// <summary>
    /// Empty or unknown ids are logged and leave the current profile unchanged.
    /// </summary>
    public void SetCurProfile(string _id)
    {
        if (string.IsNullOrEmpty(_id))
        {
            Debug.LogError("Try to set null profile");
            return;
        }
        Profile profile;
        if (!mProfiles.TryGetValue(_id, out profile))
        {
            Debug.LogError("There is no saved profile for set with id : " + _id);
            return;
        }

        mCurProfile = profile;

        PlayerPrefs.SetString("cur_profile", mCurProfile.mId);
    }

    ///  общая загрузка данных из профилей
    public void LoadAllProfiles()
    {
        // профили и посл.выбранный профиль дублированы
        string playerData = PlayerPrefs.GetString("profiles");
        // The flags are read only when their keys exist, so they stay 0 on a first run.
        if (PlayerPrefs.HasKey("was_done"))
        {
            mGameDone = PlayerPrefs.GetInt("was_done");
        }
        if (PlayerPrefs.HasKey("was_perfect"))
        {
            mPerfectDone = PlayerPrefs.GetInt("was_perfect");
        }


        // With no id list, the default profile is created and saved, which also writes the id list
        // and the current id.
        if (string.IsNullOrEmpty(playerData))
        {
            SetDefaultProfile();
            return;
        }

        // Ids are comma-separated as written by SaveProfilesId, and empty pieces are skipped. Each
        // id may appear only once, since Dictionary.Add throws on a repeat.
        string[] ids = playerData.Split(',');

        Profile profile = null;
        foreach (var id in ids)
        {
            if (string.IsNullOrEmpty(id))
                continue;

            profile = LoadProfile(id);
            if (profile == null)
            {
                Debug.LogError("There is no info for profile : " + id);
                continue;
            }

            mProfiles.Add(id, profile);
        }

        // If no current id is stored, the default profile is added. If the stored id names a
        // profile that was not loaded, SetCurProfile logs it and the current profile is left as it
        // was.
        string actualProfileId = PlayerPrefs.GetString("cur_profile");
        if (!string.IsNullOrEmpty(actualProfileId))
        {
            SetCurProfile(actualProfileId);
        }
        else
        {
            SetDefaultProfile();
        }
    }

    void SetDefaultProfile()
    {
        Profile profile = new Profile(new GameResult());
        profile.mId = mDefaultName;
        AddNewProfile(profile);
    }

    /// <summary>
    /// Writes the current profile's resume episode and serialized progress. The keys,
    /// Player_episode and Player_progress, are built from the default name whatever the current
    /// profile's id is, while LoadProfile reads keys built from each id.
    /// </summary>
    public void SaveProfile()
    {
        string profileId = mDefaultName;

        PlayerPrefs.SetInt(profileId + "_episode", mCurProfile.mLastEpisode);

        ResultBuilder builder = new ResultBuilder();
        PlayerPrefs.SetString(profileId + "_progress", builder.BuildString(mCurProfile.GameResult));
    }

    /// <summary>
    /// Clears both flags and the current profile's progress, then saves. Other profiles and the id
    /// list are left as they are.
    /// </summary>
    public void ResetProfiles()
    {
        mGameDone = 0;
        PlayerPrefs.SetInt("was_done", mGameDone);
        mPerfectDone = 0;
        PlayerPrefs.SetInt("was_perfect", mPerfectDone);


        mCurProfile.FullClear();

        SaveProfile();
    }

    /// <summary>
    /// Missing keys read as an empty string and 0, so an id with no saved data loads as an empty
    /// profile at episode 0.
    /// </summary>
    Profile LoadProfile(string _id)
    {
        if (string.IsNullOrEmpty(_id))
        {
            Debug.LogError("Try to load null profile");
            return null;
        }
        ResultBuilder builder = new ResultBuilder();

        string _progressData = PlayerPrefs.GetString(_id + "_progress");
        GameResult result;
        builder.BuildResult(_progressData, out result);

        return new Profile(result)
        {
            mId = _id,
            mLastEpisode = PlayerPrefs.GetInt(_id + "_episode")
        };
    }

    /// <summary>
    /// Writes the ids comma-separated with no trailing comma, such as Player,Guest, by comparing
    /// each key with the last one in the dictionary's order. With no profiles, the key is deleted
    /// instead.
    /// </summary>
    void SaveProfilesId()
    {
        if (mProfiles.Count == 0)
        {
            PlayerPrefs.DeleteKey("profiles");
            return;
        }

        string ids = string.Empty;
        string lastId = mProfiles.Keys.ElementAt(mProfiles.Keys.Count - 1);
        foreach (var id in mProfiles.Keys)
        {
            ids += id;
            if (id != lastId)
            {
                ids += ",";
            }
        }
        PlayerPrefs.SetString("profiles", ids);
    }
}
