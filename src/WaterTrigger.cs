/*
 * Sets GC.isInWater while a collider on layer 6 is inside this trigger, and clears it on exit.
 */
using UnityEngine;

public class WaterTrigger : MonoBehaviour
{
    public groundController GC;

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == 6)
            GC.isInWater = true;
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.layer == 6)
            GC.isInWater = false;
    }
}
