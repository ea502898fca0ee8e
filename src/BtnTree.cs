/*
 * Shows whether the tree at treeId is discovered. activateBtn sets the visible flag, icon colour,
 * label and depth, and a click passes treeId to GM.showTreeIntoMenu. Update makes every such
 * button non-interactable while GM.detailView is active.
 */
using UnityEngine;

public class BtnTree : MonoBehaviour
{
    //Script des boutons de zoom/sélection d'un arbre
    public GameManager GM;

    public int treeId = -1;
    private int posZEnabled = 15;
    private int posZDisabled = 25;

    private bool visible = false;

    /// <summary>
    /// A discovered tree gets a white icon, its name and z 15; otherwise the icon is black at 25%
    /// opacity, the label is a question mark and z is 25. visible stays false until this runs.
    /// </summary>
    public void activateBtn()
    {
        //Si l'arbre est disponible au zoom
        if (treeId != -1 && GM.m_Arbres[treeId].isDiscovered)
        {
            visible = true;
            transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 1);
            // GetComponentInChildren checks this object itself before its children.
            GetComponentInChildren<UnityEngine.UI.Text>().text = GM.m_Arbres[treeId].name;
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, posZEnabled);
        }
        else
        {
            visible = false;
            transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = new Color(0, 0, 0, 0.25f);
            GetComponentInChildren<UnityEngine.UI.Text>().text = "?";
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, posZDisabled);
        }
    }

    public void clickBtn()
    {
        if (treeId == -1) return;
        GM.showTreeIntoMenu(treeId);
    }

    private void Update()
    {
        if (GM.detailView.activeSelf)   //Désactive tous les boutons si on a déjà un arbre en zoom
        {
            GetComponent<UnityEngine.UI.Button>().interactable = false;
        }
        else
        {
            GetComponent<UnityEngine.UI.Button>().interactable = visible;
        }
    }
}
