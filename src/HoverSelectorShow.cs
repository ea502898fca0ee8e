/*
 * Shows a selector frame on this UI element while it is selected, but only when GM.isVR is false
 * and GM.isControllerMaster is true. It can also block the element while the manager's confirm box
 * is visible. The frame is created from the manager's prefab on the first selection and reused
 * after that.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HoverSelectorShow : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    GameObject selectorObj;

    GameManager GM;
    
    public bool disableIfConfirmBoxIsVisible;

    void Start()
    {
        if (GM == null)
            GM = FindAnyObjectByType<GameManager>();
    }

    void Update()
    {
        if (disableIfConfirmBoxIsVisible)
        {
            if (GetComponent<Button>())
            {
                // This runs every frame, so the element follows the confirm box as it opens and
                // closes; a Button is checked before a Slider.
                GetComponent<Button>().interactable = !GM.confirmBox.activeSelf;
            }
            else if (GetComponent<Slider>())
            {
                GetComponent<Slider>().interactable = !GM.confirmBox.activeSelf;
            }
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (GM == null)
        {
            return;
        }
        
        if (selectorObj == null)
        {
            selectorObj = Instantiate(GM.selectorForHover, transform);

            RectTransform rt = selectorObj.GetComponent<RectTransform>();
            // Anchors stretched to the parent with zero offsets make the frame cover the element
            // exactly, whatever its size.
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
            rt.localScale = Vector3.one;
            rt.localRotation = Quaternion.identity;
        }
        selectorObj.SetActive(!GM.isVR && GM.isControllerMaster);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (selectorObj == null || GM == null)
            return;
        
        selectorObj.SetActive(false);
    }

    void OnEnable()
    {
        if (EventSystem.current == null)
            return;

        // Restores the frame that OnDisable hid. On the first enable GM is still null because
        // Start has not run yet, so OnSelect returns early.
        if (EventSystem.current.currentSelectedGameObject == gameObject)
        {
            OnSelect(null);
        }
    }

    void OnDisable()
    {
        if (selectorObj != null)
            selectorObj.SetActive(false);
    }

}
