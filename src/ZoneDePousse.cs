using UnityEngine;

/// <summary>
/// Fait sortir de terre l'objet 'planteComplete' a mesure que le joueur
/// s'approche de ce trigger. Quand le joueur entre, l'objet est totalement
/// enfonce sous la surface du sol ; a mesure que le joueur se rapproche,
/// l'objet remonte progressivement ; il est totalement sorti quand le joueur
/// est a la distance 'finPousse' (en fraction de rayon) ou plus pres.
/// 
/// Mettre sur un panel 3D avec une collision de type SPHERE en mode trigger.
/// Le panel declenche la pousse, mais NE bouge PAS.
/// 
/// UTILISATION DANS LA SCENE DE L'EDITEUR :
///   - Placer l'objet 'plante_complete' a sa position FINALE (sortie de terre)
///     dans la scene de l'editeur Unity.
///   - Le script se chargera de l'enterrer au demarrage.
/// </summary>
[RequireComponent(typeof(SphereCollider))]
public class ZoneDePousse : MonoBehaviour
{
    [Header("References")]
    [Tooltip("L'objet a faire sortir de terre. Glisser ici le parent 'plante_complete'. " +
             "Le placer dans la scene a sa position FINALE (sortie de terre).")]
    public Transform planteComplete;

    [Header("Pousse")]
    [Tooltip("Hauteur dont l'objet est enfonce sous le sol au demarrage. " +
             "Doit etre assez grand pour que l'objet soit entierement cache.")]
    public float profondeurEnterree = 5f;
    
    [Tooltip("Pourcentage de progression (0 a 1) auquel l'objet est entierement sorti de terre. " +
             "Ex : 0.2 = sortie complete quand le joueur est a 20%.")]
    [Range(0.01f, 1f)]
    public float finPousse = 0.2f;
    
    [Tooltip("Si coche, la hauteur (axe Y) est ignoree dans le calcul de distance. " +
             "Recommande si le joueur et l'objet ne sont pas a la meme altitude.")]
    public bool ignorerHauteur = true;
    
    [Tooltip("Vitesse de lissage du mouvement. 0 = reaction instantanee, plus haut = plus doux.")]
    [Range(0f, 20f)]
    public float vitesseLissage = 6f;

    private Transform joueur;
    private SphereCollider sphereCollider;
    private float rayonMonde;
    private Vector3 positionSortie;     // position finale (sortie de terre), lue dans l'editeur
    private Vector3 positionEnterree;   // position calculee : positionSortie - profondeur (visible uniquement en Play)
    private float progressionCible;    // 0 = totalement enterre, 1 = totalement sorti
    private float progressionActuelle;
    
    public GameManager GM;

    // ==================== INITIALISATION ====================
    
    void Start()
    {
        // Start reads the collider once, so scaling the zone at runtime does not change
        // rayonMonde.
        sphereCollider = GetComponent<SphereCollider>();
        if (!sphereCollider.isTrigger)
        {
            Debug.LogWarning("[ZoneDePousse] Le SphereCollider devrait etre en mode 'Is Trigger'.");
        }

        // The largest axis of the lossy scale is used, matching how Unity scales a sphere collider
        // under non-uniform scale; with scale (2, 1, 3) and radius 4, rayonMonde is 12.
        float echelle = Mathf.Max(transform.lossyScale.x, transform.lossyScale.y, transform.lossyScale.z);
        rayonMonde = sphereCollider.radius * echelle;

        // The player is whichever child of the active rig carries the CharacterController; if none
        // is found, EstLeJoueur falls back to the "Player" tag.
        GameObject joueurObj = GM.isVR
            ? GM.playerVR.GetComponentInChildren<CharacterController>()?.gameObject
            : GM.playerScreen.GetComponentInChildren<CharacterController>()?.gameObject;
        if (joueurObj != null)
        {
            joueur = joueurObj.transform;
        }
        
        // Without a target nothing is buried, and OnTriggerStay and Update return early.
        if (planteComplete == null)
        {
            Debug.LogError("[ZoneDePousse] Aucun 'planteComplete' assigne.");
            return;
        }

        // Lire la position finale (position globale) telle que placee dans la scene de l'editeur.
        positionSortie = planteComplete.position;

        // La position enterree est calculee par code (sera VISIBLE uniquement
        // dans le Game/Scene view en Play, source = positionSortie + profondeur vers le bas).
        positionEnterree = positionSortie + Vector3.down * profondeurEnterree;

        // Pendant le jeu : enterrer l'objet sous le sol
        planteComplete.position = positionEnterree;
    }
    
    // ==================== DETECTION DE PROXIMITE ====================
    
    void OnTriggerStay(Collider other)
    {
        if (!EstLeJoueur(other)) return;
        if (planteComplete == null) return;
        
        // Only the collider's transform is measured, which is the player's body when joueur is
        // set.
        Vector3 posJoueur = other.transform.position;
        Vector3 posCenter = transform.position;
        
        // Flattening both points keeps a player standing higher or lower than the zone centre from
        // reading as farther away.
        if (ignorerHauteur)
        {
            posJoueur.y = 0;
            posCenter.y = 0;
        }
        
        // Distance du joueur au centre du trigger (fraction 0 = centre, 1 = bord du rayon)
        float distanceNormalisee = Mathf.Clamp01(Vector3.Distance(posJoueur, posCenter) / rayonMonde);
        
        // Progression CIBLE : 0 = totalement enterre, 1 = totalement sorti
        // Au centre (distance 0) : totalement sorti, au bord : totalement enterre
        progressionCible = 1f - distanceNormalisee;
    }
    
    /// <summary>
    /// Leaving only resets the target; Update still eases the plant back down over several frames.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (EstLeJoueur(other))
        {
            ReinitialiserPousse();
        }
    }
    
    // ==================== API PUBLIQUE ====================
    
    /// <summary>
    /// Remet la pousse au depart : progression 0, objet totalement sous le sol
    /// Appele automatiquement par OnTriggerExit, ou a appeler manuellement depuis un autre script.
    /// </summary>
    public void ReinitialiserPousse()
    {
        progressionCible = 0f;
    }
    
    // ==================== MOUVEMENT ====================
    
    void Update()
    {
        if (planteComplete == null) return;
        
        // The step is deltaTime times vitesseLissage, unclamped, so a frame longer than
        // 1/vitesseLissage makes Lerp snap straight to the target.
        if (vitesseLissage > 0f)
        {
            // LERP exponentiel frame-independant
            progressionActuelle = Mathf.Lerp(
                progressionActuelle,
                progressionCible,
                Time.deltaTime * vitesseLissage
            );
        }
        else
        {
            progressionActuelle = progressionCible;
        }
        
        // Normalisation : progressionActuelle = 0 -> positionEnterree (sous le sol)
        // progressionActuelle = finPousse -> positionSortie (sortie de terre)
        // progressionActuelle > finPousse -> positionSortie (clamp)
        float fraction = Mathf.InverseLerp(0f, finPousse, progressionActuelle);
        
        planteComplete.position = Vector3.Lerp(positionEnterree, positionSortie, fraction);
    }
    
    private bool EstLeJoueur(Collider other)
    {
        if (joueur != null)
        {
            // IsChildOf also accepts colliders on child objects of the player.
            return other.transform == joueur || other.transform.IsChildOf(joueur);
        }
        return other.CompareTag("Player");
    }
    
    // ==================== VISUALISATION DANS L'EDITEUR ====================
    
    private void OnDrawGizmosSelected()
    {
        SphereCollider sc = GetComponent<SphereCollider>();
        if (sc == null) return;
        
        // This repeats the radius calculation from Start because gizmos are drawn in edit mode,
        // before Start has run.
        float echelle = Mathf.Max(transform.lossyScale.x, transform.lossyScale.y, transform.lossyScale.z);
        float rayonMonde = sc.radius * echelle;
        
        // Cercle de zone plein : zone de pousse maximum
        Gizmos.color = new Color(0.3f, 0.8f, 0.3f, 0.4f);
        // The smaller sphere marks the distance inside which the plant is fully out: radius 10
        // with finPousse 0.2 gives 8.
        Gizmos.DrawWireSphere(transform.position, rayonMonde * (1f - finPousse));
        
        // Position de depart de l'objet : sous le sol
        if (planteComplete != null)
        {
            Gizmos.color = new Color(0.6f, 0.4f, 0.2f, 0.8f);
            // En Play mode, positionEnterree a deja ete calculee. En editeur (pas de Play),
            // on calcule la position enterree a la volee a partir de la position actuelle.
            Vector3 positionEnterreeEditor = Application.isPlaying
                ? positionEnterree
                : planteComplete.position + Vector3.down * profondeurEnterree;
            Gizmos.DrawLine(planteComplete.position, positionEnterreeEditor);
            Gizmos.DrawWireSphere(positionEnterreeEditor, 0.3f);
        }
    }
}
