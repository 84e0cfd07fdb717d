/// <summary>
/// The notice shown while the store is asked; it has no buttons, so it is hidden by its screen.
/// </summary>
public class AppStoreConnectionDialog : GuiDialog
{
}
