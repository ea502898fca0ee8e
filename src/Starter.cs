/*
 * Drives the start menu: sets it up for flat screen or VR, picks a quality level, lists three save
 * slots with the completion percentage read from their JSON files, confirms deletions, and loads
 * scene index 1 behind a fading loader. Start locks the slots and launches LoadSlots, which fills
 * them a frame later. ConfirmResetSlot binds the confirm button to ResetSlot, which deletes the
 * file and reruns LoadSlots. StartGame stores the slot in GameSession.saveSlot before loading.
 * Update animates the loader once canvasLoader is active; otherwise it eases the menu canvas
 * toward the camera's yaw and lets Escape, Start or B cancel the confirm box.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.XR.Interaction.Toolkit.Inputs;
using System;

public class Starter : MonoBehaviour
{
    [Header("Sauvegardes")]
    public GameObject Slot1;
    public GameObject Slot1Delete;
    public GameObject Slot2;
    public GameObject Slot2Delete;
    public GameObject Slot3;
    public GameObject Slot3Delete;
    public Sprite nouvellePartie;
    public Sprite chargerPartie;

    [Header("Confirm Box")]
    public GameObject confirmBox;
    public Button confirmButton;

    [Header("Chargement")]
    public Canvas canvasHello;
    public GameObject canvasLoader;
    public Image imageLoader;
    /// <summary>
    /// Overwritten in Start with the material of canvasLoader's first child.
    /// </summary>
    public Material vignette;
    Slider sliderLoader;
    /// <summary>
    /// percentLoading is the 0 to 100 target from the scene load; displayedLoading trails it in
    /// Update.
    /// </summary>
    float percentLoading;
    float displayedLoading;

    [Header("VR/XR")]
    public bool isVR;
    [HideInInspector] public bool isMobile;
    public XRInputModalityManager modalityManager;
    public GameObject[] objectsForVR;
    public GameObject cameraXR;
    /// <summary>
    /// PlayerPrefs keys: the saved quality index, and a flag that the first-run default has been
    /// written.
    /// </summary>
    const string QUALITY_KEY = "QualityLevel";
    const string QUALITY_INIT = "QualityInitialized";

    void Start()
    {
        isMobile = false;
        if (Application.isMobilePlatform)
        {
            isMobile = true;
            // Physics steps at 30 Hz on mobile and 50 Hz elsewhere.
            Time.fixedDeltaTime = 1f / 30f;
        }
        else Time.fixedDeltaTime = 1f / 50f;

        confirmBox.SetActive(false);
        Slot1Delete.SetActive(false);
        Slot2Delete.SetActive(false);
        Slot3Delete.SetActive(false);

        if (!isVR)
        {
            // Flat-screen mode: both canvases become screen overlays, and the scaler uses the
            // current screen size as reference with matchWidthOrHeight 1, so scaling follows
            // height.
            canvasHello.renderMode = RenderMode.ScreenSpaceOverlay;
            canvasLoader.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            var scaler = canvasHello.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(Screen.width, Screen.height);
            scaler.matchWidthOrHeight = 1f;
            // Disabling the XR origin, the modality manager, the VR-only objects and the main
            // camera's TrackedPoseDriver stops headset tracking from moving the camera.
            modalityManager.gameObject.GetComponent<Unity.XR.CoreUtils.XROrigin>().enabled = false;
            modalityManager.enabled = false;
            foreach (GameObject go in objectsForVR) go.SetActive(false);
            Camera.main.GetComponent<UnityEngine.InputSystem.XR.TrackedPoseDriver>().enabled = false;
            // imageLoader starts fully transparent so Update can fade it in with the vignette.
            imageLoader.color = new Color(0, 0, 0, 0);
            Slot1.transform.parent.localPosition = new Vector3(Slot1.transform.parent.localPosition.x, Slot1.transform.parent.localPosition.y, 900f);
            Slot2.transform.parent.localPosition = new Vector3(Slot2.transform.parent.localPosition.x, Slot2.transform.parent.localPosition.y, 900f);
            Slot3.transform.parent.localPosition = new Vector3(Slot3.transform.parent.localPosition.x, Slot3.transform.parent.localPosition.y, 900f);
            Slot1.transform.parent.localRotation = Quaternion.identity;
            Slot2.transform.parent.localRotation = Quaternion.identity;
            Slot3.transform.parent.localRotation = Quaternion.identity;
        }
        else
        {
            imageLoader.gameObject.SetActive(false);
            // VR mode: imageLoader is hidden and the menu canvas is turned to the headset's
            // current yaw.
            float targetY = cameraXR.transform.localEulerAngles.y;
            canvasHello.transform.localEulerAngles = new Vector3(canvasHello.transform.localEulerAngles.x, targetY, canvasHello.transform.localEulerAngles.z);
        }

        if (isMobile)
        {
            // Mobile picks the quality level named MetaXR in VR, or Mobile otherwise, by its index
            // in QualitySettings.names; if the name is absent the level stays as it is.
            int idx = isVR ? new System.Collections.Generic.List<string>(QualitySettings.names).IndexOf("MetaXR") : new System.Collections.Generic.List<string>(QualitySettings.names).IndexOf("Mobile");
            if (idx >= 0)
                QualitySettings.SetQualityLevel(idx, true);
        }
        else if (PlayerPrefs.HasKey(QUALITY_INIT))
        {
            // Desktop reuses the stored level once the flag exists; GetInt returns 0 if only the
            // flag was saved.
            int savedQuality = PlayerPrefs.GetInt(QUALITY_KEY);
            QualitySettings.SetQualityLevel(savedQuality, true);
        }
        else
        {
            // First desktop run: level 1 is applied and saved with the flag, so later runs take
            // the branch above.
            QualitySettings.SetQualityLevel(1, true);
            PlayerPrefs.SetInt(QUALITY_KEY, 1);
            PlayerPrefs.SetInt(QUALITY_INIT, 1);
            PlayerPrefs.Save();
        }

        // Relies on the loader's child order: child 0 holds the vignette mesh, and the first child
        // of child 2 holds the slider.
        vignette = canvasLoader.transform.GetChild(0).GetComponent<MeshRenderer>().material;
        vignette.color = new Color(0, 0, 0, 0);
        sliderLoader = canvasLoader.transform.GetChild(2).GetChild(0).GetComponent<Slider>();
        sliderLoader.value = 0;
        canvasLoader.SetActive(false);

        // Until LoadSlots fills them, slots are locked and child 1, the label, reads
        // 'Chargement...' at 25% alpha; child 2, the percentage panel, is hidden.
        for (int i = 0; i < 3; i++)
        {
            GameObject slot = GetSlot(i);
            if (slot == null) continue;
            slot.GetComponent<Button>().interactable = false;
            slot.transform.GetChild(1).GetComponent<Text>().text = "Chargement...";
            slot.transform.GetChild(1).GetComponent<Text>().color = new Color(1, 1, 1, 0.25f);
            slot.transform.GetChild(2).gameObject.SetActive(false);
        }
        StartCoroutine(LoadSlots());
    }

    void Update()
    {
        if (canvasLoader.activeSelf)
        {
            // Alpha rises by deltaTime each frame, so the vignette and imageLoader reach black in
            // about one second.
            if (vignette.color.a < 1)
            {
                float a = vignette.color.a + Time.deltaTime;
                vignette.color = new Color(0, 0, 0, a);
                imageLoader.color = new Color(0, 0, 0, a);
            }

            // Each frame closes deltaTime times 5 of the gap; at 60 fps that is about 8%, so a
            // jump from 0 to 90 first shows about 7.5.
            displayedLoading = Mathf.Lerp(displayedLoading, percentLoading, Time.deltaTime * 5f);
            sliderLoader.value = displayedLoading;

            // While loading, the menu canvas and confirm box are no longer updated.
            return;
        }

        float targetY = cameraXR.transform.localEulerAngles.y;
        float currentY = canvasHello.transform.localEulerAngles.y;
        // velocityY is zero on every call, so each damping step starts from rest and depends only
        // on the current angle gap.
        float velocityY = 0;
        float smoothedY = Mathf.SmoothDampAngle(currentY, targetY, ref velocityY, 0.1f);
        canvasHello.transform.localEulerAngles = new Vector3(canvasHello.transform.localEulerAngles.x, smoothedY, canvasHello.transform.localEulerAngles.z);

        if (confirmBox.activeSelf)
        {
            // Escape on a keyboard, or Start or B on a gamepad, cancels on release.
            if ((UnityEngine.InputSystem.Keyboard.current != null && UnityEngine.InputSystem.Keyboard.current.escapeKey.wasReleasedThisFrame)
            || (UnityEngine.InputSystem.Gamepad.current != null && (UnityEngine.InputSystem.Gamepad.current.startButton.wasReleasedThisFrame || UnityEngine.InputSystem.Gamepad.current.bButton.wasReleasedThisFrame)))
            {
                CancelResetSlot();
            }
        }
    }

    /// <summary>
    /// Maps 0 to 2 to the three slot objects; any other index yields null, which callers skip.
    /// </summary>
    GameObject GetSlot(int i)
    {
        GameObject slot = null;
        switch (i)
        {
            case 0: slot = Slot1; break;
            case 1: slot = Slot2; break;
            case 2: slot = Slot3; break;
        }

        return slot;
    }

    IEnumerator LoadSlots()
    {
        Slot1Delete.SetActive(false);
        Slot2Delete.SetActive(false);
        Slot3Delete.SetActive(false);

        // Waits one frame before touching files, so the locked state set in Start is drawn first.
        yield return null;

        for (int i = 0; i < 3; i++)
        {
            GameObject slot = GetSlot(i);
            if (slot == null) continue;
            slot.GetComponent<Button>().interactable = true;

            slot.transform.GetChild(1).GetComponent<Text>().text = "Nouvelle partie";
            slot.transform.GetChild(1).GetComponent<Text>().color = Color.white;
            // Slot i is stored as save_i.json under persistentDataPath; ResetSlot builds the same
            // path.
            string path = Application.persistentDataPath + "/save_" + i + ".json";
            bool isEmpty = true;
            SaveData data = null;
            if (System.IO.File.Exists(path))
            {
                // An existing file with invalid JSON shows as a new game.
                try { data = JsonUtility.FromJson<SaveData>(System.IO.File.ReadAllText(path)); }
                catch (ArgumentException) { }
                // Only a non-null parsed result counts as a saved game, and only those slots show
                // their delete button.
                if (data != null) isEmpty = false;
            }

            if (isEmpty)
            {
                slot.GetComponent<Image>().sprite = nouvellePartie;
                slot.transform.GetChild(1).gameObject.SetActive(true);
                slot.transform.GetChild(2).gameObject.SetActive(false);
            }
            else
            {
                if (i == 0) Slot1Delete.SetActive(true);
                if (i == 1) Slot2Delete.SetActive(true);
                if (i == 2) Slot3Delete.SetActive(true);

                slot.GetComponent<Image>().sprite = chargerPartie;
                slot.transform.GetChild(1).gameObject.SetActive(false);

                GameObject pct = slot.transform.GetChild(2).gameObject;
                pct.SetActive(true);

                // Completion counts true entries in arbres and dessins plus discovered sculptures,
                // over the total length of the three arrays; null or empty arrays add nothing.
                // E.g. 3 of 4 trees, 1 of 2 drawings and 0 of 2 sculptures give 4/8 = 50.
                int foundThings = 0;
                int maxThings = 0;

                if (data.arbres != null && data.arbres.Length > 0)
                {
                    maxThings += data.arbres.Length;
                    foreach (bool d in data.arbres)
                    {
                        if (d) foundThings++;
                    }
                }

                if (data.dessins != null && data.dessins.Length > 0)
                {
                    maxThings += data.dessins.Length;
                    foreach (bool d in data.dessins)
                    {
                        if (d) foundThings++;
                    }
                }

                if (data.sculptures != null && data.sculptures.Length > 0)
                {
                    maxThings += data.sculptures.Length;
                    foreach (SculptureData sc in data.sculptures)
                    {
                        if (sc.discovered) foundThings++;
                    }
                }

                // A save with no items shows 0 instead of dividing by zero.
                float percent = (maxThings > 0) ? ((float)foundThings / maxThings) * 100f : 0;
                pct.transform.GetChild(1).GetComponent<Slider>().value = percent; // % caché/trouvé
                yield return null; // force la mise à jour du slider
            }
        }

        // Closes the confirm box only after every slot is refreshed, including after a delete.
        confirmBox.SetActive(false);

        // Gamepad focus goes to slot 1 only in flat-screen desktop mode, the same condition the
        // confirm flow uses.
        if (!isVR && !isMobile && UnityEngine.InputSystem.Gamepad.current != null)
            Slot1.GetComponent<Button>().Select();
    }

    public void ConfirmResetSlot(int slot = -1)
    {
        // The default -1 means no slot, and nothing opens.
        if (slot < 0) return;
        confirmBox.SetActive(true);
        // Clearing listeners first leaves the confirm button bound to the latest slot alone; the
        // lambda captures that slot number.
        confirmButton.onClick.RemoveAllListeners();
        confirmButton.onClick.AddListener(() => ResetSlot(slot));

        // With a gamepad on desktop, slot and delete buttons are locked and focus moves to
        // confirm, keeping navigation inside the box; CancelResetSlot and ResetSlot undo this.
        if (!isVR && !isMobile && UnityEngine.InputSystem.Gamepad.current != null)
        {
            Slot1.GetComponent<Button>().interactable = false;
            Slot2.GetComponent<Button>().interactable = false;
            Slot3.GetComponent<Button>().interactable = false;
            Slot1Delete.GetComponent<Button>().interactable = false;
            Slot2Delete.GetComponent<Button>().interactable = false;
            Slot3Delete.GetComponent<Button>().interactable = false;
            confirmButton.Select();
        }
    }

    public void CancelResetSlot()
    {
        // Unbinds the pending delete so a later confirm press cannot reach ResetSlot.
        confirmButton.onClick.RemoveAllListeners();
        confirmBox.SetActive(false);

        if (!isVR && !isMobile && UnityEngine.InputSystem.Gamepad.current != null)
        {
            Slot1.GetComponent<Button>().interactable = true;
            Slot2.GetComponent<Button>().interactable = true;
            Slot3.GetComponent<Button>().interactable = true;
            Slot1Delete.GetComponent<Button>().interactable = true;
            Slot2Delete.GetComponent<Button>().interactable = true;
            Slot3Delete.GetComponent<Button>().interactable = true;
            Slot1.GetComponent<Button>().Select();
        }
    }

    void ResetSlot(int slotId)
    {
        string path = Application.persistentDataPath + "/save_" + slotId + ".json";
        // If the file is already gone, nothing is refreshed and the box and button locks stay as
        // they are.
        if (!System.IO.File.Exists(path)) return;

        System.IO.File.Delete(path);
        // LoadSlots rebuilds all three slots and hides the confirm box after its frame waits.
        StartCoroutine(LoadSlots());

        if (!isVR && !isMobile && UnityEngine.InputSystem.Gamepad.current != null)
        {
            Slot1.GetComponent<Button>().interactable = true;
            Slot2.GetComponent<Button>().interactable = true;
            Slot3.GetComponent<Button>().interactable = true;
            Slot1Delete.GetComponent<Button>().interactable = true;
            Slot2Delete.GetComponent<Button>().interactable = true;
            Slot3Delete.GetComponent<Button>().interactable = true;

            // Focus returns to the slot that was just cleared.
            switch (slotId)
            {
                case 0: Slot1.GetComponent<Button>().Select(); break;
                case 1: Slot2.GetComponent<Button>().Select(); break;
                case 2: Slot3.GetComponent<Button>().Select(); break;
            }
        }
    }

    public void StartGame(int slot = 0)
    {
        Debug.Log("Chargement (slot " + slot + ")");
        canvasLoader.SetActive(true);
        percentLoading = 0;
        // The chosen slot is stored in GameSession.saveSlot before the scene load starts.
        GameSession.saveSlot = slot;
        StartCoroutine(LoadSceneAsync(slot));
    }

    IEnumerator LoadSceneAsync(int slot)
    {
        // Loads build index 1 with activation held back; Unity then holds progress at 0.9 until
        // allowSceneActivation is set.
        AsyncOperation op = SceneManager.LoadSceneAsync(1);
        op.allowSceneActivation = false;

        while (!op.isDone)
        {
            // Progress 0 to 0.9 maps to 0 to 90, e.g. 0.45 gives 45.
            percentLoading = op.progress * 100f;

            // Once progress reaches 0.9, the target is fixed at 90 and the scene activates after a
            // half-second pause; the loop then runs until isDone.
            if (op.progress >= 0.9f)
            {
                percentLoading = 90f;
                yield return new WaitForSeconds(.5f);
                op.allowSceneActivation = true;
            }

            yield return null;
        }
    }
}
