/*
 * Sets GM.stopCounter true while a collider on layer 6 is inside this trigger, and false when it
 * leaves.
 */
using UnityEngine;

public class StopCounter : MonoBehaviour
{
    public GameManager GM;

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == 6)
            GM.stopCounter = true;
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.layer == 6)
            GM.stopCounter = false;
    }
}
