using System.Collections;
using System.Reflection;
using UnityEngine;

public class ReinitialiseurGlobal : MonoBehaviour
{
    [Header("Objets à réinitialiser")]
    public GameObject plante;           // La plante avec SpriteChargeCamera, Anim2D, AnimationParProximite
    public GameObject triggerProximite; // Le trigger qui déclenche la croissance (porte le fogController)
    public GameObject triggerInterne;   // Le trigger interne qui déclenche l'ouverture de porte, etc.

    // Appelé lorsque le joueur entre dans le trigger
    void OnTriggerEnter(Collider other)
    {
        // Only a collider tagged Player starts the reset, and it resets the plant only, not the
        // triggers.
        if (!other.CompareTag("Player")) return;
        ReinitialiserPlante();
    }

    // Méthode publique pour réinitialiser (appelable depuis un bouton UI ou un autre script)
    public void ReinitialiserLaPlante()
    {
        Debug.Log("Réinitialisation demandée par le trigger");

        // 1. Réinitialiser la plante
        if (plante != null)
        {
            ReinitialiserPlante();
        }

        // 2. Réinitialiser les triggers (désactivés/réactivés)
        if (triggerProximite != null)
        {
            ReinitialiserTrigger(triggerProximite);
        }
        if (triggerInterne != null)
        {
            ReinitialiserTrigger(triggerInterne);
        }
    }

    /// <summary>
    /// Requires plante to be set; this path does not check it.
    /// </summary>
    void ReinitialiserPlante()
    {
        // 1. Restaurer la position et l'échelle d'origine mémorisées par SpriteChargeCamera
        SpriteChargeCamera charge = plante.GetComponent<SpriteChargeCamera>();
        if (charge != null)
        {
            // Lecture par réflexion des champs privés positionDepart et echelleDepart
            FieldInfo champPosition = typeof(SpriteChargeCamera).GetField("positionDepart", 
                BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo champEchelle = typeof(SpriteChargeCamera).GetField("echelleDepart", 
                BindingFlags.NonPublic | BindingFlags.Instance);
            if (champPosition != null && champEchelle != null)
            {
                plante.transform.position = (Vector3)champPosition.GetValue(charge);
                // localScale is restored from a value captured in local space, while position is a
                // world value.
                plante.transform.localScale = (Vector3)champEchelle.GetValue(charge);
            }
        }
        else
        {
            Debug.LogWarning("SpriteChargeCamera non trouvé sur la plante, la position n'est pas restaurée.");
        }

        // 2. Animation2D (champ privé active)
        Anim2D anim2D = plante.GetComponent<Anim2D>();
        if (anim2D != null)
        {
            // Remettre la progression à 0 (champs privés)
            SetPrivateField(anim2D, "progressionCible", 0f);
            SetPrivateField(anim2D, "progressionActuelle", 0f);
            SetPrivateField(anim2D, "active", false);
            // Afficher la première image
            MethodInfo afficherMethod = typeof(Anim2D).GetMethod("AfficherImage", 
                BindingFlags.NonPublic | BindingFlags.Instance);
            if (afficherMethod != null)
                afficherMethod.Invoke(anim2D, new object[] { 0 });
        }

        // 3. AnimationParProximite (et fog associé)
        AnimationParProximite anp = plante.GetComponentInParent<AnimationParProximite>();
        if (anp == null)
        {
            anp = plante.GetComponentInChildren<AnimationParProximite>();
        }
        
        if (anp != null)
        {
            Debug.Log("ON RESET PUTAIN");
            
            SetPrivateField(anp, "progressionCible", 0f);
            SetPrivateField(anp, "progressionActuelle", 0f);
            SetPrivateField(anp, "seuilFranchi", false);
            SetPrivateField(anp, "joueurDansZone", false);

            // Remettre l'animator à zéro
            Animator animator = anp.GetComponent<Animator>();
            if (animator != null)
            {
                animator.Play(0, 0, 0f); // Lance l'état initial à 0%
            }

            // Also resets the target to the far end, which matters when the direction is reversed.
            anp.ReinitialiserProgression();
            
            if (triggerProximite != null)
                triggerProximite.GetComponent<fogController>().newFogActive = false;
        }
    }

    void ReinitialiserTrigger(GameObject triggerObj)
    {
        Collider col = triggerObj.GetComponent<Collider>();
        if (col != null)
        {
            // Turning the collider off and on one frame later lets the physics system send a fresh
            // enter event for a player already inside.
            col.enabled = false;
            // Réactiver le collider à la frame suivante
            StartCoroutine(ReactiverApresFrame(col));
        }
    }

    // Coroutine qui réactive le collider après une frame
    IEnumerator ReactiverApresFrame(Collider col)
    {
        yield return null; // attend la frame suivante
        col.enabled = true;
    }

    // Helper pour modifier les champs privés
    void SetPrivateField(object obj, string fieldName, object value)
    {
        // Only fields declared on the exact runtime type are found; a missing name does nothing.
        FieldInfo field = obj.GetType().GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        if (field != null)
            field.SetValue(obj, value);
    }
}
