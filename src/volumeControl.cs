/*
 * Sets its AudioSource's volume each frame from GameManager volumes according to the sound type.
 * The source is disabled when its volume is nearly silent.
 */
using UnityEngine;

public class volumeControl : MonoBehaviour
{
    protected GameManager GM;

    public SoundList soundType;
    protected int soundTypeInt;
    protected AudioSource asrc;

    protected virtual void Start()
    {
        // Without an AudioSource, Start returns before finding the GameManager, and Update stays
        // idle.
        if (!TryGetComponent(out asrc))
        {
            return;
        }

        if (GM == null)
        {
            GM = FindAnyObjectByType<GameManager>();
        }

        soundTypeInt = (int)soundType;
    }

    protected virtual void Update()
    {
        if (asrc == null)
        {
            return;
        }

        // Type 0 also multiplies by the ambient master; a type above 2 keeps whatever volume it
        // already has.
        if (soundTypeInt == 0)
        {
            asrc.volume = GM.volumeGlobal * GM.volumeAmbiant * GM.volumeAmbiantMaster;
        }
        if (soundTypeInt == 1)
        {
            asrc.volume = GM.volumeGlobal * GM.volumeFx;
        }
        if (soundTypeInt == 2)
        {
            asrc.volume = GM.volumeGlobal * GM.volumeClips;
        }

        // The source switches back on once the volume rises to 0.001 or more.
        if (asrc.volume < 0.001)
        {
            asrc.enabled = false;

        }
        else
        {
            asrc.enabled = true;
        }
    }
}
