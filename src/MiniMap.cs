/*
 * Moves a player icon on a minimap, clears fog of war over the cells the player visits, and sets
 * the volume of three looping ambient sounds from a colour-coded sound map. Setup waits for the
 * GameManager: TrueStart runs from the first Update after GM.isInit turns false. Each frame, the
 * player's world X/Z becomes a UV that places the icon and redraws the fog when the cell changes.
 * Audio is refreshed at most every 0.1 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniMap : MonoBehaviour
{
    [Header("Brouillard de guerre")]
    public MapResolution mapResolution = MapResolution._128;
    int sizeMap = 128;
    [HideInInspector]
    public Texture2D fogTexture;
    [HideInInspector]
    public Texture2D fogTextureToLoad;
    public Image sourceImage;
    public Transform player, playerXR;
    public Vector2 worldMin, worldMax;
    /// <summary>
    /// Starts off the map, so the first tracked cell always counts as new and draws fog;
    /// FloatToPixel never returns negatives.
    /// </summary>
    Vector2Int lastPixel = new Vector2Int(-1, -1);
    [HideInInspector]
    public Color32[] pixels;

    [Header("Position du player")]
    public RectTransform playerIcon;
    RectTransform mapRect;
    [HideInInspector]
    public Vector2 mapRectSize;

    [Header("Carte de son (soundMap)")]
    public Texture2D soundMap;

    public AudioClip seaSound;
    [Range(0f, 1f)]
    public float seaVolume;
    public AudioClip wavesSound;
    [Range(0f, 1f)]
    public float wavesVolume;
    public AudioClip forestSound;
    [Range(0f, 1f)]
    public float forestVolume;

    public AnimationCurve smoothSound = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    

    AudioSource seaSource, wavesSource, forestSource;

    float timer;

    GameManager GM;

    bool isInit = true;

    void Start()
    {
        isInit = true;

        GM = gameObject.GetComponent<GameManager>();
        seaSource = gameObject.AddComponent<AudioSource>();
        wavesSource = gameObject.AddComponent<AudioSource>();
        forestSource = gameObject.AddComponent<AudioSource>();

        if (GM.isVR)
            player = playerXR;
    }

    void TrueStart()
    {
        StartAudios(seaSource, seaSound);
        StartAudios(wavesSource, wavesSound);
        StartAudios(forestSource, forestSound);

        // Avec enum, (int) renverra la valeur entre parenthèse
        sizeMap = (int)mapResolution;

        // Point filtering keeps each fog cell a sharp square.
        fogTexture = new Texture2D(sizeMap, sizeMap, TextureFormat.ARGB32, false);
        fogTexture.filterMode = FilterMode.Point;
        fogTexture.wrapMode = TextureWrapMode.Clamp;

        pixels = new Color32[sizeMap * sizeMap];

        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = new Color32(0, 0, 0, 0);
        }

        //
        // FOR SHADER PNG
        //

        if (fogTextureToLoad != null)
        {
            Color32[] loadedPixels = fogTextureToLoad.GetPixels32();

            int w = fogTextureToLoad.width;
            int h = fogTextureToLoad.height;

            // For example, with sizeMap 128 and a 256 by 256 save, cell x 5, y 10 reads index
            // 20*256 + 10 = 5130.
            for (int y = 0; y < sizeMap; y++)
            {
                for (int x = 0; x < sizeMap; x++)
                {
                    // The loaded texture is sampled at the same place, so a save made at another
                    // resolution still lines up.
                    int loadIndex = y * h / sizeMap * w + x * w / sizeMap;
                    
                    // Explored cells in the loaded texture become opaque; unexplored border cells
                    // get alpha 8, a faint frame.
                    if (loadedPixels[loadIndex].a > 0.5f)
                        pixels[y * sizeMap + x] = new Color32(255, 255, 255, 255);
                    else if (y == 0 || x == 0 || y == sizeMap - 1 || x == sizeMap - 1)
                        pixels[y * sizeMap + x] = new Color32(255, 255, 255, 8);
                }
            }
        }

        fogTexture.SetPixels32(pixels);
        fogTexture.Apply();

        Sprite fogSprite = Sprite.Create(
            fogTexture,
            new Rect(0f, 0f, sizeMap, sizeMap),
            new Vector2(0.5f, 0.5f),
            100f
        );

        sourceImage.sprite = fogSprite;

        // The icon's parent is used as the map rectangle, and its size is read only here.
        mapRect = playerIcon.transform.parent.GetComponent<RectTransform>();
        Rect rect = mapRect.rect;
        mapRectSize = new Vector2(rect.width, rect.height);
    }

    void Update()
    {
        if (GM.isInit)
            return;
        
        if (isInit)
        {
            TrueStart();
            isInit = false;
        }

        Vector2 uv = WorldToUV(player.position);
        Vector2Int pix = FloatToPixel(uv.x, uv.y);

        // On remet notre position du player dans le système de la MiniMap
        // non dans le système monde ou la scène elle même
        float PlayerposX = (uv.x - 0.50f) * mapRectSize.x;
        float PlayerposY = (uv.y - 0.50f) * mapRectSize.y;

        // For example, uv (0.75, 0.5) on a 400 by 400 map gives (100, 0). This assumes the icon is
        // anchored at its parent's centre.
        playerIcon.anchoredPosition = new Vector2(PlayerposX, PlayerposY);
        // The yaw is negated because UI Z rotation turns counter-clockwise, while a positive world
        // yaw turns clockwise seen from above.
        playerIcon.localRotation = Quaternion.Euler(0f, 0f, -player.eulerAngles.y);

        // The texture is rebuilt only when the player enters a new cell, since Apply uploads the
        // whole texture.
        if (pix != lastPixel)
        {
            lastPixel = pix;
            DrawFog(pix.x, pix.y);
            fogTexture.SetPixels32(pixels);
            fogTexture.Apply();
        }

        timer += Time.deltaTime;

        if (timer < 0.1f)
            return;

        timer = 0f;

        UpdateAudio(uv.x, uv.y);
    }

    public void StartAudios(AudioSource ase, AudioClip acp)
    {
        ase.clip = acp;
        ase.spatialBlend = 0f;
        ase.dopplerLevel = 0f;
        ase.loop = true;
        ase.volume = 0f;
        ase.Play();
    }

    void UpdateAudio(float x, float y)
    {
        // Bilinear sampling blends neighbouring texels, so volumes change smoothly; green drives
        // sea, red waves and blue forest.
        Color map = soundMap.GetPixelBilinear(x, y);

        // With the channel and curve at 1, all GM volumes at 1 and seaVolume at 0.8, the result is
        // 0.4.
        seaSource.volume = smoothSound.Evaluate(map.g) * GM.volumeAmbiant * GM.volumeAmbiantMaster * GM.volumeGlobal * seaVolume / 2f;
        wavesSource.volume = smoothSound.Evaluate(map.r) * GM.volumeAmbiant * GM.volumeAmbiantMaster * GM.volumeGlobal * wavesVolume / 2f;
        forestSource.volume = smoothSound.Evaluate(map.b) * GM.volumeAmbiant * GM.volumeAmbiantMaster * GM.volumeGlobal * forestVolume / 2f;

        seaSource.enabled = seaSource.volume > 0f;
        wavesSource.enabled = wavesSource.volume > 0f;
        forestSource.enabled = forestSource.volume > 0f;
    }

    public Vector2 WorldToUV(Vector3 pos)
    {
        // InverseLerp clamps, so positions beyond worldMin or worldMax land on the map edge; world
        // Z becomes the map's V.
        float u = Mathf.InverseLerp(worldMin.x, worldMax.x, pos.x);
        float v = Mathf.InverseLerp(worldMin.y, worldMax.y, pos.z);
        return new Vector2(u, v);
    }

    Vector2Int FloatToPixel(float x, float y)
    {
        // Rounds to the nearest cell: with sizeMap 128, u 0.25 gives 31.75, so column 32.
        int px = Mathf.Clamp(Mathf.RoundToInt(x * (sizeMap - 1)), 0, sizeMap - 1);
        int py = Mathf.Clamp(Mathf.RoundToInt(y * (sizeMap - 1)), 0, sizeMap - 1);
        return new Vector2Int(px, py);
    }

    void DrawFog(int cx, int cy)
    {
        // Choix de la zone explorée
        switch (sizeMap)
        {
            // One cell at 64, a 3 by 3 block at 128, and circles of radius 3 at 256 and radius 6
            // at 512.
            case 64:
                DrawPixel(cx, cy);
                break;

            case 128:
                DrawSquare(cx, cy, 1);
                break;

            case 256:
                DrawCircle(cx, cy, 3);
                break;

            case 512:
                DrawCircle(cx, cy, 6);
                break;
        }
    }

    // 64x64
    void DrawPixel(int x, int y)
    {
        if (x < 0 || x >= sizeMap || y < 0 || y >= sizeMap)
            return;

        int id = y * sizeMap + x;
        pixels[id] = new Color32(255, 255, 255, 255);
    }

    // 128x128
    void DrawSquare(int cx, int cy, int radius)
    {
        // Radius 1 fills the 3 by 3 block around the player cell; cells off the map are skipped.
        for (int y = -radius; y <= radius; y++)
        {
            for (int x = -radius; x <= radius; x++)
            {
                int px = cx + x;
                int py = cy + y;

                if (px < 0 || px >= sizeMap || py < 0 || py >= sizeMap)
                    continue;

                int id = py * sizeMap + px;
                pixels[id] = new Color32(255, 255, 255, 255);
            }
        }
    }

    // 256x256
    void DrawCircle(int cx, int cy, int radius)
    {
        int r2 = radius * radius;

        for (int y = -radius; y <= radius; y++)
        {
            for (int x = -radius; x <= radius; x++)
            {
                // Offsets outside the circle are skipped; radius 3 keeps 29 of its 49 cells.
                if (x * x + y * y > r2)
                    continue;

                int px = cx + x;
                int py = cy + y;

                if (px < 0 || px >= sizeMap || py < 0 || py >= sizeMap)
                    continue;

                int id = py * sizeMap + px;
                pixels[id] = new Color32(255, 255, 255, 255);
            }
        }
    }

    // sizeMap défini par le joueur dans à l'inspecteur
    public enum MapResolution
    {
        _64 = 64,
        _128 = 128,
        _256 = 256,
        _512 = 512
    }
}
