/*
 * Plays footstep, jump and landing sounds that match the surface underfoot, and slows the
 * first-person controller in water. Update detects takeoff (kind 1) and landing (kind 2) by
 * comparing the controller's Grounded flag with the stored isGrounded. A step (kind 0) fires
 * whenever the player is more than footstepDistance from the last step position. UpdateSurface
 * raycasts down and picks a footstepList entry by SurfaceType name, else by terrain layer texture
 * or mesh texture. OnValidate keeps the "splash" and "nage" entries in the list.
 */
using System.Collections.Generic;
using UnityEngine;
using StarterAssets;

public class groundController : MonoBehaviour
{
    [System.Serializable]
    public class TextureFootstepList
    {
        public string name;
        public Texture2D[] textures;
        public AudioClip[] footstepSounds;
        public AudioClip footstepJump;
        public AudioClip footstepGround;
    }

    [Header("Config")]
    public GameManager GM;
    public float footstepDistance = 2f;
    public bool isInWater;
    public List<TextureFootstepList> footstepList = new List<TextureFootstepList>();
    public bool isGrounded = true;
    /// <summary>
    /// Original controller values read at Start; Update restores them out of water and scales them
    /// in water.
    /// </summary>
    private float moveSpeed, sprintSpeed, jumpHeight, distance;
    private Vector3 lastFootstepPos;
    public TextureFootstepList entry;
    private FirstPersonController controller;
    private CharacterController cc;
    private string terrainName;
    private float delayPlayJump, delayPlayGround;
    /// <summary>
    /// Texture-to-entry lookup, rebuilt in Start and OnValidate; the first entry that lists a
    /// texture wins.
    /// </summary>
    private Dictionary<Texture2D, TextureFootstepList> textureMap;

    private void Start()
    {
        controller = GetComponent<FirstPersonController>();
        BuildTextureMap();
        moveSpeed = controller.MoveSpeed;
        sprintSpeed = controller.SprintSpeed;
        jumpHeight = controller.JumpHeight;
        cc = GetComponent<CharacterController>();

        // Any hit collider with this name goes to terrain sampling, which returns null if the
        // collider has no Terrain.
        terrainName = FindAnyObjectByType<Terrain>().name;
        delayPlayJump = 0;
        delayPlayGround = 0;
    }

    private void OnValidate()
    {
        EnsureDefaultEntries();
        BuildTextureMap();
    }

    void Update()
    {
        if (controller == null)
        {
            return;
        }

        if(GM.isInit)
        {
            return;
        }

        if(delayPlayJump > 0)
        {
            delayPlayJump -= Time.deltaTime;
        }
        if (delayPlayGround > 0)
        {
            delayPlayGround -= Time.deltaTime;
        }

        if (!isInWater)
        {
            controller.JumpHeight = jumpHeight;
            controller.MoveSpeed = moveSpeed;
            controller.SprintSpeed = sprintSpeed;
        }
        int footstepKind = 0;
        // While airborne, only the takeoff frame continues; later airborne frames return, so no
        // steps play mid-air.
        if (!controller.Grounded)
        {
            if (isGrounded == true)
            {
                isGrounded = false;
                footstepKind = 1;
            }
            else
            {
                return;
            }
        }
        else
        {
            if (isGrounded == false)
            {
                footstepKind = 2;
                isGrounded = true;
            }
        }

        distance = Vector3.Distance(lastFootstepPos, transform.position);
        if (distance > footstepDistance || footstepKind > 0)
        {
            // Only regular steps reset the step origin, so a landing does not restart the distance
            // count.
            if (footstepKind == 0)
            {
                lastFootstepPos = transform.position;
            }

            if (footstepKind != 1) //on ne cherche pas la texture si ça vient d'un jump
            {
                UpdateSurface();
            }

            // Null when the last lookup matched nothing; then no sound plays and the water speeds
            // are not applied this frame.
            if (entry == null)
            {
                return;
            }

            // Wading uses the "splash" entry with move /1.5 and sprint /2; on "nage" the jump
            // drops to 0.1 with move /3 and sprint /5. With a move speed of 4, that gives about
            // 2.67 wading and 1.33 swimming.
            if (isInWater)
            {
                if(entry.name != "nage")
                {
                    entry = GetFootstepSplash();
                    controller.JumpHeight = jumpHeight;
                    controller.MoveSpeed = moveSpeed / 1.5f;
                    controller.SprintSpeed = sprintSpeed / 2;
                }
                else
                {
                    controller.JumpHeight = 0.1f;
                    controller.MoveSpeed = moveSpeed / 3;
                    controller.SprintSpeed = sprintSpeed / 5;
                }
            }

            // Each of these clips plays at most once per 0.5 s. If the clip is missing, the branch
            // falls through, and since the kind is not 0, nothing plays.
            if (footstepKind == 1 && entry.footstepJump != null)
            {
                if(delayPlayJump <= 0)
                {
                    PlaySound(entry.footstepJump);
                    delayPlayJump = 0.5f;
                }
            }
            else if (footstepKind == 2 && entry.footstepGround != null)
            {
                if(delayPlayGround <= 0)
                {
                    PlaySound(entry.footstepGround);
                    delayPlayGround = 0.5f;
                }
            }
            else if (footstepKind == 0)
            {
                AudioClip clip = GetRandomFootstep(entry.footstepSounds);
                if (clip != null)
                {
                    PlaySound(clip);
                }
            }
        }
    }

    void UpdateSurface()
    {
        if (!Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, out RaycastHit hit, 3f))
        {
            return;
        }

        Texture2D textureCollider = null;

        // Priorité 1 : SurfaceType custom
        string surfaceName = null;
        var surface = hit.collider.GetComponent<SurfaceType>();
        if (surface != null)
            surfaceName = surface.surfaceName;

        // Priorité 2 : Détection texture
        if (surfaceName == null)
        {
            if (hit.collider.name == terrainName)
            {
                textureCollider = GetTerrainTexture(hit);
            }
            else
            {
                textureCollider = GetMeshTexture(hit);
            }
        }

        // Cleared before matching, so a SurfaceType name absent from footstepList, or an unlisted
        // texture, gives no sound. A raycast miss leaves the previous entry in place.
        entry = null;

        // Match par SurfaceType custom
        if (surfaceName != null)
        {
            entry = footstepList.Find(e => e.name == surfaceName);
        }

        // Sinon match par texture
        if (entry == null && textureCollider != null)
        {
            textureMap.TryGetValue(textureCollider, out entry);

            // Falls back to matching by name, which covers a different Texture2D object that
            // shares a listed texture's name.
            if (entry == null)
            {
                entry = footstepList.Find(e =>
                    e.textures != null &&
                    System.Array.Exists(e.textures, t => t != null && t.name == textureCollider.name));
            }
        }

    }

    Texture2D GetMeshTexture(RaycastHit hit)
    {
        Renderer rend = hit.collider.GetComponent<Renderer>();
        if (rend == null)
        {
            return null;
        }

        // Reads the URP _BaseMap first, then the built-in _MainTex; a texture that is not 2D
        // becomes null after the cast.
        Texture tex = rend.sharedMaterial.GetTexture("_BaseMap");
        if (tex == null)
        {
            tex = rend.sharedMaterial.GetTexture("_MainTex");
        }

        return tex as Texture2D;
    }

    Texture2D GetTerrainTexture(RaycastHit hit)
    {
        Terrain terrain = hit.collider.GetComponent<Terrain>();
        if (terrain == null)
        {
            return null;
        }

        var data = terrain.terrainData;
        Vector3 terrainPos = hit.point - terrain.transform.position;

        // For a 1000-unit terrain with a 512 alphamap, a local x of 250 maps to cell floor(0.25 *
        // 512) = 128.
        int x = Mathf.FloorToInt(terrainPos.x / data.size.x * data.alphamapWidth);
        int z = Mathf.FloorToInt(terrainPos.z / data.size.z * data.alphamapHeight);

        float[,,] mix = data.GetAlphamaps(x, z, 1, 1);

        // Picks the splat layer with the highest weight; if every weight is 0, layer 0 is used.
        int dominantLayer = 0;
        float strongest = 0;

        for (int i = 0; i < mix.GetLength(2); i++)
        {
            if (mix[0, 0, i] > strongest)
            {
                strongest = mix[0, 0, i];
                dominantLayer = i;
            }
        }

        return data.terrainLayers[dominantLayer].diffuseTexture;
    }

    void BuildTextureMap()
    {
        textureMap = new Dictionary<Texture2D, TextureFootstepList>();

        foreach (var entry in footstepList)
        {
            if (entry.textures == null) continue;

            foreach (var tex in entry.textures)
            {
                if (tex != null && !textureMap.ContainsKey(tex))
                {
                    textureMap.Add(tex, entry);
                }
            }
        }
    }

    TextureFootstepList GetFootstepSplash()
    {
        foreach (TextureFootstepList entry in footstepList)
        {
            if(entry.name == "splash")
            {
                return entry;
            }
        }
        return null;
    }

    private void EnsureDefaultEntries()
    {
        if (footstepList == null)
        {
            footstepList = new List<TextureFootstepList>();
        }

        AddIfMissing("splash");
        AddIfMissing("nage");
    }

    private void AddIfMissing(string entryName)
    {
        if (!footstepList.Exists(e => e.name == entryName))
        {
            // Adds an entry with only a name and empty sounds, so the water lookups can find it.
            footstepList.Add(new TextureFootstepList { name = entryName });
        }
    }

    public AudioClip GetRandomFootstep(AudioClip[] footstepSounds)
    {
        if (footstepSounds == null || footstepSounds.Length == 0)
        {
            return null;
        }

        // The int overload of Random.Range excludes the upper bound, so any index from 0 to
        // Length-1 can be picked.
        return footstepSounds[Random.Range(0, footstepSounds.Length)];
    }

    private void PlaySound(AudioClip clip)
    {
        AudioSource.PlayClipAtPoint(clip, transform.position, GM.volumeGlobal * GM.volumeFx);
    }
}
