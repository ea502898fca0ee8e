/*
 * When an object on layer 6 enters this trigger, it sets GM.stopCounter and calls
 * GM.activateSculpt with this sculpture's id; leaving clears stopCounter. An id of -1 turns both
 * off.
 */
using UnityEngine;

public class SculptureInfo : MonoBehaviour
{
    [HideInInspector]
    public GameManager GM;
    [HideInInspector]
    public int sculptureId = -1;

    void OnTriggerEnter(Collider col)
    {
        if (sculptureId == -1)
            return;
        
        if (col.gameObject.layer == 6) // "Player"
        {
            GM.stopCounter = true;
            
            GM.activateSculpt(sculptureId);
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (sculptureId == -1)
            return;
        
        if (col.gameObject.layer == 6) // "Player"
        {
            GM.stopCounter = false;
        }
    }
}
