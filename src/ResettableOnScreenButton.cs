/*
 * Releases the on-screen button by sending it a pointer-up event built on the current EventSystem,
 * so it does not stay held.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class ResettableOnScreenButton : MonoBehaviour
{
    UIVirtualButton uivb;

    void Start()
    {
        uivb = GetComponent<UIVirtualButton>();
    }

    public void ResetButton()
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        if (uivb != null)
        {
            uivb.OnPointerUp(eventData);
        }
    }
}
