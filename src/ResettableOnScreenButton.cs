using UnityEngine;
using UnityEngine.EventSystems;
public class ResettableOnScreenButton : MonoBehaviour
{
    UIVirtualButton uivj;

    void Start()
    {
        uivj = GetComponent<UIVirtualButton>();
    }

    public void ResetButton()
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        if (uivj != null)
        {
            // A synthetic pointer-up releases a button stuck pressed.
            uivj.OnPointerUp(eventData);
        }
    }
}
