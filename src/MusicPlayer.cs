/*
 * Switches music, ambient loops and mixer snapshots as the game state changes. musicClip[0] is the
 * menu tune started in Start, and world tunes follow at SelectedWorld + 1, while backgroundClip is
 * indexed by SelectedWorld directly: with world 1 selected the music is musicClip[2] and the
 * ambience backgroundClip[1].
 */
using UnityEngine;
using UnityEngine.Audio;

public class MusicPlayer : MonoBehaviour
{
    public AudioMixerSnapshot mainSnapshotPause;
    public AudioMixerSnapshot mainSnapshotNormal;
    public AudioMixerSnapshot mainAmbientSnapshot;
    public AudioClip[] musicClip;
    public AudioClip[] backgroundClip;
    public AudioSource musicSource;
    public AudioSource backgroundSource;
    public AudioSource waterSource;

    int ambient = 0;

    void OnEnable()
    {
        GameManager.OnGameStateChange += GameManager_OnGameStateChange;
    }

    void GameManager_OnGameStateChange(GameManager.GameState gs)
    {
        switch (gs)
        {
            case GameManager.GameState.LevelSelect:
                mainSnapshotNormal.TransitionTo(3f);
                waterSource.Stop();
                backgroundSource.Stop();
                // The world tune replaces the menu tune only while the menu tune is loaded, so
                // returning to level select from a level keeps the world tune running.
                if (musicSource.clip == musicClip[0])
                {
                    Music();
                }
                break;
            case GameManager.GameState.Playing:
                mainAmbientSnapshot.TransitionTo(5f);
                waterSource.Play();
                Background();
                break;
            case GameManager.GameState.Paused:
                mainSnapshotPause.TransitionTo(3f);
                break;
            case GameManager.GameState.ExitToMenu:
                waterSource.Stop();
                backgroundSource.Stop();
                // Calling Start again puts the menu tune back, so the next level select swaps the
                // world tune in.
                Start();
                break;
        }
    }

    void Music()
    {

        musicSource.clip = musicClip[Config.instance.SelectedWorld + 1];
        musicSource.Play();
    }

    void Background()
    {
        backgroundSource.clip = backgroundClip[Config.instance.SelectedWorld];
        backgroundSource.Play();
    }

    void Start()
    {
        musicSource.clip = musicClip[0];
        musicSource.Play();
    }

    void OnDisable()
    {
        GameManager.OnGameStateChange -= GameManager_OnGameStateChange;
    }

    float GetRandomTime()
    {
        return Random.Range(20f, 40f);
    }

    int GetRandomTune(int length)
    {
        return Random.Range(0, length);
    }
}
