using UnityEngine;

/// <summary>
/// A button that flips mChecked on each click and tells its screen through OnChecked.
/// </summary>
[AddComponentMenu("Gui/Check Box")]
public class GuiCheckBox : GuiButton {
	public bool mChecked = false;

	public Texture mCheckedTexture;
	public Texture mCheckedPressedTexture;

	protected override void Click() {
		mChecked = !mChecked;

		if (mCurrentGameScreen != null) {
			mCurrentGameScreen.OnChecked(name, mChecked);
		}
	}

	protected override Texture CurrentTexture() {
		if (!mChecked) {
			return base.CurrentTexture();
		}
		return (mPressed && mCheckedPressedTexture != null) ? mCheckedPressedTexture : mCheckedTexture;
	}

	protected override string BoxText() {
		return mChecked ? "on" : "off";
	}
}
