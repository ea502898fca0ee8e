/*
 * Each frame, copies the specialVolume rolloff on this GameObject into its fogController: any
 * value above zero turns the new fog on at that percent, and anything else turns it off. Does
 * nothing unless both components exist at start.
 */
using UnityEngine;

public class attachVolumeToFog : MonoBehaviour
{
    private bool ok;
    private specialVolume svol;
    private fogController fog;

    void Start()
    {
        if (TryGetComponent(out svol) && TryGetComponent(out fog))
            ok = true;
    }

    void Update()
    {
        if (ok)
        {
            if (svol.currentRolloffValue > 0)
            {
                fog.newFogActive = true;
                fog.newFogPercent = svol.currentRolloffValue;
            }
            else
                fog.newFogActive = false;
        }
    }
}
