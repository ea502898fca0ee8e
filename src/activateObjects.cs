/*
 * Turns on a list of GameObjects and optionally plays a named clip when a layer 6 collider enters
 * this trigger, or is already inside it at start. forceActivate is public and does the same work.
 */
using UnityEngine;

public class activateObjects : MonoBehaviour
{
    public GameObject[] activateObjectOnTriggerEnter;
    [Header("Optionnel")]
    public Animation animationToPlay;
    public string animationName;
    private Collider triggerCollider;

    void Start()
    {
        triggerCollider = GetComponent<Collider>();
        CheckPlayerAlreadyInside();
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == 6)
            forceActivate();
    }

    /// <summary>
    /// Catches a player already overlapping at start, which OnTriggerEnter would not report. For a
    /// rotated or non-box collider, the box can reach past the trigger's real shape.
    /// </summary>
    private void CheckPlayerAlreadyInside()
    {
        // The box is the collider's world-space bounds, which are axis-aligned.
        Collider[] colliders = Physics.OverlapBox(triggerCollider.bounds.center, triggerCollider.bounds.extents, Quaternion.identity);
        foreach (Collider c in colliders)
        {
            if (c.gameObject.layer == 6)
            {
                forceActivate();
                // Stops at the first layer 6 collider, so each check activates once.
                return;
            }
        }
    }

    public void forceActivate()
    {
        foreach (GameObject g in activateObjectOnTriggerEnter)
            g.SetActive(true);

        if (animationToPlay != null)
            animationToPlay.Play(animationName);
    }
}
