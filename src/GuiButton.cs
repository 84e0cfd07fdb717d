using UnityEngine;

/// <summary>
/// A press and a release inside the button click it: the screen's OnClick gets its name, unless a
/// dialog has set mOnPress / mOnClick to answer it instead.
/// </summary>
[AddComponentMenu("Gui/Button")]
public class GuiButton : GuiElement {
	public Texture mNormalTexture;
	public Texture mPressedTexture;
	public Texture mDisabledTexture;

	public System.Action<string> mOnPress;
	public System.Action<string> mOnClick;

	protected bool mPressed = false;

	private void Start() {
		base.Start();

		Resize();
	}

	private void OnDisable() {
		mPressed = false;
	}

	public bool IsActive {
		get {
			return enabled && mEnabled;
		}
	}

	public void SetTextures(Texture _normal, Texture _pressed) {
		mNormalTexture = _normal;
		mPressedTexture = _pressed;
	}

	public void SetTextures(Texture _normal, Texture _pressed, Texture _disabled) {
		SetTextures(_normal, _pressed);
		mDisabledTexture = _disabled;
	}

	private void OnGUI() {
		GUI.depth = mDrawOrder;

		Event e = Event.current;

		if (e.type == EventType.Repaint) {
			// Dynamic elements re-measure each repaint because animations change their transforms.
			if (mIsDinamic) {
				Resize();
			}
			Draw();
		}else if (e.type == EventType.MouseDown) {
			if (IsActive && Clickable && mRect.Contains(e.mousePosition)) {
				mPressed = true;
				e.Use();
				if (mOnPress != null) {
					mOnPress(name);
				}
			}
		}else if (e.type == EventType.MouseUp && mPressed) {
			mPressed = false;
			if (IsActive && Clickable && mRect.Contains(e.mousePosition)) {
				e.Use();
				Click();
			}
		}
	}

	protected virtual void Click() {
		if (mOnClick != null) {
			mOnClick(name);
		}else if (mCurrentGameScreen != null) {
			mCurrentGameScreen.OnClick(name);
		}
	}

	protected virtual Texture CurrentTexture() {
		if (!IsActive) {
			return mDisabledTexture != null ? mDisabledTexture : mNormalTexture;
		}
		return (mPressed && mPressedTexture != null) ? mPressedTexture : mNormalTexture;
	}

	/// <summary>
	/// Text of the box drawn when there is no texture.
	/// </summary>
	protected virtual string BoxText() {
		return string.Empty;
	}

	private void Draw() {
		Color color = GUI.color;
		// Without a texture of its own the disabled look is a faded one.
		if (!IsActive && mDisabledTexture == null) {
			GUI.color = new Color(color.r, color.g, color.b, color.a * 0.5f);
		}

		Texture texture = CurrentTexture();
		if (texture != null) {
			GUI.DrawTexture(mRect, texture);
		}else {
			GUI.Box(mRect, BoxText());
		}

		GUI.color = color;
	}
}
