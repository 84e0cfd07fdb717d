/// <summary>
/// Tells something; its one button hides it.
/// </summary>
public class OkDialog : GuiDialog
{
}
