using UnityEngine;

public class FogPainter : MonoBehaviour
{
    public RenderTexture mapRTT;
    public Material brushMaterial;
    public Transform player;
    public Vector2 worldMin;      // En x,z, coin bas-gauche du terrain
    public Vector2 worldMax;      // En x,z, coin haut-droit du terrain
    public float brushSize = 0.05f; // taille du pinceau en UV
    public float strength = 1f;

    private RenderTexture tempRT; // rendu intermédiaire


    void Start()
    {
        // Initialiser le RTT à noir
        RenderTexture.active = mapRTT;
        GL.Clear(true, true, Color.black);
        RenderTexture.active = null;

        // Créer un RTT temporaire pour éviter les conflits lors du Blit
        tempRT = new RenderTexture(mapRTT.width, mapRTT.height, 0, mapRTT.format);
        tempRT.Create();

        ClearRT(mapRTT);
    }

    void OnDestroy()
    {
        // Le RTT temporaire est détruit avec l'objet
        Destroy(tempRT);
    }

    void Update()
    {
        // Convertir la position du personnage en UV
        Vector2 uv = WorldToUV(player.position);

        // Passer les paramètres au shader
        brushMaterial.SetVector("_BrushUV", uv);
        brushMaterial.SetFloat("_BrushSize", brushSize);
        brushMaterial.SetFloat("_Strength", strength);

        // Copier l’état actuel vers le RTT temporaire
        Graphics.Blit(mapRTT, tempRT);

        // Appliquer le shader en lisant depuis le RTT temporaire
        Graphics.Blit(tempRT, mapRTT, brushMaterial);
    }

    Vector2 WorldToUV(Vector3 pos)
    {
        // InverseLerp clamps to 0..1, so a player outside the bounds paints along the map edge.
        float u = Mathf.InverseLerp(worldMin.x, worldMax.x, pos.x);
        // The world z axis maps to v because worldMin and worldMax hold x,z in their x,y fields.
        float v = Mathf.InverseLerp(worldMin.y, worldMax.y, pos.z);
        return new Vector2(u, v);
    }

    void ClearRT(RenderTexture rt)
    {
        RenderTexture.active = rt;
        GL.Clear(false, true, Color.black);
        RenderTexture.active = null;
    }
}
