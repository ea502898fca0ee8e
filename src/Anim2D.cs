/*
 * Shows one sprite from an ordered array on a SpriteRenderer. The sprite is chosen either by a
 * 0..1 progression pushed in through DefinirProgression or, in automatic mode, by elapsed time at
 * a fixed frame rate. Update turns that state into a frame index, and AfficherImage writes the
 * sprite only when the index changes. LateUpdate then turns the object toward the target camera
 * after the frame's movement. Activer matters only for automatic playback; piloted mode follows
 * the progression whether or not the component is active.
 */
using UnityEngine;

/// <summary>
/// Anime une séquence d'images 2D en pilotant le sprite manuellement.
/// La progression 0..1 est fournie depuis l'extérieur (par la proximité du joueur, etc.).
///
/// Usage : glisser les Sprites dans la liste "Images" dans l'ordre de l'animation.
/// </summary>
public class Anim2D : MonoBehaviour
{
    public GameManager GM;

    [Tooltip("Liste manuelle des sprites, dans l'ordre de l'animation. Utilisee si 'dossierResources' est vide. Glisser les PNG ici.")]
    public Sprite[] images;

    [Header("Affichage")]
    [Tooltip("Le SpriteRenderer cible (objet 3D). Laisser vide si on utilise un Image UI.")]
    public SpriteRenderer spriteRenderer; 

    [Tooltip("Si coche, l'animation joue automatiquement en boucle apres activation au lieu d'etre pilotee par la progression.")]
    public bool lectureAutomatique = false;

    [Tooltip("La camera visee. Si vide, utilise Camera.main au demarrage.")]
    public Camera cameraCible;

    private Sprite[] sprites;
    /// <summary>
    /// -1 means nothing shown yet, so the first AfficherImage call always assigns a sprite.
    /// </summary>
    private int indexAffiche = -1;
    private bool active;
    private float progressionCible;
    private float progressionActuelle;
    private float tempsAuto;

    [Header("Comportement")]
    [Tooltip("Lissage de la progression recue. 0 = instantane, plus haut = plus doux.")]
    [Range(0f, 20f)]
    public float vitesseLissage = 10f;

    [Tooltip("Images par seconde en mode lecture automatique.")]
    [Range(1f, 60f)]
    public float imagesParSeconde = 12f;

    [Header("Billboard")]
    [Tooltip("Si coche, le sprite pivote pour faire face a la camera.")]
    public bool billboard = true;

    [Tooltip("Si coche, le sprite ne pivote que sur l'axe horizontal (Y). Il reste droit verticalement, ne se penche pas vers le haut/bas.")]
    public bool verrouillerVertical = true;

    void Start()
    {
        sprites = images;

        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        if (spriteRenderer == null)
        {
            Debug.LogError("[Anim2D] Aucun SpriteRenderer ni Image trouve sur l'objet.");
        }
        if (sprites == null || sprites.Length == 0)
        {
            Debug.LogError("[Anim2D] Aucune image chargee. Verifie 'dossierResources' ou la liste 'images'.");
        }

        // Replaces any camera set in the Inspector with the first Camera found under the player
        // object selected by isVR.
        cameraCible = GM.isVR ? GM.playerVR.GetComponentInChildren<Camera>() : GM.playerScreen.GetComponentInChildren<Camera>();

        DefinirVisible(true);
        AfficherImage(0);

        if (lectureAutomatique)
        {
            Activer();
        }
    }

    public void Activer()
    {
        if (active) return;
        active = true;
        DefinirVisible(true);
        Debug.Log("[Anim2D] Animation 2D activee.");
    }

    public void Desactiver()
    {
        if (!active) return;
        active = false;
        progressionCible = 0f;
        progressionActuelle = 0f;
        // Only the progression is cleared and frame 0 shown; the renderer stays enabled and the
        // automatic-mode clock tempsAuto keeps its value.
        AfficherImage(0);
    }

    public void DefinirProgression(float progression)
    {
        progressionCible = Mathf.Clamp01(progression);
        // A positive value switches the component on, so calling only this method is enough to
        // start automatic playback; zero never switches it off.
        if (progressionCible > 0f && !active)
        {
            Activer();
        }
    }

    void Update()
    {
        if (sprites == null || sprites.Length == 0) return;

        // Mode lecture automatique : avance dans l'animation tout seul
        if (lectureAutomatique)
        {
            if (!active) return;

            tempsAuto += Time.deltaTime * imagesParSeconde;
            // tempsAuto counts frames, not seconds: at 12 images per second with 5 sprites it is 6
            // after 0.5 s, and 6 mod 5 gives index 1, so the modulo wraps playback into a loop.
            int index = Mathf.FloorToInt(tempsAuto) % sprites.Length;
            AfficherImage(index);
            return;
        }

        // Mode pilote : on suit la progression recue, avec lissage optionnel
        if (vitesseLissage > 0f)
        {
            // Each frame closes a fraction deltaTime*vitesseLissage of the remaining gap, about
            // one sixth at speed 10 and 60 fps.
            progressionActuelle = Mathf.Lerp(progressionActuelle, progressionCible, Time.deltaTime * vitesseLissage);
        }
        else
        {
            progressionActuelle = progressionCible;
        }

        int dernierIndex = sprites.Length - 1;
        // Maps 0..1 onto first..last index: with 5 sprites and progression 0.6, 0.6*4 = 2.4 rounds
        // to frame 2.
        int frame = Mathf.RoundToInt(progressionActuelle * dernierIndex);
        frame = Mathf.Clamp(frame, 0, dernierIndex);
        AfficherImage(frame);
    }

    void LateUpdate()
    {
        if (!billboard || cameraCible == null) return;

        Vector3 direction = cameraCible.transform.position - transform.position;
        if (verrouillerVertical)
        {
            direction.y = 0f;
        }

        // Skips a near-zero direction, such as a camera straight above with the vertical locked,
        // which LookRotation cannot turn into a rotation.
        if (direction.sqrMagnitude < 0.0001f) return;

        // Forward is pointed away from the camera, so the object shares the camera's viewing
        // direction and its front faces the camera.
        transform.rotation = Quaternion.LookRotation(-direction, Vector3.up);
    }

    void AfficherImage(int index)
    {
        if (sprites == null || index < 0 || index >= sprites.Length) return;
        if (index == indexAffiche) return;
        indexAffiche = index;

        Sprite s = sprites[index];

        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = s;
        }
    }

    void DefinirVisible(bool visible)
    {
        if (spriteRenderer != null) spriteRenderer.enabled = visible;
    }
}
