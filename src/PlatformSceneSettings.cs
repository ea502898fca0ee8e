using UnityEngine;
using UnityEngine.Rendering.Universal;

public class PlatformSceneSettings : MonoBehaviour
{
    public Light bakedLight;
    public Light realtimeLight;

    /// <summary>
    /// Rendering layer bit 1 marks objects lit by the realtime light.
    /// </summary>
    const int RenderingLayer1 = 1 << 1;
    /// <summary>
    /// All 32 bits set means every rendering layer.
    /// </summary>
    const int RenderingLayerEverything = unchecked((int)0xffffffff);
    const int LightLayerDefault = 1 << 0; // Valeur de LightLayerMask heritée de LightLayer
    const int LightLayer1 = 1 << 1;

    [Header("Windows")]
    public float bakedIntensityWindows = 0.5f;
    public float realtimeIntensityWindows = 0.8f;
    public LayerMask bakedLayersWindows;
    public LayerMask realtimeLayersWindows;

    [Header("Mobile (Android et Meta Quest)")]
    public float bakedIntensityMobile = 1.3f;
    public float realtimeIntensityMobile = 1.3f;
    public LayerMask bakedLayersMobile;
    public LayerMask realtimeLayersMobile;

    public void ApplyWindows()
    {
        // Changes apply to baked lighting only after lighting is regenerated, hence the warning.
        bakedLight.intensity = bakedIntensityWindows;
        realtimeLight.intensity = realtimeIntensityWindows;

        bakedLight.cullingMask = bakedLayersWindows;
        realtimeLight.cullingMask = realtimeLayersWindows;

        // Le choix de rendre l'objet affecté par la lumière mais en gardant l'intensité 0.8
        // à été fait pour permettre une meilleure cohérence entre mobile à 1.3 et composteur a 0.5 
        SetLightRenderingLayers(realtimeLight, RenderingLayerEverything);
        ApplyRenderingLayersToSceneObjects(realtimeLayersWindows);
        
        Debug.LogWarning("Éclairage modifié : \"Generate lighting\" nécessaire");
    }

    public void ApplyMobile()
    {
        bakedLight.intensity = bakedIntensityMobile;
        realtimeLight.intensity = realtimeIntensityMobile;

        bakedLight.cullingMask = bakedLayersMobile;
        realtimeLight.cullingMask = realtimeLayersMobile;

        // On mobile the realtime light only reaches rendering layer 1, so only objects in
        // realtimeLayersMobile get it.
        SetLightRenderingLayers(realtimeLight, RenderingLayer1);
        ApplyRenderingLayersToSceneObjects(realtimeLayersMobile);
        
        Debug.LogWarning("Éclairage modifié : \"Generate lighting\" nécessaire");
    }

    // MetaXR prend la même optimisation que Mobile
    public void ApplyMetaXR()
    {
        ApplyMobile();
    }

    void ApplyRenderingLayersToSceneObjects(LayerMask realtimeLayers)
    {
        // Inactive renderers are included so hidden objects are set up too.
        Renderer[] renderers = FindObjectsByType<Renderer>(FindObjectsInactive.Include, FindObjectsSortMode.None);
        int changed = 0;

        foreach (Renderer r in renderers)
        {
            GameObject go = r.gameObject;

            // Objects whose layer is in the realtime mask get layer 1; all others get the default
            // bit 0.
            uint targetMask = (uint)(IsLayerInMask(go.layer, realtimeLayers)
                ? RenderingLayer1
                : LightLayerDefault); // renderingLayerMask pour layer 0 (default)

            // Only differing masks are written so the log counts real changes.
            if (r.renderingLayerMask != targetMask)
            {
                r.renderingLayerMask = targetMask;
                changed++;
            }
        }

        Debug.Log($"Rendering Layers mises à jour : {changed} Renderer(s) modifié(s).");
    }

    bool IsLayerInMask(int layer, LayerMask mask)
    {
        return (mask.value & (1 << layer)) != 0;
    }

    void SetLightRenderingLayers(Light light, int renderingLayers)
    {
        UniversalAdditionalLightData lightData =
            light.GetComponent<UniversalAdditionalLightData>();

        if (lightData == null)
        {
            // The URP data is added if absent so the rendering layers can be set on any light.
            lightData = light.gameObject.AddComponent<UniversalAdditionalLightData>();
        }

        lightData.renderingLayers = (uint)renderingLayers;
        
        // C'est la variable de culling qui permet de choisir de l'objet seranet affecté par
        // la lumiere. Seulement pour les lumieres runtimes apparement
        light.renderingLayerMask = renderingLayers;
    }
}
