/*
 * Records game events for Unity Analytics. Each public method passes its own name as the event
 * name to Send, with each argument paired with a parameter name, and Send builds the parameter
 * dictionary and issues one custom event.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends one custom analytics event per call, named after the call, with its arguments as parameters.
/// </summary>
public class UnityAnalytics : MonoBehaviour
{
    public void IapButtonClick(string id) { Send("IapButtonClick", "id", id); }
    public void IapButtonCancel(string id) { Send("IapButtonCancel", "id", id); }
    public void PlayAd(string scene, int cash) { Send("PlayAd", "scene", scene, "cash", cash); }
    public void LevelBuy(int world, int level, int cash) { Send("LevelBuy", "world", world, "level", level, "cash", cash); }
    public void DeadEndShuffleAd(int world, int level, int cash) { Send("DeadEndShuffleAd", "world", world, "level", level, "cash", cash); }
    public void DeadEndShuffleWin(bool win) { Send("DeadEndShuffleWin", "win", win); }
    public void Back(int world, int level, int cash) { Send("Back", "world", world, "level", level, "cash", cash); }
    public void Hint(int world, int level, int cash) { Send("Hint", "world", world, "level", level, "cash", cash); }
    public void DeadEnd(int world, int level, int bricks) { Send("DeadEnd", "world", world, "level", level, "bricks", bricks); }
    public void WorldOver(int world, int level, float gameTime, int cash) { Send("WorldOver", "world", world, "level", level, "gameTime", gameTime, "cash", cash); }
    public void Score(int world, int level, int score, int stars) { Send("Score", "world", world, "level", level, "score", score, "stars", stars); }

    void Send(string eventName, params object[] nameValues)
    {
        var data = new Dictionary<string, object>();
        // The arguments come in name, value pairs, so the loop steps by two and needs an even
        // count; for example, LevelBuy(2, 5, 40) gives world 2, level 5 and cash 40.
        for (int i = 0; i < nameValues.Length; i += 2)
        {
            // A name given twice keeps its last value, because the indexer overwrites rather than
            // adds.
            data[(string)nameValues[i]] = nameValues[i + 1];
        }
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, data);
    }
}
