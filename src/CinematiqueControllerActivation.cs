/*
 * When a player-layer collider enters, plays animName on the referenced controller (an empty name
 * means its default clip) and deactivates every listed object. This repeats on each entry.
 */
using UnityEngine;

public class CinematiqueControllerActivation : MonoBehaviour
{
    public CinematiqueController cinematiqueController;
    public string animName;
    public GameObject[] objectToDisable;

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == 6) //Player layer
        {
            cinematiqueController.ActivateCinematiqueController(animName);
            foreach (GameObject o in objectToDisable)
            {
                o.SetActive(false);
            }
        }
    }
}
