/*
 * Drawing pickup that, when a collider on layer 6 or 11 enters its trigger, passes its id to
 * GameManager and deactivates itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DessinInfo : MonoBehaviour
{
    [HideInInspector]
    public int dessinId = -1; // -1 : non initialisé
    [HideInInspector]
    public GameManager GM;

    public string nomEnfant;

    public Sprite dessin;
    public Sprite dessinHD;

    public AudioClip enregistrementAudio;

    private Vector3 lastPosition;

    void Update()
    {

    }
    private void OnTriggerEnter(Collider col)
    {
        // Until an id is assigned, the trigger is ignored and GM is never called.
        if(dessinId == -1) { return; }
        
        if (col.gameObject.layer == 6 || col.gameObject.layer == 11)
        {
            GM.activateDessin(dessinId);
            this.gameObject.SetActive(false);
        }
    }
}
