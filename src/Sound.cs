/*
 * Plays one-shot sound effects through the AudioSource on the same GameObject, fetched in Awake.
 * PlaySFX maps each Sound value to its serialized clip, and the PlayUI methods are shortcuts for
 * three of them; PlayOneShot lets overlapping effects sound together.
 */
using UnityEngine;

public class Sounds : MonoBehaviour
{
    AudioSource SFX;

    public enum Sound { BrickSelect, BrickDeselect, Score, ComboGone, CoinAdd, CoinTake, UIclick, UIshow, UIhide }

    [SerializeField]
    AudioClip SoundSelect, SoundDeselect, SoundScore, ComboGone, CoinAdd, CoinTake, UIclick, UIshow, UIhide;

    void Awake()
    {
        SFX = GetComponent<AudioSource>();
    }

    public void PlayUIclick()
    {
        SFX.PlayOneShot(UIclick);
    }

    public void PlayUIshow()
    {
        SFX.PlayOneShot(UIshow);
    }

    public void PlayUIhide()
    {
        SFX.PlayOneShot(UIhide);
    }

    /// <summary>
    /// Each of the nine enum values has its own case; BrickSelect, BrickDeselect and Score use the
    /// clips SoundSelect, SoundDeselect and SoundScore.
    /// </summary>
    public void PlaySFX(Sound snd)
    {
        switch (snd)
        {
            case Sound.Score:
                SFX.PlayOneShot(SoundScore);
                break;
            case Sound.BrickSelect:
                SFX.PlayOneShot(SoundSelect);
                break;
            case Sound.BrickDeselect:
                SFX.PlayOneShot(SoundDeselect);
                break;
            case Sound.ComboGone:
                SFX.PlayOneShot(ComboGone);
                break;
            case Sound.CoinAdd:
                SFX.PlayOneShot(CoinAdd);
                break;
            case Sound.CoinTake:
                SFX.PlayOneShot(CoinTake);
                break;
            case Sound.UIclick:
                SFX.PlayOneShot(UIclick);
                break;
            case Sound.UIhide:
                SFX.PlayOneShot(UIhide);
                break;
            case Sound.UIshow:
                SFX.PlayOneShot(UIshow);
                break;
        }
    }
}
