/*
 * Adds distance fading to the base volume control, using the AudioSource's own custom rolloff
 * curve and the active player's AudioListener. While the curve value is positive, the
 * GameManager's ambient master is set to one minus that value.
 */
using UnityEngine;

public class specialVolume : volumeControl
{
    public float minDistance = 5f;
    [HideInInspector] public float currentRolloffValue;
    private AnimationCurve rolloffCurve;
    private Transform listener;
    private float maxDistance;

    protected override void Start()
    {
        base.Start();
        rolloffCurve = asrc.GetCustomCurve(AudioSourceCurveType.CustomRolloff);
        listener = GM.isVR ? GM.playerVR.GetComponentInChildren<AudioListener>().transform : GM.playerScreen.GetComponentInChildren<AudioListener>().transform;
        maxDistance = asrc.maxDistance;
    }

    protected override void Update()
    {
        base.Update();

        if (listener == null)
        {
            return;
        }

        float distance = Vector3.Distance(transform.position, listener.position);

        // At distance 20 with minDistance 5 and maxDistance 35, t = 15/30 = 0.5; anything closer
        // than minDistance gives 0.
        float t = Mathf.Clamp01(
            (distance - minDistance) / (maxDistance - minDistance)
        );

        currentRolloffValue = rolloffCurve.Evaluate(t);
        
        if (currentRolloffValue > 0)
        {
            asrc.enabled = true;
            GM.volumeAmbiantMaster = 1 - currentRolloffValue;
            // Set after base.Update, this overrides the base volume, so this source skips the
            // ambient master it just lowered.
            asrc.volume = GM.volumeGlobal * GM.volumeAmbiant;
        }
        else
        {
            asrc.enabled = false;
        }
    }
}
