// Stand-in for the starter assets' mobile on-screen controls: a virtual joystick and a virtual button.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIVirtualJoystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    [Serializable] public class Event : UnityEvent<Vector2> { }

    public RectTransform containerRect, handleRect;
    public float joystickRange = 50f, magnitudeMultiplier = 1f;
    public bool invertXOutputValue, invertYOutputValue;
    public Event joystickOutputEvent = new Event();

    void Start() => SetHandle(Vector2.zero);

    public void OnPointerDown(PointerEventData eventData) => OnDrag(eventData);

    /// <summary>The pointer's offset from the container's pivot, over the range, clamped to the unit circle.</summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (containerRect == null) return;
        Vector2 local = containerRect.InverseTransformPoint(new Vector3(eventData.position.x, eventData.position.y, containerRect.position.z));
        // Starter Assets instead scales the local point by the container's size, not
        // joystickRange, and clamps only the handle, so its output can exceed length 1.
        Vector2 stick = joystickRange > 0f ? local / joystickRange : Vector2.zero;
        if (stick.magnitude > 1f) stick = stick.normalized;
        SetHandle(stick * joystickRange);
        Output(stick);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        SetHandle(Vector2.zero);
        Output(Vector2.zero);
    }

    void SetHandle(Vector2 position)
    {
        if (handleRect != null) handleRect.anchoredPosition = position;
    }

    void Output(Vector2 stick)
    {
        Vector2 v = new Vector2(invertXOutputValue ? -stick.x : stick.x, invertYOutputValue ? -stick.y : stick.y) * magnitudeMultiplier;
        joystickOutputEvent.Invoke(v);
    }
}

public class UIVirtualButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    [Serializable] public class BoolEvent : UnityEvent<bool> { }
    [Serializable] public class Event : UnityEvent { }

    public BoolEvent buttonStateOutputEvent = new BoolEvent();
    public Event buttonClickOutputEvent = new Event();

    public void OnPointerDown(PointerEventData eventData) => buttonStateOutputEvent.Invoke(true);
    public void OnPointerUp(PointerEventData eventData) => buttonStateOutputEvent.Invoke(false);
    public void OnPointerClick(PointerEventData eventData) => buttonClickOutputEvent.Invoke();
}
