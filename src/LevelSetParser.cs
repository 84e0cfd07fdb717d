using System.Xml.Schema;
using System.Collections.Generic;
    
/// <summary>
/// Has no members.
/// </summary>
public class LevelSetParser 
{
}

/// <summary>
/// Holds an ordered list of episodes; the list is null until assigned.
/// </summary>
public class LevelsSet 
{
    private List<Episode> mEpisodes;
    public List<Episode> Episodes 
    {
        get 
        {
            return mEpisodes;
        }
        set 
        {
            mEpisodes = value;
        }
    }
}

/// <summary>
/// One episode: a name, a background texture name, a NeedToOpen count and its levels. Levels is
/// null until assigned.
/// </summary>
public class Episode 
{
    private string mName;
    private string mTextureBackgroundName;
    private int mNeedToOpen;
    private List<OneLevel> mLevels;

    public string Name 
    {
        get 
        {
            return mName;
        }
        set 
        {
            mName = value;
        }
    }
    public string TextureBackGroundName 
    {
        get 
        {
            return mTextureBackgroundName;
        }
        set 
        {
            mTextureBackgroundName = value;
        }
    }
    public int NeedToOpen 
    {
        get 
        {
            return mNeedToOpen;
        }
        set 
        {
            mNeedToOpen = value;
        }
    }
    public List<OneLevel> Levels 
    {
        get 
        {
            return mLevels;
        }
        set 
        {
            mLevels = value;
        }
    }
}

/// <summary>
/// One level, linked to the following level through NextLevel; the last level can leave it null.
/// </summary>
public class OneLevel 
{
    /// <summary>
    /// A reference, so levels form a chain that can be walked without the episode list.
    /// </summary>
    private OneLevel mNextLevel;
    private string mButtonId;
    private string mSceneId;

    private int mMaxScore;
    private int mRavelsCount;

    public OneLevel NextLevel 
    {
        get 
        {
            return mNextLevel;
        }
        set 
        {
            mNextLevel = value;
        }
    }

    public string ButtonId 
    {
        get
        {
            return mButtonId;
        }
        set 
        {
            mButtonId = value;
        }
    }

    public string SceneId 
    {
        get 
        {
            return mSceneId;
        }
        set 
        {
            mSceneId = value;
        }
    }

    public int MaxScore 
    {
        get 
        {
            return mMaxScore;
        }
        set 
        {
            mMaxScore = value;
        }
    }
    public int RavelsCount 
    {
        get 
        {
            return mRavelsCount;
        }
        set 
        {
            mRavelsCount = value;
        }
    }
}
