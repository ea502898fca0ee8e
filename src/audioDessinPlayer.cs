/*
 * Plays one assigned clip through a play/pause button, showing elapsed time as mm:ss and progress
 * on a slider. Start finds or adds the AudioSource and caches the child controls. After
 * GameManager init, Update restarts playback whenever the assigned clip changes, rescales the
 * volume and refreshes the icons and readouts.
 */
using UnityEngine;
using UnityEngine.UI;

public class audioDessinPlayer : MonoBehaviour
{
    public GameManager GM;
    public AudioClip clip;
    private AudioSource audioSource;
    private Button btnPlay;
    private GameObject imgPlay, imgPause;
    private Slider slider;
    private Text timeText;
    /// <summary>
    /// These start at -1, so the first Update after init always differs from the GameManager values
    /// and sets the volume.
    /// </summary>
    private float volumeGlobal = -1, volumeClips = -1;

    void Start()
    {
        if (audioSource == null)
        {
            if (GetComponent<AudioSource>() == null)
            {
                gameObject.AddComponent<AudioSource>();
            }
            audioSource = GetComponent<AudioSource>();
        }

        btnPlay = GetComponentInChildren<Button>();
        btnPlay.onClick.AddListener(() => PlayPauseClip());
        // Child 0 of the button is the play icon and child 1 is the pause icon; Update shows
        // exactly one of them.
        imgPlay = btnPlay.transform.GetChild(0).gameObject;
        imgPause = btnPlay.transform.GetChild(1).gameObject;
        slider = GetComponentInChildren<Slider>();
        timeText = GetComponentInChildren<Text>();
    }

    void Update()
    {
        if (GM.isInit)
        {
            return;
        }

        if (audioSource == null || clip == null)
        {
            return;
        }

        // Changing the clip field at runtime restarts playback from zero with the new clip.
        if (audioSource.clip != clip)
        {
            audioSource.clip = clip;
            PlayClip();
        }

        if (volumeGlobal != GM.volumeGlobal || volumeClips != GM.volumeClips)
        {
            volumeGlobal = GM.volumeGlobal;
            volumeClips = GM.volumeClips;
            GetComponent<AudioSource>().volume = volumeClips * volumeGlobal;
        }

        imgPause.SetActive(audioSource.isPlaying);
        imgPlay.SetActive(!audioSource.isPlaying);

        if (audioSource.isPlaying)
        {
            int min = 0;
            // Seconds are rounded, then split: 125.6 s rounds to 126, giving min 2 and sec 6,
            // which shows as 02:06.
            int sec = Mathf.RoundToInt(audioSource.time);
            if (sec >= 60)
            {
                min = Mathf.FloorToInt(sec / 60);
                sec -= min * 60;
            }
            string textSec = (sec >= 10) ? "" : "0";
            string textMin = (min >= 10) ? "" : "0";
            timeText.text = textMin + min.ToString() + ":" + textSec + sec.ToString();

            // A zero-length clip shows 0 instead of dividing by zero.
            float value = (audioSource.clip.length > 0) ? (audioSource.time / audioSource.clip.length) : 0;
            slider.value = value;
        }
    }

    public void PlayPauseClip()
    {
        if (audioSource == null || audioSource.clip == null)
        {
            return;
        }

        if (audioSource.isPlaying)
        {
            audioSource.Pause();
        }
        else
        {
            // A source that has stopped at or past the end restarts from zero instead of resuming.
            if (audioSource.time >= audioSource.clip.length)
            {
                PlayClip();
            }
            else
            {
                audioSource.Play();
            }
        }
    }

    public void PlayClip()
    {
        audioSource.time = 0;
        audioSource.Play();
    }
}
