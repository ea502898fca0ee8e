/*
 * Trigger that asks the GameManager found in Awake to activate the Ixrilix teleport when a layer 6
 * collider enters.
 */
using UnityEngine;

public class IxrilixTeleporter : MonoBehaviour
{
    private GameManager GM;

    private void Awake()
    {
        if(GM == null)
        {
            GM = FindAnyObjectByType<GameManager>();
        }
    }
    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == 6)
        {
            GM.activateIxrilixTP();

        }
    }
}
