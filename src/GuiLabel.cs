/*
 * Text element that draws its string in the element's rect on repaint. Start sets the style's font
 * from Core.CurrentFont and sizes the rect.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Gui/Label")]
public class GuiLabel : GuiElement {
	public string mText = "Text";

	public bool mDrawDebugRect = true;

	public GUIStyle mTextStyle;
	public bool mShowAlways = false;

	// Use this for initialization
	private void Start () {
		base.Start();

		if (mTextStyle == null) {
			mTextStyle = new GUIStyle();
		}

		if (Core.CurrentFont != null) {
			mTextStyle.font = Core.CurrentFont;
		}

		Resize();
	}

	private void OnGUI () {
		GUI.depth = mDrawOrder;

		if (Event.current.type == EventType.Repaint) {
			// Text is hidden while the element is unclickable, as it is during animations, unless
			// mShowAlways is set.
			if (Clickable || mShowAlways) {
				if (!string.IsNullOrEmpty(mText))
					GUI.Label (mRect, mText, mTextStyle);
			}
		}
	}
}
