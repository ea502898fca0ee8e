/*
 * Drives a sculpture button from the discovery state in GM.m_Sculptures. activateBtn sets
 * isInteractable, the icon colour, the label and the depth, and Update reruns it every frame.
 * Update also shows the syrendre child only while the button is hovered, and passes isInteractable
 * to the Button unless GM.confirmBox is active. Pointer events set isHover, and a click sends
 * sculptId to GM.confirmTeleportToSculpt.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BtnSculpt : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameManager GM;

    public GameObject syrendre;

    public int sculptId = -1;
    private int posZEnabled = 15;
    private int posZDisabled = 25;

    public bool isHover;
    public bool isInteractable;

    private void Awake()
    {
        // Only buttons with a third child get syrendre and a label refresh. Table buttons get -10
        // for both depths, so activateBtn always leaves them at z -10.
        if (transform.childCount > 2)
        {
            //Les boutons sur la table ont un layout différent
            if (transform.parent.name == "carte_vide_pour_player")
            {
                posZEnabled = -10;
                posZDisabled = -10;
            }

            syrendre = transform.GetChild(2).gameObject;
            activateBtn();
        }
        else
        {
            // Id 999 skips the discovery checks: it is made interactable and full colour here, and
            // activateBtn returns at once for it.
            if (sculptId == 999)
            {
                isInteractable = true;
                transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 1);
            }
        }
    }

    void Update()
    {
        if (GM.isInit) return;

        if (syrendre != null)
        {
            // It is hidden first and shown again only when both flags hold, so it disappears as
            // soon as the pointer leaves or the sculpture turns locked.
            syrendre.SetActive(false);
            if (isInteractable && isHover)
            {
                syrendre.SetActive(true);
            }
            activateBtn();
        }
        else if (sculptId == 999)
        {
            isInteractable = true;
        }
        else if (sculptId >= 0)
        {
            activateBtn();
        }
        GetComponent<UnityEngine.UI.Button>().interactable = isInteractable && !GM.confirmBox.activeSelf;
    }

    public void activateBtn()
    {
        if (sculptId == 999) return;

        if (sculptId != -1 && GM.m_Sculptures[sculptId].isDiscovered)
        {
            isInteractable = true;
            transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 1);
            if (syrendre != null)
            {
                transform.GetChild(1).GetComponent<UnityEngine.UI.Text>().text = GM.m_Sculptures[sculptId].name;
            }
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, posZEnabled);
        }
        else
        {
            isInteractable = false;
            transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = new Color(0, 0, 0, 0.25f);
            if (syrendre != null)
            {
                transform.GetChild(1).GetComponent<UnityEngine.UI.Text>().text = "?";
            }
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, posZDisabled);
        }
    }

    public void clickBtn()
    {
        if (sculptId == -1) return;
        GM.confirmTeleportToSculpt(sculptId, GetComponent<UnityEngine.UI.Button>());
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isInteractable)
        {
            isHover = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHover = false;
    }
}
