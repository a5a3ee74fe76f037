using UnityEngine.UI;

/// <summary>
/// Game-over dialog: shows the level's result, and puts the coins earned for new stars into the Bank.
/// </summary>
public class ShowOverPoints : MahjongObject
{
    public Text PointsText;
    public Text MaxPointsText;
    public Text TimeText;
    public Text StarsText;
    public Text CoinsText;
    public Text StarPointsText;

    public void ShowPoints(int points, int maxPoints, string time, int stars, int coins, float[] starPoints)
    {
        PointsText.text = points.ToString();
        MaxPointsText.text = maxPoints.ToString();
        TimeText.text = time;
        StarsText.text = stars + "/3";
        CoinsText.text = "+" + (coins > 0 ? coins : 0);
        StarPointsText.text = string.Format("{0:0} / {1:0} / {2:0}", starPoints[0], starPoints[1], starPoints[2]);

        // GameOver only counts these coins; nothing else hands them to the Bank.
        if (coins > 0)
        {
            Bank.Put(coins, true);
        }
    }
}
