/// <summary>
/// A menu panel of the menu scene; it opens and closes as a DialogMenu does.
/// </summary>
public class MainMenu : DialogMenu
{
}
