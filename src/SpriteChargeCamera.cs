/*
 * Each time the component is enabled, it restarts an effect that grows the sprite from its
 * starting scale to facteurTaille times that scale along a curve. It can also slide the sprite
 * toward a point in front of the camera, and after an optional delay it snaps both scale and
 * position back. The starting scale is read in Awake and the starting position only on the first
 * enable, so later runs return to those values. LateUpdate copies the camera's rotation every
 * frame, and Reinitialiser stops a running effect and restores the start state.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Fait "charger" un sprite en grossissant progressivement tout en se
/// rapprochant de la caméra, puis le ramène à sa position et sa taille
/// de départ. L'effet est lancé à chaque activation du composant.
///
/// En VR, la caméra cible peut être la caméra du joueur.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteChargeCamera : MonoBehaviour
{
    [Header("References")]
    [Tooltip("Le GameManager, pour recuperer la bonne camera (VR ou ecran). Si vide, utilise Camera.main.")]
    public GameManager GM;

    [Header("Grossissement")]
    [Tooltip("Duree du grossissement, en secondes.")]
    public float dureeGrossissement = 0.6f;

    [Tooltip("Facteur de taille final. 5 = le sprite devient 5x plus grand que sa taille de depart.")]
    public float facteurTaille = 5f;

    [Tooltip("Courbe de progression du grossissement.")]
    public AnimationCurve courbe = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [Header("Deplacement vers la camera")]
    [Tooltip("Si coche, le sprite se rapproche de la camera pendant qu'il grandit, ce qui le fait passer devant le decor.")]
    public bool deplacerVersCamera = true;

    [Tooltip("Distance finale entre le sprite et la camera, en metres.")]
    public float distanceFinale = 1.5f;

    [Header("Retour au point de depart")]
    [Tooltip("Delai apres la fin du grossissement avant que le sprite ne revienne a sa position et sa taille d'origine. Le retour est instantane (suppose masque par un fondu).")]
    public float delaiAvantRetour = 0f;

    private Camera cameraCible;
    private SpriteRenderer sr;
    private AudioSource audioSource;

    private Vector3 echelleDepart;
    private Vector3 positionDepart;
    private bool positionCapturee;
    private bool initialise;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        echelleDepart = transform.localScale;

        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
            audioSource = gameObject.AddComponent<AudioSource>();

        audioSource.playOnAwake = false;
        // The added AudioSource is set fully 2D and is not played anywhere in this class.
        audioSource.spatialBlend = 0f;

        initialise = true;
    }

    void OnEnable()
    {
        if (!initialise) return;

        // Captured on the first enable only, so re-enabling mid-effect does not record a grown or
        // moved position as the start.
        if (!positionCapturee)
        {
            positionDepart = transform.position;
            positionCapturee = true;
        }

        ResoudreCamera();
        transform.localScale = echelleDepart;
        transform.position = positionDepart;

        // Stopping first keeps a single Grossir coroutine running at a time.
        StopAllCoroutines();
        StartCoroutine(Grossir());
    }

    void ResoudreCamera()
    {
        // The camera is resolved once and cached; later enables keep it.
        if (cameraCible != null) return;

        // En VR -> caméra du joueur VR, sinon camera du joueur ecran
        if (GM != null)
        {
            cameraCible = GM.isVR ? GM.playerVR.GetComponentInChildren<Camera>() : GM.playerScreen.GetComponentInChildren<Camera>();
        }

        // Sinon -> caméra principale
        if (cameraCible == null)
        {
            cameraCible = Camera.main;
        }

        if (cameraCible == null)
        {
            Debug.LogWarning("[SpriteChargeCamera] Aucune camera trouvee, billboard inactif.");
        }
    }

    IEnumerator Grossir()
    {
        Vector3 echelleFin = echelleDepart * facteurTaille;

        float temps = 0f;
        while (temps < dureeGrossissement)
        {
            // t stays below 1 inside the loop. With 0.6 s and 0.3 s elapsed, t is 0.5, the default
            // ease-in-out curve gives 0.5, and a factor of 5 yields 3 times the starting scale.
            float t = temps / dureeGrossissement;
            float k = courbe.Evaluate(t);

            transform.localScale = Vector3.Lerp(echelleDepart, echelleFin, k);

            if (deplacerVersCamera && cameraCible != null)
            {
                // Recomputed every frame so the target follows a moving camera.
                Vector3 cibleFinale = cameraCible.transform.position + cameraCible.transform.forward * distanceFinale;
                transform.position = Vector3.Lerp(positionDepart, cibleFinale, k);
            }

            temps += Time.deltaTime;
            yield return null;
        }

        // The loop ends before t reaches 1, so the exact end values are set here; a duration of
        // zero or less skips the loop and jumps straight here.
        transform.localScale = echelleFin;
        if (deplacerVersCamera && cameraCible != null)
        {
            transform.position = cameraCible.transform.position + cameraCible.transform.forward * distanceFinale;
        }

        if (delaiAvantRetour > 0f)
        {
            yield return new WaitForSeconds(delaiAvantRetour);
        }

        // Retour instantane au point de depart (suppose masque par un fondu)
        transform.localScale = echelleDepart;
        transform.position = positionDepart;

        Debug.Log("[SpriteChargeCamera] Effet termine, sprite revenu a sa position de depart.");
    }

    public void Reinitialiser()
    {
        // Stops the effect wherever it is and restores the start state; positionDepart holds no
        // captured value before the first enable.
        StopAllCoroutines();
        transform.localScale = echelleDepart;
        transform.position = positionDepart;
    }

    void LateUpdate()
    {
        if (cameraCible == null) return;
        // Copying the camera's rotation keeps the sprite parallel to the view plane.
        transform.rotation = cameraCible.transform.rotation;
    }
}
