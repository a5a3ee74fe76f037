/*
 * Drives one level-select button from bi: Set copies its fields into the properties, picks sprites
 * by world, sets the click and stats by Locked, Unlocked or Open state, and loads a Base64
 * thumbnail. Open later turns a button Open in place. Clicks go through two static events shared
 * by all buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour {

    public string TextureData
    {
        get;
        private set;
    }

    public string Info
    {
        get;
        private set;
    }

    public int LevelNo
    {
        get;
        private set;
    }

    Texture2D texture;

    public int LevelNumber;
    /// <summary>
    /// It is a struct, so handlers get a copy and bi must be reassigned whole to change it.
    /// </summary>
    public struct ButtonInfo
    {
        public bool isPefect;
        public Color perfectColor;
        public int Points;
        public string Time;
        public int Cost;
        public State State;
        public int Bricks;
        public int Stars;
        public int Number;
        public int World;
        public string TextureData;
        public Button button;
    }

    public RawImage rImage;
    public Text LevelNumberText;
    public Text LevelCostText;
    public Text bricksCount;
    public Image backImage;
    public Image brickImage;
    public ParticleSystem Partikle;
    public Sprite[] LockedSprite;
    public Sprite[] UnlockedSprite;
    public Sprite[] OpenSprite;
    public Text starsInfo;
    public Text pointsInfo;
    public Text timeInfo;
    public int Cost;
    public GameObject BuyButton;

    Button button;
    public State ButtonState;

    public ButtonInfo bi;

    public delegate void LevelButtonClickHandler(object sender, ButtonInfo a);
    public static event LevelButtonClickHandler OnLevelButtonClick;
    public static event LevelButtonClickHandler OnUnlockedLevelClick;
    public enum State
    {
        Locked,
        Unlocked,
        Open
    }

    /// <summary>
    /// bi must be filled first; World indexes LockedSprite, UnlockedSprite and OpenSprite, so each
    /// needs an entry for every world used.
    /// </summary>
    public void Set (Button _button)
    {
        button = _button;

        // One texture is kept and reused by every Set call; LoadImage resizes it to the decoded image.
        if (texture == null)
            texture = new Texture2D(128, 128);

        LevelNumber = bi.Number;
        TextureData = bi.TextureData;
        ButtonState = bi.State;
        LevelNo = bi.Number;
        Cost = bi.Cost;

        // Starts from the Locked look: stats blank, buy button hidden, click disabled; the state
        // branches then overwrite what they need. Listeners are not removed here, but a locked
        // button cannot be clicked.
        timeInfo.text = pointsInfo.text = starsInfo.text = "";

        BuyButton.SetActive(false);
        
        backImage.sprite = LockedSprite[bi.World];
        
        button.interactable = false;

        bricksCount.text = bi.Bricks.ToString();

        if (ButtonState == State.Unlocked)
        {
            backImage.sprite = UnlockedSprite[bi.World];
            BuyButton.SetActive(true);
            button.interactable = true;
            // Removing first keeps a reused button from raising its event once per earlier Set.
            // The lambda reads the bi field at click time, so it sees later reassignments.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => OnUnlockedLevelClick(button, bi));
        }

        if (ButtonState == State.Open)
        {            
            backImage.sprite = OpenSprite[bi.World];            
            button.interactable = true;
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => OnLevelButtonClick(button, bi));

            timeInfo.text = bi.Time;
            pointsInfo.text = bi.Points.ToString();
            starsInfo.text = bi.Stars.ToString();

            if (bi.isPefect)
            {
                pointsInfo.color = bi.perfectColor;
            }
            else
            {
                pointsInfo.color = Color.white;
            }                            
        }


        LevelNumberText.text = "Level " + LevelNumber.ToString();
        LevelCostText.text = Cost.ToString();
        // LoadImage decodes the Base64 bytes; when TextureData is null, rImage keeps its old
        // texture.
        if (TextureData != null)
        {
            texture.LoadImage(Convert.FromBase64String(this.TextureData));
        rImage.texture = texture;
            }
    }

    /// <summary>
    /// Repeats the Open branch of Set plus 20 particles; pointsInfo keeps its color when the level
    /// is not perfect.
    /// </summary>
    public void Open()
    {
        Partikle.Emit(20);
        ButtonState = State.Open;
        BuyButton.SetActive(false);
        backImage.sprite = OpenSprite[bi.World];
        button.interactable = true;
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => OnLevelButtonClick(button, bi));

        timeInfo.text = bi.Time;
        pointsInfo.text = bi.Points.ToString();
        starsInfo.text = bi.Stars.ToString();

        if (bi.isPefect)
        {
            pointsInfo.color = bi.perfectColor;
        }
    }

}
