/*
 * After GM init, keeps the save button in step with GM each frame. It is clickable only while
 * unsaved and with no confirm box open. Once saved it reads 'Sauvegardé', dimmed to alpha 64;
 * otherwise it reads 'Sauvegarder' at full opacity.
 */
using UnityEngine;
using UnityEngine.UI;

public class activateSaveBtn : MonoBehaviour
{
    public GameManager GM;
    Text textSave;

    void Start()
    {
        textSave = GetComponentInChildren<Text>();
    }

    void Update()
    {
        if (GM.isInit)
            return;

        GetComponent<Button>().interactable = !GM.isSaved && !GM.confirmBox.activeSelf;

        if (GM.isSaved)
        {
            textSave.text = "Sauvegardé";
            textSave.color = new Color32(255, 255, 255, 64);
        }
        else
        {
            textSave.text = "Sauvegarder";
            textSave.color = new Color32(255, 255, 255, 255);
        }
    }
}
