/*
 * Detects when the player's CharacterController enters a trigger layer volume, and sets the
 * GameManager ambient master to 0 on entry and 1 on exit. bloomPower ramps toward 1 inside and 0
 * outside at one unit per second. It drives bloom intensity between bloomMin and bloomMax,
 * threshold and scatter when not on mobile, and this object's audio volume.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class triggerIntoGallery : MonoBehaviour
{
    public GameManager GM;
    public float checkRadius = 0.2f;
    public LayerMask triggerLayer;
    private Transform player;
    public bool isInside;

    [Header("Volume")]
    private AudioSource ase;

    [Header("Effet Bloom")]
    public Volume volume;
    public float bloomMax = 40f;
    public float bloomMin;
    private float bloomPower;
    private Bloom bloom;
    void Start()
    {
        player = GM.isVR ? GM.playerVR.GetComponentInChildren<CharacterController>().transform : GM.playerScreen.transform.GetComponentInChildren<CharacterController>().transform;

        volume.profile.TryGet(out bloom);

        ase = GetComponent<AudioSource>();
        ase.volume = 0;

        // When not on mobile, bloomMin is forced to 0.5 whatever the inspector value.
        if (!GM.isMobile)
        {
            bloomMin = 0.5f;
            bloom.threshold.value = 0.7f;
            bloom.scatter.value = 0.5f;
        }
    }

    void Update()
    {
        // Collide makes trigger colliders count as hits.
        bool trigger = Physics.CheckSphere(player.position, checkRadius, triggerLayer, QueryTriggerInteraction.Collide);

        if (trigger && !isInside)
        {
            isInside = true;
            GM.SetAmbiantMaster(0f);
        }
        else if (!trigger && isInside)
        {
            isInside = false;
            GM.SetAmbiantMaster(1f);
        }

        if (bloom != null)
        {
            if (isInside && bloomPower < 1)
            {
                bloomPower += Time.deltaTime;
                if (bloomPower > 1)
                {
                    bloomPower = 1;
                }
            }
            else if (!isInside && bloomPower > 0)
            {
                bloomPower -= Time.deltaTime;
                if (bloomPower < 0)
                {
                    bloomPower = 0;
                }
            }

            // On desktop, halfway through the fade (power 0.5, min 0.5, max 40) intensity is 39.5
            // * 0.5 + 0.5 = 20.25.
            bloom.intensity.value = (bloomMax - bloomMin) * bloomPower + bloomMin;

            if (!GM.isMobile)
            {
                bloom.threshold.value = 0.7f + 0.1f * bloomPower;
                bloom.scatter.value = 0.5f - 0.2f * bloomPower;
            }

            ase.volume = bloomPower * GM.volumeAmbiant * GM.volumeGlobal;
        }
    }
}
