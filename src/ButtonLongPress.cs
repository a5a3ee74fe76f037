/*
 * Raises onLongPress when a pointer stays down on this object for holdTime seconds. OnPointerDown
 * schedules OnLongPress by name, and releasing or leaving before then cancels it, so a short tap
 * fires nothing.
 */
using UnityEngine; 
using UnityEngine.Events; 
using UnityEngine.EventSystems;
 
public class ButtonLongPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler { 
    
    [SerializeField, Tooltip("How long must pointer be down on this object to trigger a long press")] 
    private float holdTime = 1;

    public void OnPointerDown(PointerEventData eventData) {
        Invoke ("OnLongPress", holdTime);
    }

    public void OnPointerUp(PointerEventData eventData) {
        CancelInvoke("OnLongPress");
    }
 
    public void OnPointerExit(PointerEventData eventData) {
        CancelInvoke ("OnLongPress");
    }
 
    public UnityEvent onLongPress = new UnityEvent();
    
    private void OnLongPress() {
        onLongPress.Invoke ();
    } 
    
} 
