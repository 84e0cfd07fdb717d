/*
 * Panel element that draws its texture, or an empty box when there is none, and swallows
 * mouse-downs inside its rect. In full-screen mode it covers the screen's long side by short side.
 * If the scaled texture is larger than that, it crops the texture around its centre.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Gui/Panel")]
public class GuiPanel : GuiElement {
	public bool mUseSourceRect;
	public bool mFullScreen = false;
	public bool mListenClick = true;
	
	/// <summary>
	/// Refenence to sprite
	/// </summary>
	public Texture mTexture;

	/// <summary>
	/// Source rect that is used in DrawTextureWithTexCoord()
	/// </summary>
	public Rect mSourceRect;

	public Color mColor = Color.white;

	private Rect mScreenRect;
	private bool mUseTexCoord;

	/// <summary>
	/// Material is used when Texture is not NULL.
	/// </summary>
	public Material mMaterial = null;

	// Use this for initialization
	void Start () {
		base.Start();

		Resize();
	}
	
	private void OnGUI () {
		GUI.depth = mDrawOrder;

		// Dynamic panels, which includes any panel with an animation playing, recompute their rect
		// on every repaint so they follow the animated transform.
		if (mIsDinamic && Event.current.type == EventType.Repaint) {
			Resize();
		}
		
		if (Event.current.type == EventType.Repaint) {
			if (mTexture != null) {
				GUI.color = mColor;
				if (mMaterial == null) {
					if (mUseSourceRect) {
						GUI.DrawTextureWithTexCoords(mRect, mTexture, mSourceRect);
					}else {
						if (!mUseTexCoord) {
							GUI.DrawTexture(mRect, mTexture);
						}else {
							GUI.DrawTextureWithTexCoords(mRect, mTexture, mScreenRect);
						}
					}
				}else {
					if (mUseSourceRect) {
						Graphics.DrawTexture(mRect, mTexture, mSourceRect, 0,0,0,0, mColor, mMaterial);
					}else {
						if (!mUseTexCoord) {
							Graphics.DrawTexture(mRect, mTexture, mMaterial);
						}else {
							Graphics.DrawTexture(mRect, mTexture, mScreenRect, 0,0,0,0, mColor, mMaterial);
						}
					}
				}
			}else {
				GUI.Box(mRect, GUIContent.none);
			}
		}

		//as we don't draw label or buttons we need to listen clicks ourselves
		if (Event.current.type == EventType.MouseDown && mListenClick) {
			if (mEnabled && mRect.Contains(Event.current.mousePosition)) {
				// Marks the click consumed while the panel is enabled and the click falls inside
				// its rect.
				Event.current.Use();
			}
		}
	}

	public override void Resize() {
		mUseTexCoord = false;

		if (mFullScreen) {
			// The long and short sides fill the width and height, so the rect always spans a
			// landscape size.
			int longSide = (Screen.height > Screen.width) ? Screen.height : Screen.width;
			int shortSide = (Screen.height < Screen.width) ? Screen.height : Screen.width;

			base.Resize();

			mRect.x = 0;
			mRect.y = 0;
			// Full-screen mode requires mTexture to be set.
			mRect.width = mTexture.width;
			mRect.height = mTexture.height;

			ScaleRect(ref mRect);

			mScreenRect.y = 0;
			mScreenRect.x = 0;
			mScreenRect.height = 1;
			mScreenRect.width = 1;

			// Example: a texture scaled to 2400 wide on a 1600-pixel long side shows width
			// fraction 0.667, centred with x 0.167.
			if (mRect.width > longSide) {
				mUseTexCoord = true;
				mScreenRect.width = (longSide / mRect.width);
			}

			if (mRect.height > shortSide) {
				mUseTexCoord = true;
				mScreenRect.height = (shortSide / mRect.height);
			}

			if (mUseTexCoord) {
				mScreenRect.x = 0.5f - mScreenRect.width / 2;
				mScreenRect.y = 0.5f - mScreenRect.height / 2;
			}

			mRect.width = longSide;
			mRect.height = shortSide;

			// Offsets by the transform position as a fraction of the two sides.
			mRect.x += longSide * transform.position.x;
			mRect.y += shortSide * transform.position.y;
		}else {
			base.Resize();
		}
	}
}
