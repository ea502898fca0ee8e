/*
 * Drives an Animator state's normalized time from how close the player is to objetAnime inside a
 * sphere trigger, with the Animator's own speed at zero. Trigger enter sets the in-zone flag. Each
 * Update turns the horizontal distance into a target progression, eases the played value toward
 * it, scrubs the animation, feeds a sub-range to an Anim2D and a sped-up value to a fogController,
 * and checks the threshold for its two events. Leaving the trigger, or drifting past 1.1 radii,
 * sends the target back to the far end, and the played value then eases there over later frames.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Joue une animation (tween) au fur et à mesure que le joueur s'approche, en 3 phases :
///  - En venant de loin : la progression monte de 0 à 1
///  - Au passage d'un seuil : déclenche un événement
///  - En repartant au loin : la progression redescend de 1 à 0
///
/// On calcule une distance normalisée puis on la mappe sur
/// la progression d'une animation via Animator.Play().
/// </summary>
[RequireComponent(typeof(SphereCollider))]
public class AnimationParProximite : MonoBehaviour
{
    [Header("References")]
    public GameManager GM;
    public GameObject objetAnime;
    public Animator animator;

    private Transform joueur;
    private fogController brouillard;

    [Header("Animation")]
    public string nomEtatAnimation = "MonAnimation";

    public int indexLayer = 0;

    [Range(0f, 20f)]
    public float vitesseLissage = 8f;

    public bool ignorerHauteur = true;

    public bool inverserSens = false;

    [Header("Seuil de déclenchement")]
    [Range(0f, 1f)]
    public float seuilDeclenchement = 0.7f;

    [Range(0f, 1f)]
    public float finAnimation2D = 0.9f;

    public bool redeclenchable = true;
    public UnityEvent evenementAuSeuil;
    public UnityEvent evenementSousLeSeuil;

    [Header("Brouillard (accélération)")]
    [Tooltip("1 = identique à l'animation, 2 = deux fois plus rapide")]
    [Range(1f, 10f)]
    public float rapiditeFog = 2f;

    /// <summary>
    /// Starts true, so a non-retriggerable component still fires evenementAuSeuil the first time.
    /// </summary>
    private bool evenementAuSeuilJamaisDeclenche = true;

    [Header("Animation 2D pilotée")]
    public Anim2D animation2D;

    private SphereCollider sphereCollider;
    private float rayonMonde;
    public float progressionCible = 0f;      // Cible vers laquelle on tend (0 = loin, 1 = près)
    public float progressionActuelle = 0f;   // Valeur réellement jouée sur le clip
    public bool joueurDansZone = false;
    private bool seuilFranchi = false;

    private int hashEtat;
    private bool etatValide;

    // Fondu des renderers en sortie
    private Renderer[] renderersAFondre;
    private Material[] materiauxAFondre;
    private float[] alphasInitiaux;
    private Coroutine fonduEnCours;
    private bool fonduDejaJoue;

    public bool JoueurDansZone => joueurDansZone;

    void Start()
    {
        sphereCollider = GetComponent<SphereCollider>();
        if (!sphereCollider.isTrigger)
        {
            Debug.LogWarning("[AnimationParProximite] Le SphereCollider devrait être en mode 'Is Trigger'.");
        }

        float scaleMax = Mathf.Max(transform.lossyScale.x, transform.lossyScale.y, transform.lossyScale.z);
        // The world radius uses the largest lossy-scale axis: radius 2 under scale (1, 3, 1) gives
        // 6, which later normalizes the distance.
        rayonMonde = sphereCollider.radius * scaleMax;

        if (animator == null && objetAnime != null)
        {
            animator = objetAnime.GetComponent<Animator>();
            if (animator == null)
            {
                animator = objetAnime.GetComponentInChildren<Animator>();
            }
        }

        if (brouillard == null)
        {
            brouillard = GetComponent<fogController>();
        }

        // The player is the GameObject that carries the CharacterController under the player
        // object selected by isVR; EstLeJoueur compares colliders against it.
        GameObject joueurObj = GM.isVR ? GM.playerVR.GetComponentInChildren<CharacterController>().gameObject : GM.playerScreen.GetComponentInChildren<CharacterController>().gameObject;
        if (joueurObj != null)
        {
            joueur = joueurObj.transform;
        }

        if (objetAnime == null)
        {
            Debug.LogError("[AnimationParProximite] Aucun 'objetAnime' assigné.");
        }

        if (animator == null)
        {
            Debug.LogError("[AnimationParProximite] AUCUN Animator trouvé.");
        }
        else
        {
            Debug.Log("[AnimationParProximite] Animator trouvé sur '" + animator.name + "'.");
        }

        if (animator != null)
        {
            // At speed zero the Animator does not advance on its own; Update positions it through
            // Play instead.
            animator.speed = 0f;

            hashEtat = Animator.StringToHash(nomEtatAnimation);
            etatValide = animator.HasState(indexLayer, hashEtat);

            if (!etatValide)
            {
                Debug.LogError($"[AnimationParProximite] State '{nomEtatAnimation}' introuvable sur layer {indexLayer}.");
            }
            else
            {
                Debug.Log($"[AnimationParProximite] State '{nomEtatAnimation}' trouvé.");
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (EstLeJoueur(other))
        {
            joueurDansZone = true;
        }
    }

    void OnTriggerStay(Collider other)
    {
        // Rien à faire ici, la mise à jour est faite dans Update() pour un tween fluide
    }

    void OnTriggerExit(Collider other)
    {
        if (EstLeJoueur(other))
        {
            ReinitialiserProgression();
        }
    }

    public void ReinitialiserProgression()
    {
        Debug.Log("ReinitialiserProgression");
        joueurDansZone = false;
        // Only the target moves to the far end (1 when inverted); progressionActuelle eases there
        // in Update, so the animation rewinds smoothly instead of jumping.
        progressionCible = inverserSens ? 1f : 0f;
        if (brouillard != null)
            brouillard.newFogActive = false;
    }

    void Update()
    {
        if (joueurDansZone)
        {
            Vector3 posJoueur = joueur.position;
            // Distance is measured from the animated object, not from the trigger centre.
            Vector3 posAnime = objetAnime.transform.position;

            if (ignorerHauteur)
            {
                posJoueur.y = 0f;
                posAnime.y = 0f;
            }

            float distance = Vector3.Distance(posJoueur, posAnime);
            // Beyond 1.1 world radii the player is treated as gone, exactly as on trigger exit.
            if (distance > rayonMonde*1.1)
            {
                ReinitialiserProgression();
                return;
            }
            
            float distanceNormalisee = Mathf.Clamp01(distance / rayonMonde);
            // With radius 6 and distance 1.5, normalized distance is 0.25 and the target becomes
            // 0.75, or 0.25 when inverted.
            progressionCible = inverserSens ? distanceNormalisee : 1f - distanceNormalisee;
        }

        // Tweening : on rapproche la valeur actuelle de la cible déjà calculée
        if (vitesseLissage > 0f)
        {
            progressionActuelle = Mathf.Lerp(progressionActuelle, progressionCible, Time.deltaTime * vitesseLissage);
        }
        else
        {
            progressionActuelle = progressionCible;
        }

        // Applique la progression sur l'animation
        if (animator != null && etatValide)
        {
            // Play with a normalized time scrubs the state to that point, and Update(0f) evaluates
            // the pose at once without advancing time.
            animator.Play(hashEtat, indexLayer, progressionActuelle);
            animator.Update(0f);
        }

        // 2D Anim Start
        if (animation2D != null)
        {
            // Only progression between seuilDeclenchement and finAnimation2D plays the 2D frames:
            // with 0.7 and 0.9, a value of 0.8 maps to 0.5, anything up to 0.7 gives 0 (which does
            // not activate Anim2D), and 0.9 or above gives 1.
            float progression2D = Mathf.InverseLerp(seuilDeclenchement, finAnimation2D, progressionActuelle);
            animation2D.DefinirProgression(progression2D);
        }

        // Trigger fog animation
        if (brouillard != null && joueurDansZone)
        {
            // Accélère le brouillard : il atteint sa valeur max plus tôt que l'animation
            float fogAccentue = Mathf.Clamp01(progressionActuelle * rapiditeFog);
            // At rapiditeFog 2, progression 0.3 gives fog 0.6 and anything from 0.5 up gives 1;
            // fog is written only while the player is in the zone, and ReinitialiserProgression
            // switches it off.
            brouillard.newFogActive = fogAccentue > 0f;
            brouillard.newFogPercent = fogAccentue;
        }

        GererSeuil();
    }

    void GererSeuil()
    {
        bool auOuAuDelaDuSeuil = progressionActuelle >= seuilDeclenchement;

        // evenementAuSeuil fires only on the frame the progression rises to the threshold.
        // seuilFranchi is set even when redeclenchable suppresses the event, so
        // evenementSousLeSeuil still fires on every way back down.
        if (auOuAuDelaDuSeuil && !seuilFranchi)
        {
            if (redeclenchable || evenementAuSeuilJamaisDeclenche)
            {
                evenementAuSeuil?.Invoke();
                evenementAuSeuilJamaisDeclenche = false;
                Debug.Log($"[AnimationParProximite] Seuil de {seuilDeclenchement * 100f:F0}% franchi.");
            }

            seuilFranchi = true;
        }
        else if (!auOuAuDelaDuSeuil && seuilFranchi)
        {
            evenementSousLeSeuil?.Invoke();
            seuilFranchi = false;
        }
    }

    bool EstLeJoueur(Collider other)
    {
        if (joueur != null)
        {
            // Colliders on children of the player count as the player; the tag check is used only
            // when no player transform was found.
            return other.transform == joueur || other.transform.IsChildOf(joueur);
        }
        return other.CompareTag("Player");
    }

    void OnDrawGizmosSelected()
    {
        if (objetAnime == null) return;

        SphereCollider col = GetComponent<SphereCollider>();
        if (col == null) return;

        float scaleMax = Mathf.Max(transform.lossyScale.x, transform.lossyScale.y, transform.lossyScale.z);
        float rayon = col.radius * scaleMax;

        Gizmos.color = new Color(0.9f, 0.4f, 0.2f, 0.4f);
        // Shows the distance at which progression reaches the threshold: without inversion,
        // threshold 0.7 on radius 6 is reached at 6*(1-0.7) = 1.8 from the animated object.
        float rayonSeuil = inverserSens ? rayon * seuilDeclenchement : rayon * (1f - seuilDeclenchement);
        Gizmos.DrawWireSphere(objetAnime.transform.position, rayonSeuil);

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(objetAnime.transform.position, 0.15f);
    }
}
