/*
 * Dialog menu with level export helpers. SaveToCloud runs the Upload coroutine, which yields to
 * UploadPNG, only when json is non-empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class Export : DialogMenu {

    public RenderTexture RenderText;
    public Camera RenderCamera;
    public RawImage rawImage;
    public bool isInEditor = true;
    public InputField txtField;

    string json = "";
	// Use this for initialization
	void Start () {
	
	}

    public void OpenJsonPanel(bool yn)
    {
    }
    
    public void SaveToCloud()
    {
        Debug.Log("Export String Lenght: " + json.Length);
        if (json.Length > 0)
            StartCoroutine(Upload(json));
    }

    public void SaveToAsset()
    {

    }

    /// <summary>
    /// Counts one step per pair of bricks: steps 1 to 9 give ten times their number, later steps
    /// 100 each. For 24 bricks, half is 12, giving 450 + 300 = 750; odd counts round down, and
    /// fewer than 2 bricks give 0.
    /// </summary>
    int GetMaxPoints(int bricks)
    {
        int half = bricks / 2;
        int points = 0;
        for (int i = 1; i <= half; i++)
        {
            if(i < 10)
                points += i * 10;
            else
                points += 100;                
        }
        return points;
    }

    /// <summary>
    /// Copies every field of a LevelsManager.Info into a new LevelInfo ScriptableObject.
    /// </summary>
    LevelInfo LevelToAssetLevel(LevelsManager.Info li)
    {
        LevelInfo asset = ScriptableObject.CreateInstance<LevelInfo>();
        asset.LevelData = li.LevelData;
        asset.LevelImage = li.LevelImage;
        asset.Bricks = li.Bricks;
        asset.Layers = li.Layers;
        asset.LevelIndex = li.LevelIndex;
        asset.LevelName = li.LevelName;
        asset.Points = li.Points;
        asset.Seeds = li.Seeds;
        return asset;
    }

    string RenderToText(RenderTexture ren)
    {
        return "";
    }

    IEnumerator Upload(string json) {
        yield return UploadPNG(json);
    }

    IEnumerator UploadPNG(string json)
    {
        yield return null;
    }
}
