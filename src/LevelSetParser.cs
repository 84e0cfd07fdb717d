/*
 * Builds a LevelsSet from an XML TextAsset in Resources. Each Episode element becomes an Episode
 * with its Level elements in document order. The levels in one episode are chained through
 * NextLevel. The other classes are plain property holders for that data.
 */
using System.Xml.Schema;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
    
/// <summary>
/// Reads the levels data: episodes of levels, each level linked to the next of its episode.
/// </summary>
public class LevelSetParser 
{
    /// <summary>
    /// Reads the TextAsset at the resource path; null when there is none.
    /// </summary>
    public static LevelsSet GetLevelSet(string _path)
    {
        TextAsset asset = Resources.Load(_path) as TextAsset;
        if (asset == null)
        {
            Debug.LogError("No levels data at " + _path);
            return null;
        }

        XmlDocument document = new XmlDocument();
        // Malformed XML makes LoadXml throw, so nothing is returned.
        document.LoadXml(asset.text);

        LevelsSet set = new LevelsSet { Episodes = new List<Episode>() };
        // GetElementsByTagName matches descendants at any depth, not only direct children.
        foreach (XmlElement episodeNode in document.DocumentElement.GetElementsByTagName("Episode"))
        {
            Episode episode = new Episode
            {
                Name = episodeNode.GetAttribute("name"),
                TextureBackGroundName = episodeNode.GetAttribute("background"),
                NeedToOpen = int.Parse(episodeNode.GetAttribute("needToOpen")),
                Levels = new List<OneLevel>()
            };

            foreach (XmlElement levelNode in episodeNode.GetElementsByTagName("Level"))
            {
                OneLevel level = new OneLevel
                {
                    ButtonId = levelNode.GetAttribute("buttonId"),
                    SceneId = levelNode.GetAttribute("sceneId"),
                    MaxScore = int.Parse(levelNode.GetAttribute("maxScore")),
                    RavelsCount = int.Parse(levelNode.GetAttribute("ravelsCount"))
                };

                // Links the previous level to this one. The last level keeps a null NextLevel, and
                // episodes are not linked to each other.
                if (episode.Levels.Count > 0)
                {
                    episode.Levels[episode.Levels.Count - 1].NextLevel = level;
                }
                episode.Levels.Add(level);
            }

            set.Episodes.Add(episode);
        }

        return set;
    }
}

/// <summary>
/// Root of the parsed data: the episodes in file order.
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
/// One episode: name, background texture name, the parsed needToOpen number, and its ordered
/// levels.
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
/// One level. NextLevel points to the following level of the same episode, or is null for the last.
/// </summary>
public class OneLevel 
{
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
