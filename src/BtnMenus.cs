using UnityEngine;
using UnityEngine.UI;

public class BtnMenus : MonoBehaviour
{
    //Script des 4 boutons de sélection d'un onglet du MAC

	//Layer de cet onglet à afficher
	public GameObject layer;

	private Image icon;
	private Color colorEnabled, colorDisabled;

	public GameManager GM;
    public Button firstSelected;

	void Start()
	{
		icon = transform.GetChild(0).GetComponent<Image>();
        colorEnabled = GetComponent<Button>().colors.normalColor;
        colorDisabled = GetComponent<Button>().colors.disabledColor;
	}

    void Update()
    {
        // Icon colours are left unchanged during initialisation.
        if (GM.isInit) return;

        // The colours look swapped: a clickable tab shows the disabled colour, while the selected,
        // non-interactable tab shows the normal colour.
        if (GetComponent<Button>().interactable) icon.color = colorDisabled;
        else icon.color = colorEnabled;
    }

    public void clickBtn()
    {
        if (GM.isInit) return;

        // Open tree or drawing focus is closed first so it does not stay over the new tab.
        GM.hideTreeIntoMenu();  //Si on clique sur un autre onglet on masque le focus sur un arbre
        GM.hideDessin();        //Si un dessin était en focus on le masque
        
        //Masquer tous les layers
        for (int i = 0; i < GM.layersMenus.Length; i++)
        {
            GM.layersMenus[i].SetActive(false);
        }

        //Réactiver tous les boutons
        for (int i = 0; i < GM.btnMenus.Length; i++)
        {
            GM.btnMenus[i].GetComponent<Button>().interactable = true;
        }

        //Désactiver ce bouton
        GetComponent<Button>().interactable = false;

		//Afficher le layer
		layer.SetActive(true);

        // Gamepad focus must be moved into the new layer, or the selection stays on a now-disabled
        // button.
        if (!GM.isVR && GM.isControllerMaster)
        {
            if (firstSelected != null){
                firstSelected.Select();
            }
            else{
                // This picks the first Button found in the layer's hierarchy; it throws if the
                // layer has none.
                layer.GetComponentInChildren<Button>().Select(); // sélectionne le premier bouton du layer
            }
        }
    }
}
