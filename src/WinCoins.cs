/// <summary>
/// Shows the coins Bank.Lottery won; Yes closes it through OnDialogAnswer.
/// </summary>
public class WinCoins : DialogPanel
{
    public void Play(int coins)
    {
        infoText.text = "+" + coins + " coins";
    }
}
