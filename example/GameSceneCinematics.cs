/*
 * Builds the start lantern zone, the two end-of-game counter zones and a one-shot sculpture
 * cinematic, each zone being a ground-standing trigger box made by CineZone. The sculpture gets a
 * winged part with its own animation, a look target and two teleport points. A
 * CinematiqueController receives lists of look actions, animations and sounds, and an animation
 * clip on the same object calls entries of those lists by index through timed events. A trigger
 * zone holding CinematiqueControllerActivation starts that clip by name and disables itself.
 */
using UnityEngine;
using static Build;

/// <summary>
/// The counter zones of the end of game (DeadZone, StopCounter), the spawn's activateObjects and a
/// sculpture cinematic: an Animation clip whose events drive its CinematiqueController.
/// </summary>
public static partial class GameScene
{
    static partial void AddCinematics(GameManager gm, bool vr)
    {
        // The player starts inside: activateObjects turns the lantern on from its Start.
        GameObject accueil = CineZone("accueil", 100, 100, new Vector3(6, 3, 6));
        GameObject lanterne = Obj("lanterneAccueil", accueil.transform, typeof(Light));
        lanterne.transform.localPosition = new Vector3(0, 2, 0);
        lanterne.SetActive(false);
        accueil.AddComponent<activateObjects>().activateObjectOnTriggerEnter = new[] { lanterne };

        CineZone("deadZone", 93, 93, new Vector3(4, 3, 4)).AddComponent<DeadZone>();
        CineZone("stopCounterZone", 121, 108, new Vector3(10, 3, 8)).AddComponent<StopCounter>().GM = gm;

        // The sculpture, its animated part, its sound point and the target of the look.
        GameObject guetteur = Obj("sculptureGuetteur", null, typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer));
        // Collider and mesh share size 1×2.5×1 and centre height 1.25, so both rise from the
        // pivot, which OnGround places.
        guetteur.transform.position = OnGround(124, 112);
        guetteur.GetComponent<BoxCollider>().size = new Vector3(1, 2.5f, 1);
        guetteur.GetComponent<BoxCollider>().center = new Vector3(0, 1.25f, 0);
        guetteur.GetComponent<MeshFilter>().sharedMesh = BoxMesh("guetteur", new Vector3(1, 2.5f, 1), new Vector3(0, 1.25f, 0));
        guetteur.GetComponent<MeshRenderer>().sharedMaterial = Mat("guetteur");
        GameObject ailes = Obj("ailes", guetteur.transform);
        ailes.transform.localPosition = new Vector3(0, 2.5f, 0);
        Animation eveil = Anim(ailes, ("guetteur_eveil", 2f));
        // Makes the wake clip the Animation's default, the one the controller's animation list
        // entry refers to.
        eveil.clip = eveil.GetClip("guetteur_eveil");
        GameObject regard = Obj("regard", guetteur.transform);
        regard.transform.localPosition = new Vector3(0, 2f, 0);
        Transform Point(string name, float x, float z)
        {
            Transform t = Obj(name, guetteur.transform).transform;
            t.position = OnGround(x, z);
            return t;
        }
        // Positions are set in world space, so the points stay on the ground whatever the
        // sculpture's pivot.
        Transform p1 = Point("pointCinematique1", 118, 106), p2 = Point("pointCinematique2", 123, 106);

        GameObject cine = Obj("cinematiqueGuetteur", guetteur.transform, typeof(CinematiqueController));
        var cc = cine.GetComponent<CinematiqueController>();
        cc.GM = gm;
        CinematiqueController.lookAtList Look(Transform to, float glide, float turn) => new CinematiqueController.lookAtList
        {
            teleportToObject = to, teleportTransition = glide,
            lookAtObject = regard.transform, lookAtTransition = turn, enableForWindows = true, enableForAndroid = true,
        };
        // Index 0 only turns to the look target; index 1 jumps to p1 and turns over 1 s; index 2
        // glides to p2 over 1 s.
        cc.listeActions = new[] { Look(null, 0, 0), Look(p1, 0, 1f), Look(p2, 1f, 0.5f) };
        cc.listeAnimations = new[] { eveil };
        cc.listeSons = new[]
        {
            new CinematiqueController.soundList { soundToPlay = Clip("cloche", 3f), objectSoundPosition = ailes.transform, soundVolume = 1f },
            new CinematiqueController.soundList { soundToPlay = Clip("souffle", 2f), soundVolume = 0.5f },
        };
        // The clip: hold and look, fade, teleport, sound and animation, glide, fade, free.
        Animation anim = Anim(cine, ("cinematique_guetteur", 5f));
        AnimationClip clip = anim.clip = anim.GetClip("cinematique_guetteur");
        void Event(float time, string function, int n = 0)
            => clip.AddEvent(new AnimationEvent { time = time, functionName = function, intParameter = n });
        // Each event's intParameter indexes a list set above: Action 0 to 2 within three actions,
        // Son 0 and 1 within two sounds, Animation 0 within one.
        Event(0f, "faderShow"); Event(0f, "Action", 0);
        Event(0.5f, "Action", 1); Event(0.5f, "faderHide");
        Event(1f, "Son", 0); Event(1f, "Animation", 0);
        Event(1.5f, "Action", 2);
        Event(3f, "Son", 1);
        Event(4f, "faderShow");
        Event(4.5f, "faderHide"); Event(4.5f, "EndAction");

        // Walking in plays it once: the trigger hides itself.
        GameObject declencheur = CineZone("declencheurCinematique", 112, 106, new Vector3(3, 3, 3));
        var activation = declencheur.AddComponent<CinematiqueControllerActivation>();
        activation.cinematiqueController = cc;
        // Must equal the clip name passed to Anim above, or the activation plays nothing.
        activation.animName = "cinematique_guetteur";
        // The trigger is in its own disable list, so after one entry it cannot start the cinematic
        // again.
        activation.objectToDisable = new[] { declencheur };
    }

    /// <summary>A trigger box standing on the ground.</summary>
    static GameObject CineZone(string name, float x, float z, Vector3 size)
    {
        GameObject go = Obj(name, null, typeof(BoxCollider));
        // Half the height goes to OnGround as its third argument, 1.5 for a box 3 high, the
        // distance from the box's centre to its base.
        go.transform.position = OnGround(x, z, size.y / 2);
        // A trigger lets the player walk through while still raising the enter events the zone
        // components rely on.
        go.GetComponent<BoxCollider>().isTrigger = true;
        go.GetComponent<BoxCollider>().size = size;
        return go;
    }
}
