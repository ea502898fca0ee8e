/*
 * Debug shortcuts that mark every tree, drawing or sculpture in the GameManager arrays as
 * discovered and activate each button. Each one sets the discovered count to the array length and
 * refreshes the sliders.
 */
using UnityEngine;

public class cheatCodes : MonoBehaviour
{
    public GameManager GM;

    public void discoverAllTrees()
    {
        for (int i = 0; i < GM.m_Arbres.Length; i++)
        {
            GM.m_Arbres[i].isDiscovered = true;
            GM.m_Arbres[i].btnTree.GetComponent<BtnTree>().activateBtn();
        }
        GM.discoveredTrees = GM.m_Arbres.Length;
        GM.updateSliders(false);
    }

    public void discoverAllDessins()
    {
        for (int i = 0; i < GM.m_Dessins.Length; i++)
        {
            GM.m_Dessins[i].isDiscovered = true;
            GM.m_Dessins[i].btnDessin.GetComponent<BtnDessin>().activateBtn();
        }
        GM.discoveredDessins = GM.m_Dessins.Length;
        GM.updateSliders(false);
    }

    public void discoverAllSculpt()
    {
        for (int i = 0; i < GM.m_Sculptures.Length; i++)
        {
            GM.m_Sculptures[i].isDiscovered = true;
            GM.m_Sculptures[i].btnMap.GetComponent<BtnSculpt>().activateBtn();

            // The element is taken by ref, so the write goes into the array element. The
            // teleporter position becomes the player's current position: the XR origin in VR,
            // otherwise the minimap player.
            ref GameManager.listSculpt sculpt = ref GM.m_Sculptures[i];
            sculpt.teleporterCollider = GM.isVR ? GM.XROrigin.transform.position : GM.GetComponent<MiniMap>().player.transform.position;
        }
        GM.discoveredSculptures = GM.m_Sculptures.Length;
        GM.updateSliders(false);
    }
}
