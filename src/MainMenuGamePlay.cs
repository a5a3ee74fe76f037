/// <summary>
/// A menu panel of a world scene; isInteractabe turns its input on and off.
/// </summary>
public class MainMenuGamePlay : DialogMenu
{
    public bool isInteractabe
    {
        set { Interactable(value); }
    }
}
