/*
 * Each frame, hides every controller hint and resets the A and X colours, then shows only what
 * applies. During pause that is both A prompts. For a hand pointing at a tree, it is the old or
 * new prompt and a hover tint. The teleport help canvases show until the XR origin moves over 1
 * unit from its start. Resetting first makes a hint vanish the same frame its condition ends.
 */
using UnityEngine;

public class ShowXRControllerBtn : MonoBehaviour
{
    public GameManager GM;
    public GameObject XROrigin;
    Vector3 XROriginPos;

    [Header("Right")]
    public GameObject btnA;
    public GameObject btnOldRight;
    public GameObject btnNewRight;
    public GameObject btnARight;
    public GameObject canvasTPRight;
    bool helper = true;

    [Header("Left")]
    public GameObject btnX;
    public GameObject btnOldLeft;
    public GameObject btnNewLeft;
    public GameObject btnALeft;
    public GameObject canvasTPLeft;

    public Color hoverColor;
    Color normalColor;

    Material  materialBtnANew, materialBtnXNew;

    void Start()
    {
        normalColor = btnA.GetComponent<Renderer>().material.color;
        // The new materials are kept, so the colour changes in Update touch only these copies.
        materialBtnANew = btnA.GetComponent<Renderer>().material = new Material(btnA.GetComponent<Renderer>().material);
        materialBtnXNew = btnX.GetComponent<Renderer>().material = new Material(btnX.GetComponent<Renderer>().material);
        XROriginPos = XROrigin.transform.position;
    }

    void Update()
    {
        btnOldRight.SetActive(false);
        btnNewRight.SetActive(false);
        btnARight.SetActive(false);
        btnOldLeft.SetActive(false);
        btnNewLeft.SetActive(false);
        btnALeft.SetActive(false);
        canvasTPLeft.SetActive(false);
        canvasTPRight.SetActive(false);

        materialBtnANew.color = normalColor;
        materialBtnXNew.color = normalColor;

        if (GM.isInit)
            return;
        
        if (GM.isPause)
        {
            btnARight.SetActive(true);
            btnALeft.SetActive(true);
            return;
        }
        
        if (GM.treePointedRight >= 0)
        {
            // Whether the old or new prompt shows depends on the pointed tree being discovered; a
            // negative index means no tree is pointed at.
            btnOldRight.SetActive(GM.m_Arbres[GM.treePointedRight].isDiscovered);
            btnNewRight.SetActive(!GM.m_Arbres[GM.treePointedRight].isDiscovered);
            materialBtnANew.color = hoverColor;
        }

        if (GM.treePointedLeft >= 0)
        {
            btnOldLeft.SetActive(GM.m_Arbres[GM.treePointedLeft].isDiscovered);
            btnNewLeft.SetActive(!GM.m_Arbres[GM.treePointedLeft].isDiscovered);
            materialBtnXNew.color = hoverColor;
        }


        if (helper)
        {
            canvasTPLeft.SetActive(true);
            canvasTPRight.SetActive(true);

            float dist = Vector3.Distance(XROriginPos, XROrigin.transform.position);
            // Once the origin is more than 1 unit away, helper turns false and is never set true
            // again, so the canvases stay hidden.
            helper = dist <= 1f;
        }
    }
}
