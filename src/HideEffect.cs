using UnityEngine;

/// <summary>
/// A short fade in over the whole screen, begun when the camera jumps to a new view.
/// </summary>
public class HideEffect : MonoBehaviour
{
    public float mLength = 0.5f;

    float mAlpha = 0f;

    public void HideBegin()
    {
        mAlpha = 1f;
    }

    public void Update()
    {
        if (mAlpha > 0f)
        {
            mAlpha -= Time.deltaTime / mLength;
        }
    }

    public void OnGUI()
    {
        if (mAlpha <= 0f || Event.current.type != EventType.Repaint)
        {
            return;
        }

        // Drawn behind the screens' elements, which keep their lower depths.
        GUI.depth = 100;

        Color color = GUI.color;
        GUI.color = new Color(0f, 0f, 0f, mAlpha);
        GUI.Box(new Rect(0, 0, Screen.width, Screen.height), GUIContent.none);
        GUI.color = color;
    }
}
