/*
 * Plays the earthquake sound, setting its volume to the effects volume times the global volume
 * from the GameManager found in Awake.
 */
using UnityEngine;

public class Earthquake : MonoBehaviour
{
    private GameManager GM;

    public AudioSource erathQuakeAudio;

    private void Awake()
    {
        if(GM == null)
        {
            GM = FindAnyObjectByType<GameManager>();
        }
    }

    public void playEarthquake()
    {
        if (erathQuakeAudio != null)
        {
            erathQuakeAudio.Play();
            erathQuakeAudio.volume = GM.volumeFx * GM.volumeGlobal;
        }
    }
}
