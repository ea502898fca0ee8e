using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Once after GameManager init, makes this view square and gives the tree camera a matching
/// RenderTexture.
/// </summary>
public class VisualizerScaler : MonoBehaviour
{
    public GameManager GM;
    public Camera treeCamera;
    bool isInit;

    void Start()
    {
        isInit = false;
    }

    void Update()
    {
        if (isInit || GM.isInit)
            return;

        RawImage img = GetComponent<RawImage>();
        RectTransform rt = GetComponent<RectTransform>();

        float viewSize = rt.rect.height;
        // Non-VR mobile renders at half the view height to save fill rate.
        int viewSizeProg = (GM.isMobile && !GM.isVR) ? Mathf.CeilToInt(viewSize / 2f) : Mathf.CeilToInt(viewSize);

        // Ajuster la taille de l’UI
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, viewSize);

        // Sauvegarder la RenderTexture actuelle de l’image UI (de RenderTree)
        RenderTexture oldRT = img.texture as RenderTexture;

        // Créer une nouvelle RenderTexture au même format que l'ancienne
        RenderTexture newRT = new RenderTexture(viewSizeProg, viewSizeProg, oldRT.depth, oldRT.graphicsFormat);
        newRT.filterMode = oldRT.filterMode;
        newRT.wrapMode = oldRT.wrapMode;
        if (!GM.isMobile)
            newRT.antiAliasing = 8;
        newRT.Create();

        // Appliquer la nouvelle RenderTexture
        img.texture = newRT;
        treeCamera.targetTexture = newRT;
        // Releases the old texture only after camera and image point at the new one.
        oldRT.Release();

        isInit = true;
    }
}
