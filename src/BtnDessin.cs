/*
 * Shows whether the drawing at dessinId is discovered. activateBtn sets the visible flag, shows or
 * hides child 1 and moves the button in depth. Update then turns that flag into the Button's
 * interactable state, unless GM.detailViewDessin is active.
 */
using UnityEngine;

public class BtnDessin : MonoBehaviour
{
    public GameManager GM;

    public int dessinId = -1;
    private int posZEnabled = 15;
    private int posZDisabled = 25;

    private bool visible = false;

    /// <summary>
    /// Nothing calls this from here, so visible stays false and the button stays non-interactable
    /// until something outside calls it.
    /// </summary>
    public void activateBtn()
    {
        if (dessinId != -1 && GM.m_Dessins[dessinId].isDiscovered)
        {
            visible = true;
            transform.GetChild(1).gameObject.SetActive(true);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, posZEnabled);
        }
        else
        {
            visible = false;
            transform.GetChild(1).gameObject.SetActive(false);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, posZDisabled);
        }
    }

    public void clickBtn()
    {
        if (dessinId == -1) return;
        GM.showDessin(dessinId, true);
    }

    private void Update()
    {
        if (GM.detailViewDessin.activeSelf)
        {
            GetComponent<UnityEngine.UI.Button>().interactable = false;
        }
        else
        {
            GetComponent<UnityEngine.UI.Button>().interactable = visible;
        }
    }
}
