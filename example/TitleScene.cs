/*
 * Builds the title scene object by object. It makes an EventSystem with the XR UI input module and
 * an XR rig whose modality manager and Starter get the same two controllers. A world-space
 * canvasHello holds three save slots, each with its own delete button, plus the confirm box,
 * version text and a quick-start button. A second world-space canvas holds the vignette, loader
 * image and bar. Most of the wiring ends in Starter: its fields receive the objects, and the
 * buttons call its methods by name through persistent listeners.
 */
using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.XR;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit.Inputs;
using UnityEngine.XR.Interaction.Toolkit.Interactors;
using UnityEngine.XR.Interaction.Toolkit.Samples.StarterAssets;
using UnityEngine.XR.Interaction.Toolkit.UI;
using static Build;

/// <summary>Scene 0, the title: save slots, the confirm box, the loader and the XR rig, wired as the game wires them.</summary>
public static class TitleScene
{
    public static void Build(bool vr)
    {
        Obj("EventSystem", null, typeof(EventSystem), typeof(XRUIInputModule));
        GameObject rig = Obj("XR Origin", null, typeof(XROrigin), typeof(XRInputModalityManager));
        GameObject offset = Obj("Camera Offset", rig.transform);
        GameObject camera = Obj("Main Camera", offset.transform, typeof(Camera), typeof(TrackedPoseDriver), typeof(AudioListener));
        // The MainCamera tag lets Camera.main find this camera, for example in Host.Turn.
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 1.6f, 0);
        rig.GetComponent<XROrigin>().Camera = camera.GetComponent<Camera>();
        // Each controller gets a child ray named after it, such as "Left Controller Ray", which is
        // the name Host.Aim searches by side.
        GameObject Controller(string name)
        {
            GameObject c = Obj(name, offset.transform, typeof(ControllerInputActionManager));
            Obj(name + " Ray", c.transform, typeof(XRRayInteractor));
            return c;
        }
        GameObject left = Controller("Left Controller"), right = Controller("Right Controller");
        var modality = rig.GetComponent<XRInputModalityManager>();
        (modality.leftController, modality.rightController) = (left, right);

        var starter = Obj("Starter", null, typeof(Starter)).GetComponent<Starter>();
        starter.isVR = vr;
        starter.modalityManager = rig.GetComponent<XRInputModalityManager>();
        starter.objectsForVR = new[] { left, right };
        starter.cameraXR = camera;
        starter.nouvellePartie = Sprite("nouvelle_partie");
        starter.chargerPartie = Sprite("charger_partie");

        Canvas hello = Canvas("canvasHello");
        hello.renderMode = RenderMode.WorldSpace;
        starter.canvasHello = hello;
        GameObject[] slots = new GameObject[3], deletes = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject holder = Ui("SlotHolder" + (i + 1), hello.transform);
            // Slots fan out on the canvas: for i = 0, 1, 2 they sit at x -500, 0, 500 and turn
            // -20, 0, 20 degrees about y, all 200 ahead.
            holder.transform.localPosition = new Vector3(-500 + 500 * i, 0, 200);
            holder.transform.localRotation = Quaternion.Euler(0, -20 + 20 * i, 0);
            Button slot = Button("Slot" + (i + 1), holder.transform);
            Ui("Icon", slot.transform, typeof(Image));
            Text("Label", slot.transform, "");
            GameObject percent = Ui("Percent", slot.transform);
            Text("PercentLabel", percent.transform, "%");
            Slider("Progress", percent.transform, 100);
            // The listener gets the zero-based i, so Slot1 calls StartGame with 0 and Slot1Delete
            // calls ConfirmResetSlot with 0.
            slot.onClick.AddPersistentListener(starter, "StartGame", i);
            Button delete = Button("Slot" + (i + 1) + "Delete", holder.transform, "X");
            delete.onClick.AddPersistentListener(starter, "ConfirmResetSlot", i);
            slots[i] = slot.gameObject;
            deletes[i] = delete.gameObject;
        }
        (starter.Slot1, starter.Slot2, starter.Slot3) = (slots[0], slots[1], slots[2]);
        (starter.Slot1Delete, starter.Slot2Delete, starter.Slot3Delete) = (deletes[0], deletes[1], deletes[2]);

        GameObject confirmBox = Ui("confirmBox", hello.transform, typeof(Image));
        Text("confirmText", confirmBox.transform, "Supprimer cette sauvegarde ?");
        starter.confirmBox = confirmBox;
        starter.confirmButton = Button("confirmButton", confirmBox.transform, "Oui");
        Button("cancelButton", confirmBox.transform, "Non").onClick.AddPersistentListener(starter, "CancelResetSlot");

        Text("Version", hello.transform, "").gameObject.AddComponent<Version>();
        Text("TEST2", hello.transform, "").gameObject.AddComponent<TEST2>().starter = starter;
        Button quick = Button("rapidStart", hello.transform, "Démarrage rapide");
        quick.gameObject.AddComponent<rapidStart>();
        // The listener targets the rapidStart component on the button itself, which is why it is
        // added first.
        quick.onClick.AddPersistentListener(quick.GetComponent<rapidStart>(), "startGameQuick");

        Canvas loader = Canvas("canvasLoader");
        loader.renderMode = RenderMode.WorldSpace;
        GameObject vignette = Obj("Vignette", loader.transform, typeof(MeshRenderer));
        vignette.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Vignette"));
        starter.imageLoader = Ui("imageLoader", loader.transform, typeof(Image)).GetComponent<Image>();
        GameObject bar = Ui("LoaderBar", loader.transform);
        Slider("sliderLoader", bar.transform, 100);
        // Starter gets the loader's GameObject, not the Canvas component.
        starter.canvasLoader = loader.gameObject;
    }
}
