/*
 * Sets GM.stopCounter while a player-layer collider is inside this trigger and clears it on exit.
 * GM is looked up at Start, since the private field has no other assignment.
 */
using UnityEngine;

public class DeadZone : MonoBehaviour
{
    private GameManager GM;

    void Start()
    {
        if (GM == null)
        {
            GM = GameManager.FindAnyObjectByType<GameManager>();
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == 6) //Player layer
        {
            GM.stopCounter = true;
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.layer == 6) //Player layer
        {
            GM.stopCounter = false;
        }
    }
}
