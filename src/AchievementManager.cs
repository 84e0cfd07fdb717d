using UnityEngine;

/// <summary>
/// Does each achievement once: remembers it, shows its pop-up and reports it.
/// </summary>
public class AchievementManager
{
    public enum CatPosition
    {
        EPISODE_SCREEN,
        LEVEL
    }

    const string mDoneKeyPrefix = "achievement_";

    private static AchievementManager sInstance = null;

    private AchievementGUIManager mGUIManager;

    public static AchievementManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new AchievementManager();
            }
            return sInstance;
        }
    }

    public void SetData(AchievementGUIManager _guiManager)
    {
        mGUIManager = _guiManager;
    }

    public void AchievementDone(string _id)
    {
        string key = mDoneKeyPrefix + _id;
        if (PlayerPrefs.HasKey(key))
            return;

        PlayerPrefs.SetInt(key, 1);

        if (mGUIManager != null)
        {
            mGUIManager.ShowAchievement(_id);
        }

        Social.ReportProgress(_id, 100, (bool _success) =>
        {
            if (_success)
            {
                Debug.Log("Achievement reported: " + _id);
            }
        });
    }

    /// <summary>
    /// A tap on the awake kitten of the menu or on the sleeping kitten of a level.
    /// </summary>
    public void PushTheCat(CatPosition _position)
    {
        if (_position == CatPosition.EPISODE_SCREEN)
        {
            AchievementDone("com.zalrizo.wakethecat.happykitty");
        }
        else
        {
            AchievementDone("com.zalrizo.wakethecat.sleepy");
        }
    }
}
