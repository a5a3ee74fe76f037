/*
 * Keeps the score and a combo multiplier that rises with each Hit and decays when a countdown runs
 * out. Hit adds BasePoint times the current stage, restarts the countdown and raises the stage up
 * to 10. Update counts down only while the game is playing, and when the countdown drops below
 * zero ComboNull drops the stage back to 1. UpdateUI redraws the labels and combo bar after every
 * change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : MahjongObject
{
    [Range(0.1f, 1f)]
    [SerializeField]
    float ColorLerpSpeed = 0.5f;
    public int BasePoint = 10, Total = 0;
    public Text pointText, comboText;
    public GameObject pointTextPrefab;
    public Image comboImage, timerImage;
    public Color baseColor, flashColor;
    int count = 0;
    bool timerOn;
    float TimerAmount = 7f;
    float countDown, timerPrc = 0.15f, prev;
    public int flashRepeats = 3;
    public float flashDelay = 1f;
    float delay = 1f;
    int comboStage = 1;
    int currentWorld;

    public override void Start()
    {
        base.Start();
        TimerReset(false);
        UpdateUI();

        currentWorld = Config.SelectedWorld;

        // World 0 gives 7 seconds to keep a combo, world 1 gives 10 and every other world 12.
        if (currentWorld == 0)
        {
            TimerAmount = 7;
        }
        else if (currentWorld == 1)
        {
            TimerAmount = 10;
        }
        else
        {
            TimerAmount = 12;
        }

        // Bar fraction per second, equal to 1 / TimerAmount: for 7 seconds, (100 / 7) * 0.01 ≈
        // 0.143, so a full countdown of 7 maps to a full bar.
        timerPrc = (100 / TimerAmount) * 0.01f;
    }

    public void Hit(bool showPoints, Vector3 poz)
    {
        comboImage.CrossFadeAlpha(1f, 1f, true);
        timerImage.CrossFadeAlpha(0.8f, 1f, true);
        // Points use the stage before it is raised: with BasePoint 10 and stage 3 this hit scores
        // 30 and the next one 40.
        Total += BasePoint * comboStage;
        if (showPoints)
        {
            ShowPoints(BasePoint * comboStage, poz);
        }
        UpdateUI();
        countDown = TimerAmount;
        timerOn = true;
        if (comboStage < 10)
        {
            comboStage++;
        }
    }

    public void NewGameUpdate(int maxPoints)
    {
        Total = 0;
        comboStage = 1;
        TimerReset(false);
        UpdateUI();
    }

    public void TimerReset(bool withCombo)
    {
        comboImage.CrossFadeAlpha(0.3f, 1f, true);
        countDown = TimerAmount;
        timerImage.fillAmount = 1f;
        timerImage.CrossFadeAlpha(0.3f, 1f, true);
        if (withCombo)
        {
            comboStage = 1;
        }
        UpdateUI();
        timerOn = false;
    }

    void UpdateUI()

    {
        StartCoroutine(Flash());
        comboText.text = string.Format("x{0}", comboStage);
        // Stage 1 fills a tenth of the bar and stage 10 the whole bar; the same fraction blends
        // the bar colour from baseColor towards flashColor.
        comboImage.fillAmount = comboStage * 0.1f;
        pointText.text = Total.ToString();
        comboImage.color = Color.Lerp(baseColor, flashColor, comboImage.fillAmount);
    }

    void ShowPoints(int value, Vector3 poz)
    {
        var amt = Instantiate(pointTextPrefab, poz, pointTextPrefab.transform.rotation);
        amt.GetComponent<PointText>().GO(value, flashColor);
    }

    IEnumerator Flash()
    {
        pointText.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        comboText.transform.localScale = new Vector3(1.75f, 1.75f, 1f);
        yield return new WaitForSeconds(flashDelay);
        pointText.transform.localScale = Vector3.one;
        comboText.transform.localScale = Vector3.one;
    }

    public void ComboNull()
    {
        timerOn = false;
        SoundManager.PlaySFX(Sounds.Sound.ComboGone);
        TimerReset(true);
        comboStage = 1;
        UpdateUI();
    }

    /// <summary>
    /// Lowers the stage by one, never below 1, and stops the countdown without clearing the combo.
    /// </summary>
    public void ComboTakeOne()
    {
        if (comboStage > 1)
        {
            comboStage--;
            TimerReset(false);
            UpdateUI();
        }
    }


    // Update is called once per frame
    void Update()
    {
        if (GameManager.isPlaying)
        {
            if (timerOn)
            {
                countDown -= Time.deltaTime;
                if (countDown < 0f)
                {
                    ComboNull();
                }
                timerImage.fillAmount = countDown * timerPrc;
            }
        }
    }
}
