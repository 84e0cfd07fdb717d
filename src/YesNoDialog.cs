using UnityEngine;

/// <summary>
/// Asks a question; its buttons are named "yes" and "no". Each handler gets true for yes.
/// </summary>
public class YesNoDialog : GuiDialog
{
    /// <summary>
    /// When yes or no is pressed.
    /// </summary>
    public event System.Action<bool> OnButtonClickBegin;

    /// <summary>
    /// When yes or no is released, after the dialog has hidden.
    /// </summary>
    public event System.Action<bool> OnButtonClick;

    public void SetButton(string _buttonId, Texture _normal, Texture _pressed)
    {
        Init();
        foreach (GuiButton button in mButtons)
        {
            if (string.Equals(button.name, _buttonId, System.StringComparison.OrdinalIgnoreCase))
            {
                button.SetTextures(_normal, _pressed);
            }
        }
    }

    protected override void OnButtonPress(string _buttonId)
    {
        if (OnButtonClickBegin != null)
        {
            OnButtonClickBegin(IsYes(_buttonId));
        }
    }

    protected override void OnButtonRelease(string _buttonId)
    {
        base.OnButtonRelease(_buttonId);

        if (OnButtonClick != null)
        {
            OnButtonClick(IsYes(_buttonId));
        }
    }

    private static bool IsYes(string _buttonId)
    {
        return string.Equals(_buttonId, "yes", System.StringComparison.OrdinalIgnoreCase);
    }
}
