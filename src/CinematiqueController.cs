/*
 * Runs scripted sequences for a sculpture through public entry points that take indices into the
 * inspector lists: Action, Animation, Son, faderShow/faderHide and EndAction. Action pauses the
 * player through StartAction. It then either moves and turns the player at once or stores targets
 * that Update eases toward each frame while actionId is non-negative. EndAction clears those
 * targets and restores the player. Start must run first, since it sets the transforms that Action,
 * Update and PlaySound use.
 */
using System;
using Unity.XR.CoreUtils;
using UnityEngine;

public class CinematiqueController : MonoBehaviour
{
    /// <summary>
    /// Settings for one Action step; a null teleportToObject or lookAtObject skips that part.
    /// Outside VR, enableForAndroid applies when GM.isMobile is set and enableForWindows otherwise;
    /// in VR both are ignored.
    /// </summary>
    [Serializable]
    public struct lookAtList
    {
        [Header("Point de téléportation (optionnel)")]
        public Transform teleportToObject;
        [Range(0f, 5f)]
        [Tooltip("Si 0 : téléportation, si >0 déplacement lent vers la cible (en secondes)")]
        public float teleportTransition;

        [Header("Verrouiller le regard (optionnel)")]
        public bool enableForAndroid;
        public bool enableForWindows;
        public Transform lookAtObject;
        [Range(0f, 5f)]
        [Tooltip("Si 0 : regard verrouillé dès le départ, si >0 rotation lente vers la cible (en secondes)")]
        public float lookAtTransition;
    }
    
    [Serializable]
    public struct soundList
    {
        [Header("Son à jouer")]
        public AudioClip soundToPlay;

        [Header("Position du son (si null : à la place du joueur)")]
        public Transform objectSoundPosition;

        [Header("Volume du son")]
        [Range(0f, 1f)]
        public float soundVolume;
    }
    
    public GameManager GM;

    [Header("Liste des actions sur cette sculpture")]
    public lookAtList[] listeActions;

    [Header("Liste des animations à jouer sur cette sculpture")]
    public Animation[] listeAnimations;

    [Header("Liste des sons à jouer sur cette sculpture")]
    public soundList[] listeSons;
    
    // ───── Cinématique ────────────────────────────────────────
    Transform player;
    /// <summary>
    /// Null in VR. On screen it is the player's first child and takes only the pitch, while the
    /// player body takes the yaw.
    /// </summary>
    Transform playerCamera;
    /// <summary>
    /// cibleMouvement with tpTime, and cibleRegard with rotTime, are the eased targets Update
    /// follows; a zero time turns that part off. actionId -1 means idle.
    /// </summary>
    Transform cibleMouvement;
    float tpTime;
    Transform cibleRegard;
    float rotTime;
    int actionId = -1;

    void Start()
    {
        if (GM == null) return;
        player = GM.isVR ? GM.XROrigin.transform : GM.GetComponent<MiniMap>().player.transform;
        playerCamera = GM.isVR ? null : player.GetChild(0);
    }

    void Update()
    {
        if (GM == null || actionId < 0) return;

        if (cibleMouvement != null && tpTime != 0f)
        {
            // Below 0.01 s the move snaps straight to the target instead of easing.
            if (tpTime < 0.01f)
            {
                player.position = cibleMouvement.position;
            }
            else
            {
                // This easing does not depend on frame rate. With tpTime 0.5 and a 0.02 s frame, t
                // = 1 − e^−0.04 ≈ 0.039, so about 3.9% of the remaining gap closes this frame, and
                // two 0.01 s frames close the same total.
                float t = 1f - Mathf.Exp(-Time.deltaTime / tpTime);
                player.position = Vector3.Lerp(player.position, cibleMouvement.position, t);
            }
        }

        if (cibleRegard != null && rotTime != 0f)
        {
            float t = 1f - Mathf.Exp(-Time.deltaTime / rotTime);
            
            // ─── Rotation du corps vers la cible (plan horizontal uniquement) ───
            // On ignore delib l'axe Y pour ne pas inclure la pente découlant du travelling.
            Vector3 aimFlat = cibleRegard.position - player.position;
            aimFlat.y = 0;
            if (aimFlat != Vector3.zero)
            {
                Quaternion targetBodyRot = Quaternion.LookRotation(aimFlat);
                player.rotation = Quaternion.Slerp(player.rotation, targetBodyRot, t);
            }

            // ─── Pitch de la caméra vers la cible (2D) ───
            if (!GM.isVR)
            {
                Vector3 world = cibleRegard.position - playerCamera.position;
                Vector3 local = player.InverseTransformDirection(world);
                // The pitch comes from the target's height and depth in the player's frame. It is
                // negative for upward looks, so a target 1 up and 1 ahead gives −45°.
                float targetPitch = -Mathf.Atan2(local.y, local.z) * Mathf.Rad2Deg;

                Vector3 cEuler = playerCamera.localEulerAngles;
                float normalized = cEuler.x;
                // localEulerAngles gives 0–360, so 350 becomes −10 and the Lerp takes the short
                // way instead of sweeping through 180.
                if (normalized > 180f) normalized -= 360f;
                normalized = Mathf.Lerp(normalized, targetPitch, t);
                cEuler.x = normalized;
                cEuler.y = 0;
                cEuler.z = 0;
                playerCamera.localEulerAngles = cEuler;
            }
        }
    }

    public void faderShow()
    {
        if (GM == null) return;
        GM.fader = true;
    }

    public void faderHide()
    {
        if (GM == null) return;
        GM.fader = false;
    }
    
    public void Animation(int anim = -1)
    {
        if (GM == null) return;
        if (anim >= 0 && anim < listeAnimations.Length)
        {
            listeAnimations[anim].Play();
        }
    }

    public void Son(int son = -1)
    {
        if (GM == null) return;
        if (son >= 0 && son < listeSons.Length)
        {
            PlaySound(listeSons[son]);
        }
    }
    
    void PlaySound(soundList sl)
    {
        Transform at = (sl.objectSoundPosition == null) ? player : sl.objectSoundPosition;
        // Example: volumeGlobal 0.8, volumeFx 0.5 and soundVolume 1 play the clip at 0.4.
        AudioSource.PlayClipAtPoint(sl.soundToPlay, at.position, GM.volumeGlobal * GM.volumeFx * sl.soundVolume);
    }

    public void Action(int act = -1)
    {
        if (GM == null) return;
        
        // An index of -1 quietly stops easing by resetting actionId, without touching pause state
        // or targets. Other out-of-range values also log a warning. StartAction is not called in
        // either case.
        if (act < 0 || act >= listeActions.Length)
        {
            actionId = -1;
            if (act == -1) return;
            Debug.LogWarning($"Action ID invalide : {act}");
            return;
        }

        StartAction();
        lookAtList cl = listeActions[act];
        
        cibleMouvement = null;
        tpTime = 0f;
        if (cl.teleportToObject != null)
        {
            if (cl.teleportTransition == 0f)
            {
                player.position = cl.teleportToObject.position;
            }
            else
            {
                cibleMouvement = cl.teleportToObject;
                tpTime = cl.teleportTransition;
            }
        }
        
        //┌─── Regard verrouillé vers la sculpture pour Android, WMR ou desktop ─┐
        cibleRegard = null;
        rotTime = 0f;
        if (cl.lookAtObject != null
            && (GM.isVR
                || (GM.isMobile && cl.enableForAndroid)
                || (!GM.isMobile && cl.enableForWindows)))
        {
            if (!GM.isVR)
            {
                // Disabled so it does not override the rotation set here; the final else
                // re-enables it for an action without a look lock.
                GM.fpsController.enabled = false;
            }
            if (cl.lookAtTransition == 0f || GM.isVR)   //Mouvement instantané : effet 3D, on calcule juste la différence d'angle et on applique
            {
                // In VR only the XR origin turns, about world up, by the signed angle between the
                // camera's flat forward and the flat direction to the target.
                if (GM.isVR)
                {
                    XROrigin XR = player.GetComponentInChildren<XROrigin>();
                    GameObject cam = player.GetComponentInChildren<Camera>().gameObject;
                    Vector3 toTargetFlat = cl.lookAtObject.transform.position - cam.transform.position;
                    toTargetFlat.y = 0f;
                    Vector3 camFlat = cam.transform.forward;
                    camFlat.y = 0f;
                    // Near-zero flat vectors, from looking or aiming straight up or down, give no
                    // usable angle, so the turn is skipped.
                    if (toTargetFlat.sqrMagnitude >= 0.0001f && camFlat.sqrMagnitude >= 0.0001f)
                    {
                        float angle = Vector3.SignedAngle(camFlat, toTargetFlat, Vector3.up);
                        XR.transform.Rotate(0f, angle, 0f, Space.World);
                    }
                }
                else
                {
                    Vector3 toTargetFlat = cl.lookAtObject.transform.position - player.position;
                    toTargetFlat.y = 0f;
                    if (toTargetFlat != Vector3.zero)
                    {
                        player.rotation = Quaternion.LookRotation(toTargetFlat);
                    }
                    // After the instant snap, rotTime 0.01 keeps Update re-aiming almost fully
                    // each frame. At a 0.016 s frame, t = 1 − e^−1.6 ≈ 0.80, so the gaze stays
                    // locked while the player moves.
                    cibleRegard = cl.lookAtObject;
                    rotTime = 0.01f;
                    
                    Vector3 world = cibleRegard.position - playerCamera.position;
                    Vector3 local = player.InverseTransformDirection(world);
                    float pitch = -Mathf.Atan2(local.y, local.z) * Mathf.Rad2Deg;

                    Vector3 cEu = playerCamera.localEulerAngles;
                    cEu.x = pitch;
                    cEu.y = 0;
                    cEu.z = 0;
                    playerCamera.localEulerAngles = cEu;
                }
            }
            else
            {
                // Eased look: Update turns body and camera toward the target with lookAtTransition
                // as the time constant.
                cibleRegard = cl.lookAtObject;
                rotTime = cl.lookAtTransition;
            }
        } else if (!GM.isVR) //desactiver Look At
        {
            GM.fpsController.enabled = true;
        }
        //└──────────────────────────────────────────────────────────────────────┘

        actionId = act;
    }

    /// <summary>
    /// Sets the pause and cinematic flags on GM and calls GM.DisablePlayer(false); EndAction resets
    /// both flags and calls GM.EnablePlayer.
    /// </summary>
    void StartAction()
    {
        GM.isPause = true;
        GM.cinematiqueSculpture = true;
        GM.DisablePlayer(false);
    }

    public void EndAction()
    {
        if (GM == null) return;

        actionId = -1;
        GM.isPause = false;
        GM.cinematiqueSculpture = false;
        cibleMouvement = null;
        cibleRegard = null;
        tpTime = 0f;
        rotTime = 0f;

        GM.EnablePlayer();
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == 6) //Player layer
        {
            ActivateCinematiqueController();
        }
    }

    /// <summary>
    /// An empty name plays the Animation component's default clip; any other name plays that clip.
    /// </summary>
    public void ActivateCinematiqueController(string animName = "")
    {
        if (animName == "")
        {
            GetComponent<Animation>().Play();
        }
        else
        {
            GetComponent<Animation>().Play(animName);
        }
    }
}
