/*
 * Base for animated UI panels: the Animator's isOpen bool drives showing and hiding, and the
 * CanvasGroup gates input so a closed panel neither takes clicks nor blocks them.
 */
using UnityEngine;


[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(CanvasGroup))]
public class DialogMenu : MonoBehaviour
{
    [HideInInspector]
    public UIManager uiManager;
    CanvasGroup canvasGroup;
    Animator animator;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        animator = GetComponent<Animator>();
                

        RectTransform rt = GetComponent<RectTransform>();
        // Zero offsets stretch the panel to exactly fill its anchor rectangle.
        rt.offsetMax = rt.offsetMin = Vector2.zero;

        
    }

    public bool IsOpen
    {
        get { return animator.GetBool("isOpen"); }
        set
        {
            animator.SetBool("isOpen", value);
            Interactable(value);
        }
    }

    public void Interactable(bool yn)
    {
        canvasGroup.blocksRaycasts = canvasGroup.interactable = yn;
    }
}
