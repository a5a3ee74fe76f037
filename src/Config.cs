/*
 * A singleton of settings that survives scene loads. It holds the selected world and level, return
 * targets, audio and gyro values, and references to shared services.
 */
using UnityEngine;

public class Config : MonoBehaviour
{
    public int SelectedLevel;
    public int SelectedWorld;

    public int ReturnFromWorld = -1;
    public int ReturnFromLevel =-1;
  
     
    public int WorldUnlocked = -1;

    public bool GPSOK;
    public bool GYRO;
    public float GyroOffset;

    public float MusicVOL;
    public float SoundVOL;

    public bool AllOpened;
    public bool coldStart = true;

    public int Session;

    public Log log;
    public PlayGames play;
    public LevelsStats stats;
    public UnityAnalytics analytics;
    public MusicPlayer musicPlayer;

    private void Awake()
    {
        // The first Config to wake becomes the instance and is kept across scenes. Any later copy
        // destroys its own GameObject.
        if (_instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            _instance = this;
            UnityEngine.Debug.Log("Settings init");
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
            UnityEngine.Debug.Log("Settings already ON");
        }
    }
    static Config _instance;
    public static Config instance
    {
        get
        {
            // On first access the getter reuses a GameObject named _Config, or creates one if none
            // exists. It adds a Config component when none is attached.
            if (_instance == null)
            {
                GameObject go=GameObject.Find("_Config");
                if (go == null)
                {
                      go = new GameObject("_Config");
                }

                _instance=go.GetComponent<Config>();
                if (_instance == null)
                {
                   _instance= go.AddComponent<Config>();
                }
            }

            return _instance;
        }
    }
}
