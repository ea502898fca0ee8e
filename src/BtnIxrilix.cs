using UnityEngine;

public class BtnIxrilix : MonoBehaviour
{
    //Boutons pour retourner à Ixrilix, présents sur chaque page du MAC

    public GameManager GM;

    private void Start()
    {
        if (GM.isMobile && !GM.isVR)
        {
            // The button is doubled in size only on mobile screens, not in VR.
            transform.localScale = new Vector3(2, 2, 2);
        }
    }

    public void clickBtn()
    {
        GM.confirmTeleportToIxrilix(GetComponent<UnityEngine.UI.Button>());
    }
}
