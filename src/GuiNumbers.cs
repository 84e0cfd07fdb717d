using UnityEngine;

/// <summary>
/// A label whose mText is a number, or a format string that its screen fills in.
/// </summary>
[AddComponentMenu("Gui/Numbers")]
public class GuiNumbers : GuiLabel {
}
