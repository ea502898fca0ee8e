/*
 * Plays this object's VideoPlayer only while the camera is within distanceToPlay. It shows
 * elmRecto or elmVerso depending on which side of portailRecto the camera is on. Start picks the
 * VR or screen camera and scales the range once.
 */
using UnityEngine;
using UnityEngine.Video;

public class portailController : MonoBehaviour
{
    public GameManager GM;
    VideoPlayer vp;
    Transform cam;
    public float distanceToPlay = 100f;
    public Transform portailRecto;
    public GameObject elmRecto;
    public GameObject elmVerso;
    private bool isFirstFrame = true;
    public float d;
    private float dot;

    void Start()
    {
        vp = GetComponent<VideoPlayer>();
        cam = GM.isVR ? GM.playerVR.GetComponentInChildren<Camera>().transform : GM.playerScreen.GetComponentInChildren<Camera>().transform;
        if (GM.isVR || GM.isMobile)
        {
            // For example, 100 becomes about 66.7 in VR or on mobile, or 300 at quality level 2
            // elsewhere.
            distanceToPlay /= 1.5f;
        }
        else
        {
            distanceToPlay *= 1 + QualitySettings.GetQualityLevel();
        }
        isFirstFrame = true;
    }

    void Update()
    {
        d = Vector3.Distance(transform.position, cam.position);
        // isFirstFrame keeps the video playing, even from far away, until a frame past 0 has been
        // reached.
        if (d < distanceToPlay || isFirstFrame == true)
        {
            if (!vp.isPlaying) vp.Play();
            if (d>2)
            {
                Vector3 toCamera = cam.position - portailRecto.position;
                dot = Vector3.Dot(portailRecto.forward, toCamera.normalized);
                // A positive dot means the camera is on portailRecto's forward side. Within 2
                // units both sides stay shown.
                bool isFacingRecto = dot > 0;
                elmRecto.SetActive(isFacingRecto);
                elmVerso.SetActive(!isFacingRecto);
            }
            else
            {
                elmRecto.SetActive(true);
                elmVerso.SetActive(true);
            }
            if (vp.isPlaying && vp.frame > 0)
            {
                isFirstFrame = false;
            }
        }
        else
        {
            if (vp.isPlaying) vp.Stop();
            dot = 0f;
            elmRecto.SetActive(true);
            elmVerso.SetActive(true);
        }
    }
}
