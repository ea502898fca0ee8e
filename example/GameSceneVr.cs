/*
 * Builds the VR-only parts of the game scene on objects the GameManager already holds. The XR
 * origin is tagged Player and gets a ShowXRControllerBtn that receives every key model and hint
 * canvas made below. The player object gets an XRSpawnSafety wired to the origin. Hand must run
 * before Key and Hint, because it repositions each controller and returns the transform they hang
 * under. Last, the terrain becomes a TeleportationArea and gets a GetColliderTPAuto.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit.Interactors;
using UnityEngine.XR.Interaction.Toolkit.Locomotion.Teleportation;
using static Build;

/// <summary>
/// The rest of the XR rig (G20): the action manager, the controllers' teleport interactors and hints,
/// the spawn safety, and the terrain as teleportation area with the surfaces beside it.
/// </summary>
public static partial class GameScene
{
    static partial void AddVr(GameManager gm, bool vr)
    {
        GameObject origin = gm.XROrigin;
        origin.tag = "Player";
        // The safety lives on gm.playerVR, yet its XROrigin and CharacterController are read from
        // the origin object, so a missing component there leaves the field null; it gets a safe
        // height half a unit above Ground.
        var safety = gm.playerVR.AddComponent<XRSpawnSafety>();
        safety.xrOrigin = origin.GetComponent<Unity.XR.CoreUtils.XROrigin>();
        safety.cc = origin.GetComponent<CharacterController>();
        safety.safeHeight = Ground + 0.5f;

        var hints = origin.AddComponent<ShowXRControllerBtn>();
        hints.GM = gm;
        hints.XROrigin = origin;
        hints.hoverColor = Color.yellow;
        Transform Hand(XRBaseInteractor ray, float x, InputActionReference trigger, TeleportRayOnTrigger.TriggerSide side)
        {
            // The controller is the ray interactor's parent. It is placed x to the side (0.2 for
            // the right hand, -0.2 for the left), 0.35 below and 0.3 ahead of its own parent, and
            // the new teleport ray becomes its child.
            Transform c = ray.transform.parent;
            c.localPosition = new Vector3(x, -0.35f, 0.3f);
            GameObject tp = Obj("Teleport Interactor", c, typeof(XRRayInteractor));
            tp.GetComponent<XRRayInteractor>().interactionLayers = 1 << 31; // XRI's Teleport layer: no tree
            var onTrigger = c.gameObject.AddComponent<TeleportRayOnTrigger>();
            (onTrigger.GM, onTrigger.triggerSide, onTrigger.triggerTeleport, onTrigger.teleportInteractor) = (gm, side, trigger, tp);
            return c;
        }
        Transform right = Hand(gm.interactorRight, 0.2f, gm.triggerSelectRight, TeleportRayOnTrigger.TriggerSide.TriggerRight);
        Transform left = Hand(gm.interactorLeft, -0.2f, gm.triggerSelectLeft, TeleportRayOnTrigger.TriggerSide.TriggerLeft);
        // Keys and hints are children of the controller that Hand returns, so they follow the
        // hand; the right side shows A, the left X.
        hints.btnA = Key("btnA", right);
        hints.btnOldRight = Hint("btnOldRight", right, "A : revoir l'arbre");
        hints.btnNewRight = Hint("btnNewRight", right, "A : découvrir l'arbre");
        hints.btnARight = Hint("btnARight", right, "A / gâchette : valider");
        hints.canvasTPRight = Hint("canvasTPRight", right, "Gâchette : se téléporter");
        hints.btnX = Key("btnX", left);
        hints.btnOldLeft = Hint("btnOldLeft", left, "X : revoir l'arbre");
        hints.btnNewLeft = Hint("btnNewLeft", left, "X : découvrir l'arbre");
        hints.btnALeft = Hint("btnALeft", left, "Gâchette : valider");
        hints.canvasTPLeft = Hint("canvasTPLeft", left, "Gâchette : se téléporter");

        // The terrain, the planks and the slabs are teleport targets.
        GameObject terrain = gm.terrain.gameObject;
        terrain.AddComponent<TeleportationArea>();
        // Only root objects are searched, so a ponton or dalles nested under another object is not
        // listed; with none present the list is an empty array.
        terrain.AddComponent<GetColliderTPAuto>().ListeColliders = System.Array.FindAll(terrain.scene.GetRootGameObjects(), r => r.name == "ponton" || r.name == "dalles");
    }

    /// <summary>A controller button model whose material the hints colour.</summary>
    static GameObject Key(string name, Transform controller)
    {
        GameObject key = Obj(name, controller, typeof(MeshFilter), typeof(MeshRenderer));
        key.GetComponent<MeshFilter>().sharedMesh = BoxMesh(name, Vector3.one * 0.01f, Vector3.zero);
        // Each key gets its own new Material, so colouring one key's material leaves the others
        // white.
        key.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Universal Render Pipeline/Lit")) { name = name, color = Color.white };
        return key;
    }

    /// <summary>A small world-space label beside the controller.</summary>
    static GameObject Hint(string name, Transform controller, string text)
    {
        Canvas c = Canvas(name, controller);
        c.renderMode = RenderMode.WorldSpace;
        c.transform.localPosition = new Vector3(0, 0.05f, 0.05f);
        // One canvas unit becomes 0.0005 world units, so 1000 canvas units span half a unit beside
        // the controller.
        c.transform.localScale = Vector3.one * 0.0005f;
        Text("texte", c.transform, text);
        return c.gameObject;
    }
}
