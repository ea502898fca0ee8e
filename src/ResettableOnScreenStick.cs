using UnityEngine;
using UnityEngine.EventSystems;

public class ResettableOnScreenStick : MonoBehaviour
{
    public GameManager GM;
    public UIVirtualJoystick uivj;

    void Start()
    {
        uivj = GetComponent<UIVirtualJoystick>();
    }

    public void ResetJoystick()
    {
        // Nothing is reset during game init.
        if (GM.isInit)
            return;
        
        if (uivj != null && uivj.handleRect)
        {
            // The handle is recentred visually; the pointer-up below clears the input value.
            uivj.handleRect.anchoredPosition = Vector2.zero;
        }

        if (uivj != null)
        {
            // SIMULATE A POINTER UP EVENT (if not the joystick will keep the last stick direction)
            SimulatePointerUp();
        }
    }

    void SimulatePointerUp()
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        uivj.OnPointerUp(eventData);
    }
}
