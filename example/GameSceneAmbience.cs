using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.Video;
using static Build;

/// <summary>
/// Ambience and set pieces (G16, G17): the growing plant, the sound sources, the special source with
/// its fog, the portal, the cloud tree and the gallery's ambience. Places are given as a yaw and a
/// distance from the spawn, so that a `turn` and a straight `walk` reach each without crossing the others.
/// </summary>
public static partial class GameScene
{
    /// <summary>The ground point d m from the spawn along yaw (degrees, 0 = +z, 90 = +x), raised by up.</summary>
    static Vector3 Along(float yaw, float d, float up = 0)
        => OnGround(Spawn.x + d * Mathf.Sin(yaw * Mathf.Deg2Rad), Spawn.z + d * Mathf.Cos(yaw * Mathf.Deg2Rad), up);

    static T TriggerOf<T>(GameObject go) where T : Collider
    {
        var c = go.GetComponent<T>();
        c.isTrigger = true;
        return c;
    }

    static AudioSource SourceOf(GameObject go, AudioClip clip, bool loop = true)
    {
        var s = go.GetComponent<AudioSource>();
        s.clip = clip;
        s.loop = loop;
        s.playOnAwake = loop;
        return s;
    }

    static partial void AddAmbience(GameManager gm, bool vr)
    {
        // Render settings are the scene's: fresh each load, with the skybox tint fogController reads.
        var sky = new Material(Shader.Find("Skybox/Panoramic")) { name = "ciel" };
        sky.SetColor("_Tint", new Color(0.5f, 0.5f, 0.5f, 1f));
        RenderSettings.skybox = sky;
        RenderSettings.fogColor = new Color(0.75f, 0.8f, 0.85f, 1f);
        BuildPlant(gm);
        BuildSounds(gm);
        BuildPortal(gm);
        BuildCloudTree(gm);
        BuildGalleryAmbience(gm);
    }

    /// <summary>
    /// G16 at yaw 345, 24 m: zonePousse (r 8) raises planteComplete; proximitePlante (r 6) drives the
    /// flower's "Eclosion" state, the 2D plant and the fog; at 70 % it restarts the charge, shakes the
    /// ground and lights the glow, below it puts the glow out. reinitialiseurPlante sits 4.5 m past the plant.
    /// </summary>
    static void BuildPlant(GameManager gm)
    {
        const float yaw = 345;
        Vector3 c = Along(yaw, 24);
        Transform root = Obj("plante", null).transform;
        root.position = c;

        GameObject complete = Obj("planteComplete", root);
        GameObject fleur = Obj("fleur", complete.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(Animator));
        fleur.GetComponent<MeshFilter>().sharedMesh = BoxMesh("fleur", new Vector3(1, 3, 1), new Vector3(0, 1.5f, 0));
        fleur.GetComponent<MeshRenderer>().sharedMaterial = Mat("fleur");
        var animator = fleur.GetComponent<Animator>();
        animator.AddState("Eclosion", 2f);
        GameObject lueur = Obj("lueurPlante", complete.transform, typeof(Light));
        lueur.transform.localPosition = new Vector3(0, 3, 0);
        lueur.SetActive(false);

        GameObject zoneGo = Obj("zonePousse", root, typeof(SphereCollider), typeof(ZoneDePousse));
        TriggerOf<SphereCollider>(zoneGo).radius = 8;
        zoneGo.GetComponent<SphereCollider>().center = Vector3.up;
        var zone = zoneGo.GetComponent<ZoneDePousse>();
        zone.GM = gm;
        zone.planteComplete = complete.transform;

        GameObject seisme = Obj("seisme", root, typeof(AudioSource), typeof(Earthquake));
        seisme.GetComponent<Earthquake>().erathQuakeAudio = SourceOf(seisme, Clip("seisme", 3f), false);

        GameObject prox = Obj("proximitePlante", root, typeof(SphereCollider), typeof(AnimationParProximite), typeof(fogController));
        TriggerOf<SphereCollider>(prox).radius = 6;
        prox.GetComponent<SphereCollider>().center = Vector3.up;
        var fog = prox.GetComponent<fogController>();
        fog.GM = gm;
        fog.newFogColor = new Color(0.85f, 0.7f, 0.95f, 1f);
        fog.newFogStart = 1;
        fog.newFogEnd = 25;

        // The 2D plant: its frames follow the progression past the threshold; the charge runs on each enable.
        GameObject p2d = Obj("plante2D", prox.transform, typeof(SpriteRenderer), typeof(Anim2D), typeof(SpriteChargeCamera));
        p2d.transform.localPosition = new Vector3(0, 2, 0);
        var anim2D = p2d.GetComponent<Anim2D>();
        anim2D.GM = gm;
        anim2D.spriteRenderer = p2d.GetComponent<SpriteRenderer>();
        anim2D.images = new Sprite[6];
        for (int i = 0; i < 6; i++) anim2D.images[i] = Sprite("plante_" + i);
        var charge = p2d.GetComponent<SpriteChargeCamera>();
        charge.GM = gm;
        charge.delaiAvantRetour = 0.5f;

        var anim = prox.GetComponent<AnimationParProximite>();
        anim.GM = gm;
        anim.objetAnime = fleur;
        anim.animator = animator;
        anim.nomEtatAnimation = "Eclosion";
        anim.animation2D = anim2D;
        anim.evenementAuSeuil = new UnityEvent();
        anim.evenementAuSeuil.AddPersistentListener(charge, "set_enabled", false);
        anim.evenementAuSeuil.AddPersistentListener(charge, "set_enabled", true);
        anim.evenementAuSeuil.AddPersistentListener(seisme.GetComponent<Earthquake>(), "playEarthquake");
        anim.evenementAuSeuil.AddPersistentListener(lueur, "SetActive", true);
        anim.evenementSousLeSeuil = new UnityEvent();
        anim.evenementSousLeSeuil.AddPersistentListener(lueur, "SetActive", false);

        var declencheur = Obj("declencheurChargePlante", root, typeof(DeclencheurChargePlante)).GetComponent<DeclencheurChargePlante>();
        declencheur.zoneDePousse = zone;
        declencheur.animParProximite = anim;
        declencheur.animdeuxdee = anim2D;
        declencheur.spriteCharge = charge;

        GameObject reset = Obj("reinitialiseurPlante", root, typeof(BoxCollider), typeof(ReinitialiseurGlobal));
        reset.transform.position = Along(yaw, 28.5f, 1.5f);
        TriggerOf<BoxCollider>(reset).size = new Vector3(3, 3, 3);
        var global = reset.GetComponent<ReinitialiseurGlobal>();
        global.plante = p2d;
        global.triggerProximite = prox;
        global.triggerInterne = zoneGo;
    }

    /// <summary>One looping source per category at the spawn (no collider), and the special source at yaw 110, 36 m, past the portal.</summary>
    static void BuildSounds(GameManager gm)
    {
        Transform sons = Obj("sons", null).transform;
        sons.position = Spawn;
        void Sound(string name, SoundList type)
        {
            GameObject go = Obj(name, sons, typeof(AudioSource), typeof(volumeControl));
            SourceOf(go, Clip(name, 20f));
            go.GetComponent<volumeControl>().soundType = type;
        }
        Sound("ambianceVent", SoundList.Ambiant);
        Sound("fxFontaine", SoundList.Fx);
        Sound("clipConte", SoundList.Clips);

        // Full within 3 m, none past 10 m; it dims the other ambiences and brings its own fog.
        GameObject special = Obj("sourceSpeciale", null, typeof(AudioSource), typeof(specialVolume), typeof(fogController), typeof(attachVolumeToFog));
        special.transform.position = Along(110, 36);
        AudioSource s = SourceOf(special, Clip("cascade", 20f));
        s.spatialBlend = 1;
        s.rolloffMode = AudioRolloffMode.Custom;
        s.maxDistance = 10;
        s.SetCustomCurve(AudioSourceCurveType.CustomRolloff, new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0.35f), new Keyframe(1, 0)));
        special.GetComponent<specialVolume>().minDistance = 3;
        var fog = special.GetComponent<fogController>();
        fog.GM = gm;
        fog.newFogColor = new Color(0.6f, 0.7f, 0.75f, 1f);
        fog.newFogEnd = 30;
    }

    /// <summary>At yaw 110, 24 m, its recto facing the spawn; the video plays within 8 m x (1 + quality level).</summary>
    static void BuildPortal(GameManager gm)
    {
        GameObject portail = Obj("portail", null, typeof(VideoPlayer), typeof(portailController));
        portail.transform.position = Along(110, 24);
        portail.transform.rotation = Quaternion.Euler(0, 290, 0);
        var vp = portail.GetComponent<VideoPlayer>();
        vp.clip = new VideoClip("portail", 300, 30);
        vp.isLooping = true;
        vp.playOnAwake = false;
        GameObject Side(string name, float yaw)
        {
            GameObject side = Obj(name, portail.transform, typeof(MeshFilter), typeof(MeshRenderer));
            side.transform.localPosition = new Vector3(0, 2, 0);
            side.transform.localRotation = Quaternion.Euler(0, yaw, 0);
            side.GetComponent<MeshFilter>().sharedMesh = BoxMesh(name, new Vector3(3, 4, 0), Vector3.zero);
            side.GetComponent<MeshRenderer>().sharedMaterial = Mat(name);
            return side;
        }
        var pc = portail.GetComponent<portailController>();
        pc.GM = gm;
        pc.distanceToPlay = 8;
        pc.elmRecto = Side("recto", 0);
        pc.elmVerso = Side("verso", 180);
        pc.portailRecto = pc.elmRecto.transform;
    }

    /// <summary>At yaw 20, 30 m: a trigger (r 6) inside which the tree shows, fading from 3 to 10 m.</summary>
    static void BuildCloudTree(GameManager gm)
    {
        GameObject nuage = Obj("nuageArbre", null, typeof(SphereCollider), typeof(transparentDistance));
        nuage.transform.position = Along(20, 30);
        TriggerOf<SphereCollider>(nuage).radius = 6;
        nuage.GetComponent<SphereCollider>().center = Vector3.up;
        GameObject tree = Obj("arbreNuage", nuage.transform, typeof(MeshFilter), typeof(MeshRenderer));
        tree.GetComponent<MeshFilter>().sharedMesh = BoxMesh("arbreNuage", new Vector3(2, 6, 2), new Vector3(0, 3, 0));
        Material mat = Mat("arbre_nuage");
        mat.SetColor("_BaseColor", Color.white);
        tree.GetComponent<MeshRenderer>().sharedMaterial = mat;
        var td = nuage.GetComponent<transparentDistance>();
        td.GM = gm;
        td.tree = tree;
        td.treeMat = mat;
    }

    /// <summary>
    /// zoneGalerie in galerieIxrilix (x 148..172, z 28..46, layer Ignore Raycast); its sound and bloom
    /// stand outside the hidden gallery, so that they start with the scene, while the player is there.
    /// </summary>
    static void BuildGalleryAmbience(GameManager gm)
    {
        GameObject zone = Obj("zoneGalerie", gm.galerieIxrilix.transform, typeof(BoxCollider));
        zone.layer = LayerMask.NameToLayer("Ignore Raycast");
        zone.transform.position = OnGround(160, 37, 3);
        TriggerOf<BoxCollider>(zone).size = new Vector3(24, 8, 18);

        GameObject amb = Obj("ambianceGalerie", null, typeof(AudioSource), typeof(Volume), typeof(triggerIntoGallery));
        amb.transform.position = OnGround(160, 37, 2);
        SourceOf(amb, Clip("galerie", 30f));
        var volume = amb.GetComponent<Volume>();
        volume.profile = new VolumeProfile { name = "galerie" };
        volume.profile.Add<Bloom>();
        var tig = amb.GetComponent<triggerIntoGallery>();
        tig.GM = gm;
        tig.volume = volume;
        tig.triggerLayer = LayerMask.GetMask("Ignore Raycast");
    }
}
