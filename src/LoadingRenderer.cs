using UnityEngine;

/// <summary>
/// Sits on the loading screen's root: draws its sprite-sheet animation and the progress of the
/// LevelManager it is given.
/// </summary>
public class LoadingRenderer : MonoBehaviour
{
    public GuiAnimation mAnimation = new GuiAnimation();
    public Texture mTexture;

    /// <summary>
    /// Rects at 768 pixels of screen height; they are scaled by Core.YRate.
    /// </summary>
    public Rect mAnimationRect = new Rect(448, 320, 128, 128);
    public Rect mProgressRect = new Rect(412, 460, 200, 40);
    public int mDrawOrder = 10;

    private LevelManager mLevelManager;

    public void SetLevelManager(LevelManager _levelManager)
    {
        mLevelManager = _levelManager;
    }

    public void Start()
    {
        mAnimation.SetTexture(mTexture);
    }

    public void Update()
    {
        mAnimation.Update();
    }

    public void OnGUI()
    {
        GUI.depth = mDrawOrder;

        if (Event.current.type != EventType.Repaint)
            return;

        mAnimation.Draw(Scaled(mAnimationRect));

        if (mLevelManager != null)
        {
            GUI.Label(Scaled(mProgressRect), "Loading " + Mathf.RoundToInt(mLevelManager.Progress * 100) + "%");
        }
    }

    private static Rect Scaled(Rect _rect)
    {
        return new Rect(_rect.x * Core.YRate, _rect.y * Core.YRate, _rect.width * Core.YRate, _rect.height * Core.YRate);
    }
}
