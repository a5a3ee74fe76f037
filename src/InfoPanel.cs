/*
 * Info dialog showing an icon and text; the three-argument ShowInfo also wires its button to raise
 * the static OnInfoButtonClick with a message type.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class InfoPanel : DialogMenu
{

    public delegate void InfoButtonClickHandler(GameManager.InfoMessageType imt);
    public static event InfoButtonClickHandler OnInfoButtonClick;
    public Sprite[] icons;
    public Image imageHolder;
    public Text infoText;
    public Button button;

    UnityAction infoButtonAction;

    public void ShowInfo(int type, string text, GameManager.InfoMessageType imt)
    {
        // Removing the previous listener makes one click raise the event once, with the latest
        // imt; the two-argument overload leaves that listener in place.
        if (infoButtonAction != null)
            button.onClick.RemoveListener(infoButtonAction);
        infoButtonAction = () => OnInfoButtonClick(imt);
        button.onClick.AddListener(infoButtonAction);
        imageHolder.sprite = icons[type];
        infoText.text = text;
    }

    public void ShowInfo(int type, string text)
    {
        imageHolder.sprite = icons[type];
        infoText.text = text;
    }

}
