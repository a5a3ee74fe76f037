/*
 * Filters logging: info, warning and error reach Unity's console only when the shared Level allows
 * them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Log: MonoBehaviour
{
    public enum LogLevel { Info, Error, All, None }
    public static LogLevel Level;
    


    void Start()
    {
        // Outside the editor only errors are kept; in the editor everything shows. Until Start
        // runs, Level holds Info, its default value.
        if (!Application.isEditor)
            Level = LogLevel.Error;
        else
            Level = LogLevel.All;

        Debug.LogWarning("LogLevel is :" + Level);
    }
  
    public static void info(string text)
    {
        if (Level == LogLevel.Info || Level == LogLevel.All)
        {
            Debug.Log(text);
        }
    }
    public static void error(string text)
    {
        if (Level==LogLevel.Error||Level==LogLevel.All)
        {
            Debug.LogError(text);
        }
    }
    public static void warning(string text)
    {
        if (Level == LogLevel.Info || Level == LogLevel.All)
        {
            Debug.LogWarning(text);
        }
    }

}
