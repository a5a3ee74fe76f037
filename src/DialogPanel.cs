/*
 * Yes/no dialog: ShowDialog picks the icon by index and sets the text, and Yes and No raise the
 * static OnDialogAnswer, shared by every DialogPanel.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogPanel : DialogMenu
{
    public delegate void DialogSelected(bool answer);
    public static event DialogSelected OnDialogAnswer;
    public Sprite[] icons;
    public Image imageHolder;
    public Text infoText;

    public void ShowDialog(int type, string text)
    {
        imageHolder.sprite = icons[type];
        infoText.text = text;
    }

    public void Yes()
    {
        OnDialogAnswer(true);
    }

    public void No()
    {
        OnDialogAnswer(false);
    }

}
