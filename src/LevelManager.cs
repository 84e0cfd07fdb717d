using UnityEngine;

/// <summary>
/// Loads the scenes, one at a time, on the Core object.
/// </summary>
public class LevelManager : MonoBehaviour
{
    private string mCurLevel;
    private AsyncOperation mLoading;

    /// <summary>
    /// From 0 to 1; 1 when nothing is loading.
    /// </summary>
    public float Progress
    {
        get { return mLoading == null ? 1f : mLoading.progress; }
    }

    /// <summary>
    /// Loads the scene unless it is the current one.
    /// </summary>
    public void LoadLevel(string _sceneId)
    {
        if (_sceneId == mCurLevel)
            return;

        ReloadLevel(_sceneId);
    }

    public void ReloadLevel(string _sceneId)
    {
        mCurLevel = _sceneId;
        mLoading = Application.LoadLevelAsync(_sceneId);
    }

    /// <summary>
    /// Forgets the current scene, so the next LoadLevel loads whatever it is asked.
    /// </summary>
    public void UnloadCurLevel()
    {
        mCurLevel = null;
    }

    public bool IsInLoadProgress()
    {
        return mLoading != null && !mLoading.isDone;
    }
}
