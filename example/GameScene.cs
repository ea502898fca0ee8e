using System.Collections.Generic;
using System.Reflection;
using StarterAssets;
using Unity.Cinemachine;
using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.XR;
using UnityEngine.XR.Interaction.Toolkit.Interactors;
using UnityEngine.XR.Interaction.Toolkit.Locomotion.Gravity;
using UnityEngine.XR.Interaction.Toolkit.Samples.StarterAssets;
using UnityEngine.XR.Interaction.Toolkit.UI;
using static Build;

/// <summary>
/// Scene 1, the game, wired as the game wires it. World layout (x, y, z in metres; y up, z north):
///   Terrain     0..200 x 0..200, 40 high; flat at y 2 within ~45 m of (100, 100), rising gently to
///               y 5 at the edges. Layers "herbe" (z >= 93.75) and "sable" (z < 93.75).
///   Spawn       (100, 2, 100), yaw 0 (facing +z); the desktop player and the XROrigin stand there.
///   Trees       Chêne (m_Arbres 0, mesh detector 1.2 x 6 x 1.2): (98, 102) [turn 315 0 from spawn],
///               (70, 150), (150, 120). Pin (m_Arbres 1, capsule detector r 0.5): (102, 98)
///               [turn 135 0], (50, 50), (130, 170). Prefab_Ribanbelle: (120, 130).
///   Drawings    dessinsContainer/dessin0 "Lucie" (recording 65 s) (100, 3.5, 110) [walk 0 1 3];
///               dessin1 "Hugo" (60, 60); dessin2 "Chloé" (140, 140); dessin3 "Nathan" (40, 100).
///               Their triggers (radius 0.25) sit 0.5 m below, at ground + 1.
///   Sculptures  sculpture0 "La Vigie" (115, 2, 100) [walk 1 0 3], trigger radius 3, activateObjects
///               turning on its child "lumiere"; sculpture1 "Le Phare" (140, 60); sculpture2
///               "L'Envol" (60, 140). Each has a solid 1 x 2 x 1 "socle".
///   Surfaces    ponton (SurfaceType "bois") x 85..91, z 98.5..101.5; dalles (mesh, _BaseMap
///               "pierre") x 78..84, z 98.5..101.5 [walk -1 0]. Terrain: "herbe" / "sable".
///   Water       eau (WaterTrigger) x 85..115, z 76..88, y 1..4 [walk 0 -1]: z 82..88 on sand
///               ("splash"), z 76..82 over eauProfonde (SurfaceType "nage").
///   caisse      rigidbody 1 m box at (105, 2.5, 105), layer Default (pushLayers) [turn 45 0, walk 0 1].
///   Gallery     galerieIxrilix around (160, 40); ixrilixTeleporter trigger at (150, 50).
///   Cinematics  (GameSceneCinematics.cs) accueil: activateObjects box 6 x 6 round the spawn (the player
///               starts inside) turning on "lanterneAccueil"; deadZone (DeadZone) x 91..95, z 91..95
///               [walk -1 -1 2]; declencheurCinematique x 110.5..113.5, z 104.5..107.5 [walk 2 1 3] plays
///               sculptureGuetteur (124, 112)'s cinematic, which leaves the player near (123, 106) inside
///               stopCounterZone (StopCounter) x 116..126, z 104..112.
///   Sound map   sea (green) z < 60, waves (red) z 60..90, forest (blue) x < 90 and z >= 90.
///   Ambience    (GameSceneAmbience.cs; straight walks from the spawn) plante (93.8, 123.2) [turn 345 0,
///               walk 0 1 6]: zonePousse r 8, proximitePlante r 6, reinitialiseurPlante box 3 at (92.6, 127.5);
///               nuageArbre trigger r 6 (110.3, 128.2) [turn 20 0]; on one line [turn 110 0], no colliders:
///               portail (122.6, 91.8), plays within 16 m at quality 1, then sourceSpeciale (133.8, 87.7),
///               heard within 10 m; sons (volumeControl) at the spawn; in galerieIxrilix zoneGalerie
///               (layer Ignore Raycast) x 148..172, z 28..46; outside it ambianceGalerie (triggerIntoGallery).
/// </summary>
public static partial class GameScene
{
    public const float Ground = 2f;
    public static readonly Vector3 Spawn = new Vector3(100, Ground, 100);
    const float Size = 200, Height = 40;
    const int HeightRes = 33, AlphaRes = 32;

    public static void Build(bool vr)
    {
        var gm = Obj("GameManager", null, typeof(GameManager), typeof(MiniMap)).GetComponent<GameManager>();
        gm.isVR = vr;
        gm.distance = 4;
        gm.eventSystem = Obj("EventSystem", null, typeof(EventSystem), typeof(XRUIInputModule));

        Terrain terrain = BuildTerrain(gm);
        BuildPlayer(gm, terrain);
        BuildXR(gm, vr);
        BuildUi(gm);
        BuildWorld(gm, terrain);
        Obj("cheatCodes", null, typeof(cheatCodes)).GetComponent<cheatCodes>().GM = gm;
        AddCinematics(gm, vr);
        AddAmbience(gm, vr);
        AddControls(gm, vr);
        AddDebug(gm, vr);
        AddVr(gm, vr);
    }

    // The parts of the scene that the later jobs need, each in its own file.
    static partial void AddCinematics(GameManager gm, bool vr);
    static partial void AddAmbience(GameManager gm, bool vr);
    static partial void AddControls(GameManager gm, bool vr);
    static partial void AddDebug(GameManager gm, bool vr);
    static partial void AddVr(GameManager gm, bool vr);

    /// <summary>Flat at Ground near the centre, rising smoothly by 3 m towards the edges.</summary>
    static float Relief(float x, float z)
    {
        float d = Mathf.Sqrt((x - 100) * (x - 100) + (z - 100) * (z - 100));
        float t = Mathf.Clamp01((d - 45f) / 55f);
        return Ground + 3f * t * t * (3f - 2f * t);
    }

    static TerrainData data;
    static Vector3 OnGround(float x, float z, float up = 0)
        => new Vector3(x, data.GetInterpolatedHeight(x / Size, z / Size) + up, z);

    static Terrain BuildTerrain(GameManager gm)
    {
        data = new TerrainData { name = "TerrainData" };
        data.heightmapResolution = HeightRes;
        data.size = new Vector3(Size, Height, Size);
        var heights = new float[HeightRes, HeightRes];
        for (int z = 0; z < HeightRes; z++)
            for (int x = 0; x < HeightRes; x++)
                heights[z, x] = Relief(x * Size / (HeightRes - 1), z * Size / (HeightRes - 1)) / Height;
        data.SetHeights(0, 0, heights);

        herbe = Texture("herbe");
        sable = Texture("sable");
        data.terrainLayers = new[]
        {
            new TerrainLayer { name = "herbe", diffuseTexture = herbe },
            new TerrainLayer { name = "sable", diffuseTexture = sable },
        };
        data.alphamapResolution = AlphaRes;
        var alpha = new float[AlphaRes, AlphaRes, 2];
        for (int z = 0; z < AlphaRes; z++)
            for (int x = 0; x < AlphaRes; x++)
            {
                bool sand = (z + 0.5f) * Size / AlphaRes < 92f;
                alpha[z, x, 0] = sand ? 0 : 1;
                alpha[z, x, 1] = sand ? 1 : 0;
            }
        data.SetAlphamaps(0, 0, alpha);

        GameObject chene = ChenePrefab(), pin = PinPrefab(), ribanbelle = RibanbellePrefab();
        data.treePrototypes = new[]
        {
            new TreePrototype { prefab = chene },
            new TreePrototype { prefab = pin },
            new TreePrototype { prefab = ribanbelle },
        };
        var trees = new List<TreeInstance>();
        void Tree(int prototype, float x, float z) => trees.Add(new TreeInstance
        {
            prototypeIndex = prototype,
            position = new Vector3(x / Size, data.GetInterpolatedHeight(x / Size, z / Size) / Height, z / Size),
            widthScale = 1, heightScale = 1, rotation = 0,
        });
        Tree(0, 98, 102); Tree(1, 102, 98);
        Tree(0, 70, 150); Tree(1, 50, 50);
        Tree(0, 150, 120); Tree(1, 130, 170);
        Tree(2, 120, 130);
        data.treeInstances = trees.ToArray();

        GameObject go = Obj("Terrain", null, typeof(Terrain), typeof(TerrainCollider));
        go.layer = LayerMask.NameToLayer("Terrain");
        var terrain = go.GetComponent<Terrain>();
        terrain.terrainData = data;
        go.GetComponent<TerrainCollider>().terrainData = data;
        gm.terrain = terrain;

        gm.m_Arbres = new[]
        {
            new GameManager.listTrees
            {
                arbre = chene, name = "Chêne", author = "Jules", miniature = Sprite("miniature_chene"),
                dessin = Sprite("dessin_chene"), scaleIntoVisualizer = 0.25f, translateIntoVisualizer = -0.75f,
            },
            new GameManager.listTrees
            {
                arbre = pin, name = "Pin sylvestre", author = "Emma", miniature = Sprite("miniature_pin"),
                dessin = Sprite("dessin_pin"), scaleIntoVisualizer = 0.2f, translateIntoVisualizer = -0.6f,
            },
        };

        // The generic detector for trees without a mesh collider: a capsule 8 m tall once scaled.
        GameObject detector = Engine.Prefab(Obj("treeDetector", null, typeof(CapsuleCollider)));
        var capsule = detector.GetComponent<CapsuleCollider>();
        capsule.radius = 0.5f;
        capsule.height = 2f;
        detector.transform.localScale = new Vector3(1, 4, 1);
        gm.treeDetector = detector;
        return terrain;
    }

    static Texture2D herbe, sable, pierre;

    /// <summary>A tree whose LOD0 child has a MeshCollider (copied as the detector) and a LODGroup.</summary>
    static GameObject ChenePrefab()
    {
        GameObject root = Engine.Prefab(Obj("Prefab_Chene", null, typeof(LODGroup)));
        Mesh trunk = BoxMesh("chene_lod0", new Vector3(1.2f, 6, 1.2f), new Vector3(0, 3, 0));
        GameObject lod0 = Obj("Chene_LOD0", root.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
        lod0.GetComponent<MeshFilter>().sharedMesh = trunk;
        lod0.GetComponent<MeshCollider>().sharedMesh = trunk;
        lod0.GetComponent<MeshRenderer>().sharedMaterial = Mat("chene", Texture("ecorce_chene"));
        GameObject lod1 = Obj("Chene_LOD1", root.transform, typeof(MeshFilter), typeof(MeshRenderer));
        lod1.GetComponent<MeshFilter>().sharedMesh = BoxMesh("chene_lod1", new Vector3(1.2f, 6, 1.2f), new Vector3(0, 3, 0));
        lod1.GetComponent<MeshRenderer>().sharedMaterial = Mat("chene_lod1");
        root.GetComponent<LODGroup>().SetLODs(new[]
        {
            new LOD(0.4f, new Renderer[] { lod0.GetComponent<MeshRenderer>() }),
            new LOD(0.05f, new Renderer[] { lod1.GetComponent<MeshRenderer>() }),
        });
        return root;
    }

    /// <summary>A tree with a renderer only: it gets the capsule detector.</summary>
    static GameObject PinPrefab()
    {
        GameObject root = Engine.Prefab(Obj("Prefab_Pin", null));
        GameObject mesh = Obj("Pin_Mesh", root.transform, typeof(MeshFilter), typeof(MeshRenderer));
        mesh.GetComponent<MeshFilter>().sharedMesh = BoxMesh("pin", new Vector3(1, 8, 1), new Vector3(0, 4, 0));
        mesh.GetComponent<MeshRenderer>().sharedMaterial = Mat("pin", Texture("ecorce_pin"));
        return root;
    }

    static GameObject RibanbellePrefab()
    {
        GameObject root = Engine.Prefab(Obj("Prefab_Ribanbelle", null));
        GameObject mesh = Obj("Ribanbelle_Mesh", root.transform, typeof(MeshFilter), typeof(MeshRenderer));
        mesh.GetComponent<MeshFilter>().sharedMesh = BoxMesh("ribanbelle", new Vector3(3, 2, 0.2f), new Vector3(0, 1, 0));
        mesh.GetComponent<MeshRenderer>().sharedMaterial = Mat("ribanbelle");
        return root;
    }

    /// <summary>The desktop player (StarterAssets' PlayerCapsule) and its virtual camera, under playerScreen.</summary>
    static void BuildPlayer(GameManager gm, Terrain terrain)
    {
        GameObject playerScreen = Obj("playerScreen", null);
        gm.playerScreen = playerScreen;
        GameObject player = Obj("PlayerCapsule", playerScreen.transform, typeof(CharacterController),
            typeof(StarterAssetsInputs), typeof(FirstPersonController), typeof(groundController), typeof(BasicRigidBodyPush));
        player.layer = LayerMask.NameToLayer("Player");
        player.tag = "Player";
        player.transform.position = Spawn;
        var cc = player.GetComponent<CharacterController>();
        cc.height = 1.8f;
        cc.radius = 0.5f;
        cc.center = new Vector3(0, 0.9f, 0);

        GameObject cameraRoot = Obj("PlayerCameraRoot", player.transform);
        cameraRoot.transform.localPosition = new Vector3(0, 1.375f, 0);
        GameObject camera = Obj("MainCamera", cameraRoot.transform, typeof(Camera), typeof(AudioListener));
        camera.tag = "MainCamera";
        gm.cameraStd = camera.GetComponent<Camera>();

        var fps = player.GetComponent<FirstPersonController>();
        fps.CinemachineCameraTarget = cameraRoot;
        fps.GroundLayers = LayerMask.GetMask("Default", "Terrain");

        var ground = player.GetComponent<groundController>();
        ground.GM = gm;
        ground.footstepDistance = 2f;
        pierre = Texture("pierre");
        ground.footstepList = new List<groundController.TextureFootstepList>
        {
            Steps("herbe", new[] { herbe }),
            Steps("sable", new[] { sable }),
            Steps("bois", null),
            Steps("pierre", new[] { pierre }),
            Steps("splash", null),
            Steps("nage", null),
        };

        var push = player.GetComponent<BasicRigidBodyPush>();
        push.pushLayers = LayerMask.GetMask("Default");
        push.canPush = true;

        var vcam = Obj("PlayerFollowCamera", playerScreen.transform, typeof(CinemachineVirtualCamera)).GetComponent<CinemachineVirtualCamera>();
        vcam.Follow = cameraRoot.transform;
        vcam.m_Lens.FarClipPlane = 1000f;

        // The on-screen controls live here; they are the mobile issue's.
        gm.UiMobile = Canvas("UiMobile", playerScreen.transform).gameObject;

        MiniMap map = gm.GetComponent<MiniMap>();
        map.player = player.transform;
    }

    static groundController.TextureFootstepList Steps(string name, Texture2D[] textures) => new groundController.TextureFootstepList
    {
        name = name,
        textures = textures,
        footstepSounds = new[] { Clip("pas_" + name + "_1", 0.4f), Clip("pas_" + name + "_2", 0.4f) },
        footstepJump = Clip("saut_" + name, 0.5f),
        footstepGround = Clip("reception_" + name, 0.5f),
    };

    /// <summary>
    /// The XR rig: inactive outside VR, as Init leaves it, but present, since GameManager.OnEnable
    /// reads the interactors and the actions. Its XROrigin stands at the spawn, which Start reads as
    /// the starting point in VR.
    /// </summary>
    static void BuildXR(GameManager gm, bool vr)
    {
        GameObject playerVR = Obj("playerVR", null);
        playerVR.SetActive(vr);
        gm.playerVR = playerVR;
        GameObject origin = Obj("XROrigin", playerVR.transform, typeof(XROrigin), typeof(CharacterController));
        origin.layer = LayerMask.NameToLayer("Player");
        origin.transform.position = Spawn;
        origin.GetComponent<CharacterController>().center = new Vector3(0, 1, 0);
        gm.XROrigin = origin;
        GameObject offset = Obj("Camera Offset", origin.transform);
        GameObject camera = Obj("cameraXR", offset.transform, typeof(Camera), typeof(TrackedPoseDriver), typeof(AudioListener));
        camera.tag = "MainCamera";
        var xr = origin.GetComponent<XROrigin>();
        xr.Camera = camera.GetComponent<Camera>();
        xr.CameraFloorOffsetObject = offset;
        gm.cameraXR = camera.GetComponent<Camera>();
        gm.GetComponent<MiniMap>().playerXR = origin.transform;

        XRBaseInteractor Controller(string name)
        {
            GameObject c = Obj(name, offset.transform, typeof(ControllerInputActionManager));
            c.layer = LayerMask.NameToLayer("XR Controller");
            GameObject ray = Obj(name + " Ray", c.transform, typeof(XRRayInteractor));
            ray.layer = c.layer;
            return ray.GetComponent<XRRayInteractor>();
        }
        gm.interactorLeft = Controller("Left Controller");
        gm.interactorRight = Controller("Right Controller");
        Obj("Gravity", origin.transform, typeof(GravityProvider));

        Canvas loaderXR = Canvas("loaderXR", camera.transform);
        loaderXR.renderMode = RenderMode.WorldSpace;
        loaderXR.transform.localPosition = new Vector3(0, 0, 1);
        loaderXR.transform.localScale = Vector3.one * 0.001f;
        Slider("sliderLoaderXR", loaderXR.transform, 100).value = 90;
        gm.loaderXR = loaderXR.gameObject;

        gm.interactionLayerMask = 1;
        typeof(GameManager).GetField("treeLayerMask", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(gm, (LayerMask)LayerMask.GetMask("TreeInfo"));
        InputActionReference Action(string name) => InputActionReference.Create(new InputAction(name));
        gm.triggerSelectRight = Action("triggerSelectRight");
        gm.triggerSelectLeft = Action("triggerSelectLeft");
        gm.triggerMenu = Action("triggerMenu");
        gm.buttonA = Action("buttonA");
        gm.buttonB = Action("buttonB");
        gm.buttonX = Action("buttonX");
        gm.buttonY = Action("buttonY");
        gm.buttonMenu = Action("buttonMenu");
    }

    /// <summary>Sculptures, drawings, water, surfaces, the pushable box and the gallery.</summary>
    static void BuildWorld(GameManager gm, Terrain terrain)
    {
        GameObject sculptures = Obj("sculptures", null);
        GameManager.listSculpt Sculpture(int i, string name, string author, float x, float z)
        {
            GameObject s = Obj("sculpture" + i, sculptures.transform, typeof(SphereCollider));
            s.transform.position = OnGround(x, z);
            var trigger = s.GetComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = 3f;
            trigger.center = new Vector3(0, 1, 0);
            GameObject socle = Obj("socle", s.transform, typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer));
            socle.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
            socle.GetComponent<BoxCollider>().center = new Vector3(0, 1, 0);
            socle.GetComponent<MeshFilter>().sharedMesh = BoxMesh("socle", new Vector3(1, 2, 1), new Vector3(0, 1, 0));
            socle.GetComponent<MeshRenderer>().sharedMaterial = Mat("sculpture" + i);
            return new GameManager.listSculpt
            {
                sculpture = s, name = name, author = author, miniature = Sprite("miniature_sculpture" + i),
                activateObjects = new activateObjects[0],
            };
        }
        GameManager.listSculpt vigie = Sculpture(0, "La Vigie", "Camille", 115, 100);
        GameObject lumiere = Obj("lumiere", vigie.sculpture.transform, typeof(Light));
        lumiere.transform.localPosition = new Vector3(0, 3, 0);
        lumiere.SetActive(false);
        var activate = vigie.sculpture.AddComponent<activateObjects>();
        activate.activateObjectOnTriggerEnter = new[] { lumiere };
        vigie.activateObjects = new[] { activate };
        gm.m_Sculptures = new[]
        {
            vigie,
            Sculpture(1, "Le Phare", "Inès", 140, 60),
            Sculpture(2, "L'Envol", "Malo", 60, 140),
        };

        // Drawings: each DessinInfo gets its trigger (a copy of dessinTrigger) and sphere from Init.
        GameObject container = Obj("dessinsContainer", null);
        gm.dessinsContainer = container;
        void Dessin(int i, string author, float x, float z, AudioClip recording = null)
        {
            GameObject d = Obj("dessin" + i, container.transform, typeof(DessinInfo));
            d.transform.position = OnGround(x, z, 1.5f);
            var info = d.GetComponent<DessinInfo>();
            info.nomEnfant = author;
            string key = author.ToLowerInvariant();
            (int w, int h) = i == 3 ? (96, 64) : (64, 96); // Nathan's is landscape
            info.dessin = Sprite("dessin_" + key, w, h);
            info.dessinHD = Sprite("dessin_" + key + "_hd", w * 4, h * 4);
            info.enregistrementAudio = recording;
        }
        Dessin(0, "Lucie", 100, 110, Clip("enregistrement_lucie", 65f));
        Dessin(1, "Hugo", 60, 60);
        Dessin(2, "Chloé", 140, 140);
        Dessin(3, "Nathan", 40, 100);

        GameObject trigger = Engine.Prefab(Obj("dessinTrigger", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(SpriteLODController)));
        trigger.GetComponent<MeshFilter>().sharedMesh = QuadMesh("dessin_quad");
        trigger.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Shader Graphs/SpriteLOD")) { name = "dessin" };
        var lod = trigger.GetComponent<SpriteLODController>();
        lod.shadow = new Material(Shader.Find("Universal Render Pipeline/Unlit")) { name = "ombre_dessin" };
        lod.rotationSpeed = 20f;
        gm.dessinTrigger = trigger;

        // Water: a trigger telling the player's groundController, over sand (splash) and a deep part (nage).
        GameObject water = Obj("eau", null, typeof(BoxCollider), typeof(WaterTrigger));
        water.layer = LayerMask.NameToLayer("Water");
        water.transform.position = new Vector3(100, Ground + 0.5f, 82);
        var waterBox = water.GetComponent<BoxCollider>();
        waterBox.isTrigger = true;
        waterBox.size = new Vector3(30, 3, 12);
        water.GetComponent<WaterTrigger>().GC = gm.playerScreen.GetComponentInChildren<groundController>();
        GameObject deep = Obj("eauProfonde", water.transform, typeof(BoxCollider), typeof(SurfaceType));
        deep.layer = water.layer;
        deep.transform.position = new Vector3(100, Ground, 79);
        var deepBox = deep.GetComponent<BoxCollider>();
        deepBox.isTrigger = true;
        deepBox.size = new Vector3(30, 0.1f, 6);
        deep.GetComponent<SurfaceType>().surfaceName = "nage";

        // Surfaces west of the spawn: planks named by SurfaceType, then a slab known by its texture.
        GameObject ponton = Obj("ponton", null, typeof(BoxCollider), typeof(SurfaceType), typeof(MeshFilter), typeof(MeshRenderer));
        ponton.transform.position = new Vector3(88, Ground - 0.04f, 100);
        ponton.GetComponent<BoxCollider>().size = new Vector3(6, 0.12f, 3);
        ponton.GetComponent<SurfaceType>().surfaceName = "bois";
        ponton.GetComponent<MeshFilter>().sharedMesh = BoxMesh("planches", new Vector3(6, 0.12f, 3), Vector3.zero);
        ponton.GetComponent<MeshRenderer>().sharedMaterial = Mat("planches", Texture("planches"));
        GameObject dalles = Obj("dalles", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
        dalles.transform.position = new Vector3(81, Ground - 0.04f, 100);
        Mesh slab = BoxMesh("dalles", new Vector3(6, 0.12f, 3), Vector3.zero);
        dalles.GetComponent<MeshFilter>().sharedMesh = slab;
        dalles.GetComponent<MeshCollider>().sharedMesh = slab;
        dalles.GetComponent<MeshRenderer>().sharedMaterial = Mat("dalles", pierre);

        GameObject box = Obj("caisse", null, typeof(BoxCollider), typeof(Rigidbody), typeof(MeshFilter), typeof(MeshRenderer));
        box.transform.position = new Vector3(105, Ground + 0.5f, 105);
        box.GetComponent<MeshFilter>().sharedMesh = BoxMesh("caisse", Vector3.one, Vector3.zero);
        box.GetComponent<MeshRenderer>().sharedMaterial = Mat("caisse", Texture("bois_caisse"));
        box.GetComponent<Rigidbody>().mass = 1f;

        BuildGallery(gm);
        BuildMiniMap(gm);
    }

    /// <summary>The end-game gallery, its rig (XROrigin and the cinematic camera) and its teleporter trigger.</summary>
    static void BuildGallery(GameManager gm)
    {
        GameObject galerie = Obj("galerieIxrilix", null);
        galerie.transform.position = OnGround(160, 40);
        gm.galerieIxrilix = galerie;
        GameObject origin = Obj("XROriginGalerie", galerie.transform, typeof(XROrigin));
        origin.transform.position = OnGround(150, 30);
        GameObject offset = Obj("Camera Offset", origin.transform);
        GameObject camera = Obj("cameraCinematique", offset.transform, typeof(Camera), typeof(TrackedPoseDriver));
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 1.6f, 0);
        camera.transform.rotation = Quaternion.Euler(0, 45, 0);
        origin.GetComponent<XROrigin>().Camera = camera.GetComponent<Camera>();
        origin.GetComponent<XROrigin>().CameraFloorOffsetObject = offset;
        gm.cameraCinematique = camera;

        GameObject ixrilix = Obj("ixrilix", galerie.transform, typeof(MeshFilter), typeof(MeshRenderer));
        ixrilix.transform.position = OnGround(165, 35);
        ixrilix.GetComponent<MeshFilter>().sharedMesh = BoxMesh("ixrilix", new Vector3(2, 4, 2), new Vector3(0, 2, 0));
        ixrilix.GetComponent<MeshRenderer>().sharedMaterial = Mat("ixrilix");
        gm.ixrilixAnim = Anim(ixrilix, ("ixrilix_show", 6f));
        GameObject lookAt = Obj("lookAtCinematique", ixrilix.transform);
        lookAt.transform.localPosition = new Vector3(0, 2, 0);
        gm.lookAtCinematique = lookAt;

        GameObject teleporter = Obj("ixrilixTeleporter", galerie.transform, typeof(BoxCollider), typeof(IxrilixTeleporter));
        teleporter.transform.position = OnGround(150, 50, 1.5f);
        teleporter.GetComponent<BoxCollider>().isTrigger = true;
        teleporter.GetComponent<BoxCollider>().size = new Vector3(6, 3, 6);
    }

    /// <summary>MiniMap on the GameManager: the terrain's extent, a 128 fog map and the sound zones.</summary>
    static void BuildMiniMap(GameManager gm)
    {
        MiniMap map = gm.GetComponent<MiniMap>();
        map.mapResolution = MiniMap.MapResolution._128;
        map.worldMin = new Vector2(0, 0);
        map.worldMax = new Vector2(Size, Size);
        const int n = 40;
        var sound = new Texture2D(n, n) { name = "soundMap" };
        for (int y = 0; y < n; y++)
            for (int x = 0; x < n; x++)
            {
                float u = (x + 0.5f) / n, v = (y + 0.5f) / n;
                Color c = v < 0.3f ? Color.green : v < 0.45f ? Color.red : u < 0.45f ? Color.blue : Color.black;
                sound.SetPixel(x, y, c);
            }
        sound.Apply();
        map.soundMap = sound;
        map.seaSound = Clip("mer", 12f);
        map.wavesSound = Clip("vagues", 9f);
        map.forestSound = Clip("foret", 15f);
        map.seaVolume = map.wavesVolume = map.forestVolume = 1f;
    }

    // ---- placeholder art ----

    static Material Mat(string name, Texture2D baseMap = null)
    {
        var m = new Material(Shader.Find("Universal Render Pipeline/Lit")) { name = name };
        if (baseMap != null) m.SetTexture("_BaseMap", baseMap);
        return m;
    }

    /// <summary>A placeholder mesh: only its bounds matter (mesh colliders use them).</summary>
    static Mesh BoxMesh(string name, Vector3 size, Vector3 center) => new Mesh { name = name, bounds = new Bounds(center, size) };

    static Mesh QuadMesh(string name) => BoxMesh(name, new Vector3(1, 1, 0), Vector3.zero);

    /// <summary>A legacy Animation holding named clips of the given lengths, not playing.</summary>
    static Animation Anim(GameObject go, params (string name, float length)[] clips)
    {
        var anim = go.AddComponent<Animation>();
        anim.playAutomatically = false;
        foreach (var (name, length) in clips)
        {
            var clip = new AnimationClip { name = name, legacy = true };
            clip.length = length;
            anim.AddClip(clip, name);
        }
        return anim;
    }
}
