using CreativeSpore.LeanTweenExt;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Floating points label: shows "+value", rises and destroys itself.
/// </summary>
public class PointText : MonoBehaviour
{
    public float FloatHeight = 1f;
    public float FloatTime = 1f;

    public void GO(int value, Color color)
    {
        Text text = GetComponent<Text>();
        text.text = "+" + value;
        text.color = color;
        LeanTween.moveY(gameObject, transform.position.y + FloatHeight, FloatTime).setOnComplete(() => Destroy(gameObject));
    }
}
