using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit.Locomotion.Teleportation;

public class GetColliderTPAuto : MonoBehaviour
{
    public GameObject[] ListeColliders;

    TeleportationArea TPA;

    void Start()
    {
        TPA = GetComponent<TeleportationArea>();
        if (TPA == null)
            return;
        
        // Existing entries are dropped so repeated starts never leave colliders that no longer
        // belong to the list. The area is disabled meanwhile, so it registers again with the new
        // colliders.
        TPA.enabled = false;
        TPA.colliders.Clear();
        List<Collider> tous = new List<Collider>();

        TerrainCollider col = GetComponent<TerrainCollider>();
        if (col != null)
            tous.Add(col);
        
        foreach (GameObject go in ListeColliders)
        {
            if (go == null) continue;
            // Inactive children are included, so colliders on hidden objects are teleport targets
            // too.
            Collider[] localColliders = go.GetComponentsInChildren<Collider>(true);
            tous.AddRange(localColliders);
        }

        TPA.colliders.AddRange(tous);
        TPA.enabled = true;
    }
}
