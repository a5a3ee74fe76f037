using UnityEngine;

/// <summary>
/// Prize dialog: draws a prize and shows it. Its answer goes out through DialogPanel.OnDialogAnswer.
/// </summary>
public class Lottery : DialogPanel
{
    public void Play(int from, int to)
    {
        int prize = Random.Range(from, to);
        Log.info("Lottery prize: " + prize);
        infoText.text = "You won prize " + prize + "!";
    }
}
