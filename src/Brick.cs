/*
 * Drives how a single tile looks on screen: the selection tint and marker, the hint tint, the miss
 * shake, fading, and the fly-off on death, timed with LeanTween and coroutines. Colors and the
 * particle prefab come from the BoardManager passed to Initialize, so that call must come before
 * any visual method. Clicks are passed on through the static OnBrickSelected event. Calls with
 * fast set skip the visuals.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using CreativeSpore.LeanTweenExt;

public class Brick:MonoBehaviour,IPointerClickHandler
{

    const float animationTime=0.5f;
    bool beginKill = false;

    Transform selectTransform;
    Transform missTransform;
    
    BoardManager board;
    MeshRenderer mr;
    public delegate void BrickEvent(Brick brick);
    public static event BrickEvent OnBrickSelected;
    public void Awake()
    {
        mr = GetComponent<MeshRenderer>();
        // The child objects named Select and Miss hold the marker graphics. The show and hide
        // methods below need both to exist.
        selectTransform = transform.Find("Select");
        missTransform = transform.Find("Miss");

    }

    public Brick Initialize(BoardManager _board)
    {
        board = _board;

        return this;
    }

    void SetColor(Color _color)
    {
        if (mr!=null)
        mr.materials[0].color = _color;
    }
   
    void SelectAnimation()
    {
        // Shrinks to 85% over 0.2 s, then springs back to full size over 0.1 s.
        LeanTween.scale(gameObject, Vector3.one * 0.85f, .2F).setOnComplete(
         () => LeanTween.scale(gameObject, Vector3.one, .1f));
    }
    public void Select(bool fast)
    {
        if (!fast)
        {
            SelectAnimation();
            SetColor(board.SelectionColor);
            ShowSelect(true);
        }
    }
    void ShowSelect(bool yn)
    {
       
        if (yn)
        { 
            selectTransform.gameObject.SetActive(yn);
        }
        else
        {
            // Hiding waits animationTime (0.5 s), so the marker stays visible while a kill or
            // deselect animation plays.
            StartCoroutine(DisableSelect(animationTime));
        }

    }

    IEnumerator DisableSelect(float delay)
    {
        yield return new WaitForSeconds(delay);
        selectTransform.gameObject.SetActive(false);
    }

    void ShowMiss(bool yn)
    {

        if (yn)
        {
            missTransform.gameObject.SetActive(yn);
            
        }
        else
        {
            StartCoroutine(DisableMiss(animationTime));
            
        }

    }

    IEnumerator DisableMiss(float delay)
    {
        yield return new WaitForSeconds(delay);
        missTransform.gameObject.SetActive(false);
    }

    public void Restore()
    {
        Transform parts = Instantiate(board.ParticleDestory, transform.position, transform.rotation);
        parts.GetComponent<ParticleSystem>().Play();
        GameObject.Destroy(parts.gameObject, 1f);
      
    }

    public void Miss()
        {
        if (selectTransform.gameObject.activeSelf)
        {
            selectTransform.gameObject.SetActive(false);
        }

        Quaternion rot = transform.rotation;
        // Rotates by each tween value between -2 and 2 over 0.25 s to make a shake. The rotation
        // saved beforehand is then restored, so the added turns leave no tilt.
        LeanTween.value(-2, 2, .25f).setEaseInOutBounce().setLoopOnce().setOnUpdate((v) => transform.Rotate(0, 0, v)). setOnComplete(()=>transform.rotation=rot);

        // This pair of calls shows the Miss marker at once and hides it 0.5 s later.
        ShowMiss(true);
        ShowMiss(false);

    }    

    public void Deselect(float delay, bool fast)
    {
        if (!fast)
        {
            SetColor(board.NormalColor);
            ShowSelect(false);
        }
    }
    public void setFadeColor()
    {
        LeanTween.color(this.gameObject, board.FadeColor, animationTime);
    }
    public void setNormalColor()
    {
        LeanTween.color(this.gameObject, board.NormalColor, animationTime);
    }
    public void Hint(bool yn)
    {
        if (yn)
        {
            LeanTween.color(gameObject, board.HintColor, animationTime);
        }
        else
        {
            // Turning a hint off goes through the deselect path, which restores the normal color
            // and hides the marker.
            Deselect(0, false);
        }
    }
    /// <summary>
    /// Mark the object as killed and play its death animation, and then destroy
    /// </summary>
    public void Kill(bool fast)
    {
        if (!fast)
        {
            Transform parts = Instantiate(board.ParticleDestory, transform.position, transform.rotation);
            parts.GetComponent<ParticleSystem>().Play();
            ShowSelect(false);
            // The brick rises to y 15 over 0.5 s. The particles and the brick are destroyed only
            // when the tween completes.
            LeanTween.moveY(this.gameObject, 15, animationTime).setEaseInSine().setOnComplete(
                () =>
                {
                    Destroy(parts.gameObject);
                    Destroy(gameObject);
                }
                );
            
        }
        else
        {
            // A fast kill skips the particles and the tween and destroys the object at once.
            Destroy(this.gameObject);
        }


    }

    public void OnPointerClick(PointerEventData eventData)
    {
        
        OnBrickSelected(this);
    }
}
