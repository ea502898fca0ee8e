/*
 * Sets up and runs one play session of a Unity exploration game, on desktop, mobile or XR, from a
 * single MonoBehaviour. Start freezes time and blacks out the screen, then the Init coroutine
 * spreads the setup over many frames: it restores the save slot, creates hidden detectors and menu
 * buttons for every terrain tree, sculpture and drawing, and advances lastSteps to drive the
 * loading bar. Once isInit clears, Update handles pause input, tree pointing by a centre-screen
 * raycast or XR hover, the vignette fades and the ambient volume ramp. Discovery methods update
 * the menus and progress sliders and mark the game unsaved. When every collection is complete, a
 * countdown starts the gallery cinematic. SaveGame and LoadGame store the state as JSON per slot.
 */
using StarterAssets;
using System.Collections;
using System.IO;
using System.Linq;
using Unity.Cinemachine;
using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.XR;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using UnityEngine.XR.Interaction.Toolkit.Interactables;
using UnityEngine.XR.Interaction.Toolkit.Interactors;
using UnityEngine.XR.Interaction.Toolkit.Locomotion.Gravity;
using UnityEngine.XR.Interaction.Toolkit.Samples.StarterAssets;
using UnityEngine.XR.Interaction.Toolkit.UI;
using static UnityEngine.InputSystem.InputAction;
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Each new discovery, and recording the gallery teleport point, sets this to false; SaveGame
    /// sets it back to true. QuitGame reads it to decide whether its prompt warns that progress is
    /// unsaved.
    /// </summary>
    [HideInInspector] public bool isSaved = true;
    /// <summary>
    /// Starts true so that controller callbacks wired in OnEnable, which runs before Start, are
    /// ignored during loading. Init clears it one second after time resumes. Until then Update only
    /// runs the loader fade and returns.
    /// </summary>
    [HideInInspector] public bool isInit = true;
    /// <summary>
    /// One alpha value is shared by the loading fade and the fader fades, and both write it into
    /// the vignette material and the image. A fade asked for through fader therefore starts from
    /// wherever the loader left it. For example, after the loader has ended at 0, setting fader to
    /// true brings it back to 1 in 0.5 seconds.
    /// </summary>
    float loaderAlpha = 1;
    /// <summary>
    /// The value shown on the loader slider, which Update eases toward a target. It starts at 90,
    /// so the bar opens nine tenths full and the setup steps only fill the last tenth.
    /// </summary>
    float displayedLoading = 90f;
    [Header("Loading")]
    public int slotSave;
    /// <summary>
    /// Init advances this progress counter. Starting from 0, it reaches 7 after the setup of
    /// cameras and players, 9 after the save is loaded, 30 after the trees, 35 after the sculptures
    /// and 50 after the drawings. Update maps it into the slider's 90 to 100 range.
    /// </summary>
    public float lastSteps;
    public GameObject loader;
    public GameObject loaderXR;
    [HideInInspector]
    public int treePointedRight = -1;
    [HideInInspector]
    public int treePointedLeft = -1;
    public Image imageVignette;
    /// <summary>
    /// Its colour is written together with imageVignette's, opaque black in Start and then faded by
    /// Update, so both black overlays stay in step.
    /// </summary>
    public Material tunellingVignette;
    Slider loaderSlider;
    // Clé utilisée pour la sauvegarde
    private const string QUALITY_KEY = "QualityLevel";
    /// <summary>
    /// On desktop, ApplyFogSettings stores the same quality index under this key as under
    /// QUALITY_KEY.
    /// </summary>
    private const string QUALITY_INIT = "QualityInitialized";
    [Header("Audio")]
    [Range(0, 1)]public float volumeGlobal = 0.75f;
    [Range(0, 1)]public float volumeFx = 0.75f;
    [Range(0, 1)]public float volumeAmbiant = 0.75f;
    /// <summary>
    /// The current ambient master level. Update moves it toward the target in the next field at one
    /// unit per second, so writing this field directly only starts a ramp back to that target.
    /// </summary>
    [Range(0, 1)] public float volumeAmbiantMaster = 1.0f;
    /// <summary>
    /// Target level set through SetAmbiantMaster.
    /// </summary>
    float _volumeAmbiantMaster = 1.0f;
    [Range(0, 1)] public float volumeClips = 0.75f;
    [HideInInspector] public CharacterController controller;
    [HideInInspector] public FirstPersonController fpsController;
    [HideInInspector] public CinemachineVirtualCamera cvc;
    public bool isPause = false;
    // for fps display
    [Header("FPS")]
    public GameObject playerScreen;
    public Camera cameraStd;
    public Canvas canvasNota;
    public Canvas canvasPause;
    public Canvas canvasLoader;
    StarterAssetsInputs sai;
    groundController GC;
    public GameObject eventSystem;
    /// <summary>
    /// Start also sets this to true in VR, so every isMobile branch (quality preset, fixed
    /// timestep, menu insets) runs in VR as well, unless that branch also tests isVR.
    /// </summary>
    public bool isMobile = false;
    /// <summary>
    /// Captured in Start, before Init applies a saved pose. The start-point teleport (id 999)
    /// therefore returns the player to the scene's own placement, not to the saved position.
    /// </summary>
    Vector3 playerStartPos;
    Quaternion playerStartRot;
    // for VR XR
    [Header("VR/XR")]
    public bool isVR = false;
    public GameObject playerVR;
    public GameObject XROrigin;
    public Camera cameraXR;
    [SerializeField] public XRBaseInteractor interactorRight;
    [SerializeField] public XRBaseInteractor interactorLeft;
    [SerializeField] LayerMask treeLayerMask;
    public InputActionReference triggerSelectRight;
    public InputActionReference triggerSelectLeft;
    public InputActionReference triggerMenu;
    [Header("Right controller")]
    public InputActionReference buttonA;
    public InputActionReference buttonB;
    [Header("Left controller")]
    public InputActionReference buttonX;
    public InputActionReference buttonY;
    public InputActionReference buttonMenu;
    /// <summary>
    /// Set when ResetMobileInputs runs with isSecure false. Update then repeats the reset one frame
    /// later with isSecure true, which clears the flag, so each request resets the mobile controls
    /// twice.
    /// </summary>
    bool requestResetController = false;

    // For Map principal
    [Header("Carte du monde")]
    public float offsetBrouillard = 0.0f;
    public Terrain terrain;
    public GameObject carteVidePourPlayer;
    /// <summary>
    /// Quality level seen by the last ApplyFogSettings call. Update compares it with the current
    /// level, so fog, clip and anisotropy are applied again only after the quality changes.
    /// </summary>
    int lastQuality;

    // for Pause Menu
    [Header("Pause & menus")]
    public BtnMenus btnMap;
    public BtnMenus btnDessin;
    public BtnMenus btnTree;
    public GameObject UiMobile;
    public GameObject CanvasPause;
    public GameObject canvasZoom;
    public GameObject oldZoom;
    public GameObject newZoom;
    public Text titre;
    public GameObject confirmBox;
    public Text confirmBoxText;
    public GameObject confirmOui;
    public GameObject confirmNon;
    public GameObject confirmOk;
    public Sprite iconStart;
    public Button btnQuitIntoMenu;
    public Button btnResumeIntoMenu;
    public GameObject selectorForHover;
    /// <summary>
    /// On desktop, becomes true when any gamepad input is seen and false again on mouse movement, a
    /// mouse click or a key press. setPause and the paused branch of Update use it to choose
    /// whether the cursor stays locked.
    /// </summary>
    public bool isControllerMaster = false;
    /// <summary>
    /// Mouse position from the previous check while the controller is master. Any difference from
    /// it counts as mouse use.
    /// </summary>
    Vector2 lastMousePosition;
    public Slider percentSliderForAll;
    public GameObject[] layersMenus;
    public GameObject[] btnMenus;
    public GameObject rtButtons;
    public GameObject rtVolume;
    public GameObject rtQuality;
    /// <summary>
    /// True while paused, and cleared at the end of the first Update after the pause ends. During
    /// that frame the tree-opening checks are skipped, so the click or trigger release that closed
    /// the menu is not read as selecting a tree.
    /// </summary>
    bool wasPause = false;

    /// <summary>
    /// Init replaces this array with one entry per DessinInfo found under dessinsContainer, so any
    /// entries set in the inspector are discarded.
    /// </summary>
    public listDessins[] m_Dessins = new listDessins[0];
    [Header("Liste des dessins (gérée en auto)")]
    public GameObject dessinsContainer;
    [HideInInspector] public int discoveredDessins;
    public GameObject treeDetector;
    public InteractionLayerMask interactionLayerMask;
    //INFOS ARBRES
    [HideInInspector]
    public int discoveredTrees;
    /// <summary>
    /// Counts the m_Arbres entries that received a menu button, meaning species whose prefab
    /// appears on the terrain, not tree instances. It becomes the maximum of the tree progress
    /// slider.
    /// </summary>
    int nbTrees;
    [Header("Liste des arbres")]
    // for menu Trees
    public listTrees[] m_Arbres = new listTrees[0];
    public float distance = 4;
    /// <summary>
    /// m_Arbres index of the currently targeted tree, from the centre raycast or from a VR pointer
    /// release, or -1 when there is none. showTree does nothing while it is -1.
    /// </summary>
    int treeId = -1;
    public float iconOffset = 0.3f;
    GameObject iconRight;
    GameObject iconLeft;
    public GameObject iconDiscoveredPrefab;
    public GameObject iconUndiscoveredPrefab;

    //INFOS SCULPTURES
    [Header("Liste des sculptures")]
    public listSculpt[] m_Sculptures = new listSculpt[0];
    [HideInInspector] public int discoveredSculptures;
    public Animation sculptureNota;

    [Header("Menu Arbres")]
    public Slider percentSliderForTrees;
    public GameObject treeBtnPrefab;
    public GameObject contentForTrees;

    public GameObject detailView;
    public Image arbreDessin;
    public Text arbreNom;
    public Text arbreAuteur;
    public GameObject treeLoader;
    public GameObject treeVisualizer;
    public GameObject btnTreeRetour;
    public GameObject btnTreeRetourListe;
    Button sourceBtnTree;

    [Header("Menu Sculptures")]
    public Slider percentSliderForSculpt;
    public GameObject buttonScluptForMap;
    public GameObject sculptBtnPrefab;
    public GameObject contentForSculpt;
    /// <summary>
    /// Set by confirmTeleportToSculpt and read by the teleport coroutine. Closing the dialog or
    /// finishing the teleport resets it to -1. The value 999 means the start point.
    /// </summary>
    int idToTeleport = -1;

    [Header("Menu Dessins")]
    public Slider percentSliderForDessins;
    public GameObject dessinBtnPrefab;
    public GameObject contentForDessins;

    public GameObject detailViewDessin;
    public GameObject dessinTrigger;
    public Image dessinImage;
    public Text dessinAuteur;
    public GameObject btnDessinRetour;
    public GameObject btnDessinRetourListe;
    public GameObject audioPlayerDessin;
    Button sourceBtnDessin;

    [Header("Fin du jeu")]
    public GameObject galerieIxrilix;
    public GameObject cameraCinematique;
    public GameObject lookAtCinematique;
    public Animation ixrilixAnim;
    public GameObject btnIxrilixIntoMap;
    public Sprite imgIxrilixDiscovered;
    public Sprite imgIxrilixUndiscovered;
    /// <summary>
    /// While true, ixrilixCounter is held at 0. Both teleport confirmations set it back to false.
    /// </summary>
    public bool stopCounter = false;
    /// <summary>
    /// Once the loader is hidden, true fades the vignette to black at 2 per second and false fades
    /// it out again. The cinematic's 0.5 second waits match one full fade.
    /// </summary>
    public bool fader = false;
    /// <summary>
    /// Once true, showIxrilix keeps the gallery active and no longer runs the completion counter.
    /// It is set at the end of the cinematic and restored from the save.
    /// </summary>
    public bool ixrilixShow = false;
    /// <summary>
    /// Vector3.zero means no teleport point has been recorded yet. A point recorded exactly at the
    /// world origin would therefore be treated as unset.
    /// </summary>
    public Vector3 ixrilixTP;
    /// <summary>
    /// Seconds spent unpaused with every collection complete. Reaching 5 starts the gallery
    /// cinematic, and any break in the conditions resets it to 0.
    /// </summary>
    public float ixrilixCounter = 0;
    public bool cinematiqueIxrilix = false;
    public bool cinematiqueSculpture = false;

    /// <summary>
    /// One entry per drawing, filled by Init from a DessinInfo. Its index is also the position of
    /// its flag in the saved dessins array.
    /// </summary>
    [System.Serializable]
    public struct listDessins
    {
        public GameObject triggerDessin;
        [Header("Infos sur le dessin")]
        public string author;
        public Sprite dessin;
        public Sprite dessinHD;
        public AudioClip audio;
        [HideInInspector]
        public bool isDiscovered;
        [HideInInspector]
        public GameObject btnDessin;
    }

    /// <summary>
    /// teleporterCollider holds the player position recorded at discovery, or loaded from the save,
    /// and is used as the teleport destination. btnMap is the map button whose interactable state
    /// follows isDiscovered.
    /// </summary>
    [System.Serializable]
    public struct listSculpt
    {
        public GameObject sculpture;
        [Header("Infos sur la sculpture")]
        public string name;
        public string author;
        public Sprite miniature;
        [HideInInspector]
        public bool isDiscovered;
        [HideInInspector]
        public Vector3 teleporterCollider;
        [HideInInspector]
        public GameObject btnMap;
        public activateObjects[] activateObjects;
    }

    /// <summary>
    /// arbre is compared with the terrain's tree prototype prefabs to link instances to an entry.
    /// The scale and translate values position the copy shown in the detail preview. btnTree is
    /// created once per entry.
    /// </summary>
    [System.Serializable]
    public struct listTrees
    {
        public GameObject arbre;
        [Header("Infos sur l'arbre")]
        public string name;
        public string author;
        public Sprite miniature;
        public Sprite dessin;
        public float scaleIntoVisualizer;
        public float translateIntoVisualizer;
        [HideInInspector]
        public bool isDiscovered;
        [HideInInspector]
        public GameObject btnTree;
    }

    /// <summary>
    /// For Key Inputs
    /// </summary>
    private void OnEnable()
    {
        // Each handler added here is removed again in OnDisable. The B, Y and menu buttons all
        // lead to OnMenu, while triggerMenu is only enabled and has no handler attached.
        triggerMenu.action.Enable();
        //Right
        interactorRight.hoverEntered.AddListener(OnHoverEnteredRight);
        interactorRight.hoverExited.AddListener(OnHoverExitedRight);
        // Left
        interactorLeft.hoverEntered.AddListener(OnHoverEnteredLeft);
        interactorLeft.hoverExited.AddListener(OnHoverExitedLeft);

        // INPUT ACTION
        // right controller
        buttonA.action.performed += OnA;
        buttonB.action.performed += OnMenu;
        // left controller
        buttonX.action.performed += OnX;
        buttonY.action.performed += OnMenu;
        buttonMenu.action.performed += OnMenu;
        
        //ENABLE ALL
        buttonA.action.Enable();
        buttonB.action.Enable();
        buttonX.action.Enable();
        buttonY.action.Enable();
        buttonMenu.action.Enable();
    }
    private void OnDisable()
    {
        // Removes exactly the handlers that OnEnable added, so a disable and re-enable cycle does
        // not make callbacks fire twice.
        triggerMenu.action.Disable();
        //Right
        interactorRight.hoverEntered.RemoveListener(OnHoverEnteredRight);
        interactorRight.hoverExited.RemoveListener(OnHoverExitedRight);
        //Left
        interactorLeft.hoverEntered.RemoveListener(OnHoverEnteredLeft);
        interactorLeft.hoverExited.RemoveListener(OnHoverExitedLeft);

        // INPUT ACTION
        buttonA.action.performed -= OnA;
        buttonB.action.performed -= OnMenu;
        buttonX.action.performed -= OnX;
        buttonY.action.performed -= OnMenu;
        buttonMenu.action.performed -= OnMenu;
    }
    /// <summary>
    /// Sets platform timing and quality, turns both vignettes opaque black and captures the
    /// player's start pose, then hands the rest of the setup to the Init coroutine.
    /// </summary>
    void Start()
    {
        // Time stays frozen during Init, so every wait in Init before time resumes is a frame
        // yield rather than WaitForSeconds, which would never end at time scale 0.
        Time.timeScale = 0;
        isInit = true;
        // recuperation du slot sauvegarde
        slotSave = GameSession.saveSlot;
        Debug.Log("Slot reçu : " + slotSave);

        isControllerMaster = false;
        isMobile = false;
        // VR counts as mobile here: physics runs at 30 Hz, with 72 fps in VR and 50 fps on phones.
        // Desktop runs physics at 50 Hz and 120 fps, but ApplyFogSettings later sets desktop to 60
        // or 120 fps depending on quality.
        if (Application.isMobilePlatform || isVR)
        {
            isMobile = true;
            Time.fixedDeltaTime = (1f / 30f);
            if (isVR)
            {
                Application.targetFrameRate = 72;
            }
            else
            {
                Application.targetFrameRate = 50;
            }
        }
        else
        {
            Time.fixedDeltaTime = (1f / 50f);
            Application.targetFrameRate = 120;
            if (Mouse.current != null)
            {
                // Baseline for the mouse-movement test that ends controller-master mode.
                lastMousePosition = Mouse.current.position.ReadValue();
            }
        }

        // The scene starts hidden behind opaque black; Update's loader fade later lowers both
        // alphas together.
        tunellingVignette.color = new Color(0f, 0f, 0f, 1f);
        imageVignette.color = new Color(0f, 0f, 0f, 1f);

        if (isVR)
        {
            // Swapping the reference before loaderSlider is looked up makes both Update and the
            // slider use the XR loader.
            loader = loaderXR;
            imageVignette.gameObject.SetActive(false);
            playerStartPos = XROrigin.transform.position;
            playerStartRot = XROrigin.transform.rotation;
        }
        else
        {
            playerStartPos = GetComponent<MiniMap>().player.transform.position;
            playerStartRot = GetComponent<MiniMap>().player.transform.rotation;

            // Outside VR, the gallery's XR origin and tracked pose driver are switched off before
            // the gallery is ever activated.
            galerieIxrilix.GetComponentInChildren<XROrigin>().enabled = false;
            galerieIxrilix.GetComponentInChildren<TrackedPoseDriver>().enabled = false;
        }
        if (isMobile)
        {
            // The preset is looked up by name. If the name is missing, IndexOf returns -1 and the
            // current quality level is kept.
            int qualityIndex = QualitySettings.names.ToList().IndexOf(isVR ? "MetaXR" : "Mobile");
            if (qualityIndex >= 0)
                QualitySettings.SetQualityLevel(qualityIndex, true);

            if (!isVR)
            {
                // The three on-screen controls are found by exact child names. ResetMobileInputs
                // later calls into all three fields.
                Transform[] transforms = playerScreen.GetComponentsInChildren<Transform>();
                foreach (Transform child in transforms)
                {
                    if (child.name == "UI_Virtual_Joystick_Move")
                    {
                        moveUiMobile = child.GetComponent<ResettableOnScreenStick>();
                    }
                    else if (child.name == "UI_Virtual_Joystick_Look")
                    {
                        lookUiMobile = child.GetComponent<ResettableOnScreenStick>();
                    }
                    else if (child.name == "UI_Virtual_Button_Sprint")
                    {
                        sprintUiMobile = child.GetComponent<ResettableOnScreenButton>();
                    }
                }
            }
        }

        // Must run after the loader swap above, or the desktop slider would be driven in VR.
        loaderSlider = loader.GetComponentInChildren<Slider>();

        fader = false;

        galerieIxrilix.SetActive(false);
        cameraCinematique.SetActive(false);
        canvasZoom.SetActive(false);
        UiMobile.SetActive(false);
        // Resets the fade state so Update's loader branch starts from full black and the bar
        // starts at 90.
        loaderAlpha = 1;
        displayedLoading = 90f;

        StartCoroutine(Init());
    }
    /// <summary>
    /// Runs the scene setup while time is frozen, yielding between steps and advancing lastSteps,
    /// then restores the save, builds the tree, sculpture and drawing data and menus, and finally
    /// unfreezes time and hands control to the player.
    /// </summary>
    IEnumerator Init(){
        lastSteps++;
        fpsController = FindAnyObjectByType<FirstPersonController>();
        // Disable FPS controller until the game is ready
        fpsController.enabled = false;

        // Enable player for VR
        playerVR.SetActive(isVR);
        playerScreen.SetActive(!isVR);

        // Enable event system for VR
        eventSystem.GetComponent<XRUIInputModule>().enabled = isVR;

        // On desktop, each lookup is followed by a frame yield and one step. Together with the
        // step above, this takes lastSteps from 0 to 7, the value the VR branch sets directly.
        if (!isVR)
        {
            //STD
            yield return null;lastSteps++;
            canvasLoader.renderMode = RenderMode.ScreenSpaceOverlay;
            canvasLoader.worldCamera = cameraStd;
            canvasPause.worldCamera = cameraStd;
            canvasNota.worldCamera = cameraStd;

            // Ensure controller is assigned
            controller = FindAnyObjectByType<CharacterController>();
            // Disable controller until the game is loaded
            controller.enabled = false;

            yield return null;lastSteps++;
            // Ensure terrain is assigned
            if (terrain == null)
            {
                terrain = FindAnyObjectByType<Terrain>();
            }

            yield return null;lastSteps++;
            sai = FindAnyObjectByType<StarterAssetsInputs>();
            yield return null;lastSteps++;
            cvc = FindAnyObjectByType<CinemachineVirtualCamera>();
            // Set far clip plane
            cvc.m_Lens.FarClipPlane = 512f;
            yield return null;lastSteps++;
            GC = FindAnyObjectByType<groundController>();
            yield return null;lastSteps++;
        }
        else
        {
            //SETUP VR
            canvasLoader.renderMode = RenderMode.WorldSpace;
            canvasLoader.worldCamera = cameraXR;
            canvasPause.renderMode = RenderMode.WorldSpace;
            canvasPause.worldCamera = cameraXR;
            SetCanvasPausePosition(true);
            canvasPause.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            canvasPause.transform.GetChild(0).gameObject.SetActive(false);
            canvasPause.gameObject.SetActive(false);
            canvasNota.renderMode = RenderMode.WorldSpace;
            canvasNota.worldCamera = cameraXR;
            canvasNota.transform.SetParent(cameraXR.transform,false);
            canvasNota.transform.localPosition = new Vector3(0f, 0f, 1f);
            canvasNota.transform.localRotation = Quaternion.identity;
            canvasNota.transform.localScale = new Vector3(0.0011f, 0.0011f, 0.0011f);
            canvasNota.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            yield return null;lastSteps++;
            // Ensure terrain is assigned
            if (terrain == null)
            {
                terrain = FindAnyObjectByType<Terrain>();
            }

            // Set far clip plane for Main Camera
            cameraXR.farClipPlane = 512f;
            // Jumps straight to 7 so that both branches reach the same point of the progress
            // scale.
            yield return null;lastSteps = 7;
        }

        // Sets the inner margins of the menu panels: bottom 50 and top -120 on mobile and VR,
        // bottom 200 and top -70 on desktop. The quality panel is shown only on desktop.
        rtButtons.GetComponent<RectTransform>().offsetMin = isMobile ? new Vector2(rtButtons.GetComponent<RectTransform>().offsetMin.x, 50) : new Vector2(rtButtons.GetComponent<RectTransform>().offsetMin.x, 200 );
        rtVolume.GetComponent<RectTransform>().offsetMin = isMobile ? new Vector2(rtVolume.GetComponent<RectTransform>().offsetMin.x, 50) : new Vector2(rtVolume.GetComponent<RectTransform>().offsetMin.x, 200 );
        rtButtons.GetComponent<RectTransform>().offsetMax = isMobile ? new Vector2(rtButtons.GetComponent<RectTransform>().offsetMax.x, -120) : new Vector2(rtButtons.GetComponent<RectTransform>().offsetMax.x, -70 );
        rtVolume.GetComponent<RectTransform>().offsetMax = isMobile ? new Vector2(rtVolume.GetComponent<RectTransform>().offsetMax.x, -120) : new Vector2(rtVolume.GetComponent<RectTransform>().offsetMax.x, -70 );
        rtQuality.SetActive(!isMobile);
        // Set fog settings
        ApplyFogSettings();
        yield return null;lastSteps++;
        // charge les donnée de sauvegarde si elles existent
        SaveData data = LoadGame();
        if (data != null)
        {
            MiniMap miniMap = GetComponent<MiniMap>();
            Transform playerTransform = isVR ? XROrigin.transform : miniMap.player.transform;

            playerTransform.position = data.playerPosition;
            playerTransform.rotation = data.playerRotation;

            // Builds a square texture of the minimap's resolution and fills it from the saved PNG
            // bytes before passing it to the minimap.
            Texture2D tex = new Texture2D(
                    (int)miniMap.mapResolution,
                    (int)miniMap.mapResolution,
                    TextureFormat.RGBA32,
                    false
                );
            tex.LoadImage(data.fogTextureBytes);
            miniMap.fogTextureToLoad = tex;

            ixrilixShow = data.ixrilixShow;
            ixrilixTP = data.ixrilixTP;
            // Called right away so that the gallery and its map button match the save before the
            // first Update.
            showIxrilix();
        }
        yield return null;lastSteps++;
        // Raises capsule detectors by half their height minus 0.25. For example, a detector y
        // scale of 4 gives 1.75.
        float moveY = treeDetector.transform.localScale.y/2;
        moveY -= 0.25f;
        // relie les arbre aux donnee entré dans le script et cree le detecteur
        TreePrototype[] prototypesTrees = terrain.terrainData.treePrototypes;
        int gridX = 0;
        int gridY = 0;
        discoveredTrees = 0;
        int limitGroup = 0;
        // Spreads the steps from the current value up to 30 across all tree instances. For
        // example, with 210 instances and lastSteps at 9, each instance adds (30 - 9) / 210 = 0.1.
        float lastStepsIncrement = (30 - lastSteps) / terrain.terrainData.treeInstances.Length;
        Debug.Log("Nombre d'arbres sur le terrain : "+ terrain.terrainData.treeInstances.Length);
        foreach (var tree in terrain.terrainData.treeInstances)
        {
            lastSteps += lastStepsIncrement;
            // Yields once every 21 instances: the counter climbs to 21, triggers a yield and
            // restarts at 0.
            limitGroup++;
            if (limitGroup > 20)
            {
                limitGroup = 0;
                yield return null;
            }
            int index = -1;
            // Finds the first entry whose prefab matches this instance's prototype. A button is
            // created only the first time an entry matches; later instances of the same species
            // just record the index and break.
            for (int i = 0; i < m_Arbres.Length; i++)
            {
                if (m_Arbres[i].arbre == prototypesTrees[tree.prototypeIndex].prefab)
                {
                    index = i;
                    if(m_Arbres[i].btnTree != null)
                        break;
                    
                    // creation des boutons pour le menu
                    if (gridX > 4)
                    {
                        gridX = 0;
                        gridY++;
                    }
                    // The discovery flag is restored from the saved bool array by m_Arbres index,
                    // so discoveredTrees counts species, not instances.
                    if (data != null)
                    {
                        if (GetSafe(data.arbres, i))
                        {
                            m_Arbres[i].isDiscovered = true;
                            discoveredTrees++;
                        }
                    }
                    // Five buttons per row, spaced 230 units apart. Wrapping happens before
                    // placing, so gridX runs from 0 to 4. For example, the sixth species wraps
                    // from gridX 5 to 0 with gridY 1 and lands at (125, -350).
                    GameObject TB = Instantiate(treeBtnPrefab, contentForTrees.transform);
                    RectTransform TBR = TB.GetComponent<RectTransform>();
                    TBR.localPosition = new Vector3(125 + (230 * gridX), -120 - (230 * gridY), 25);
                    TBR.localRotation = Quaternion.identity;
                    TBR.localScale = Vector3.one;
                    TB.GetComponent<BtnTree>().treeId = i;
                    TB.GetComponent<BtnTree>().GM = this;
                    TB.transform.GetChild(0).GetComponent<Image>().sprite = m_Arbres[i].miniature;
                    SetLayerRecursively(TB, 5);
                    m_Arbres[i].btnTree = TB;
                    TB.GetComponent<BtnTree>().activateBtn();
                    nbTrees++;
                    gridX++;
                    break;
                }
            }
            // An index of -1 means the prototype has no m_Arbres entry, so no detector is made.
            // The warning is skipped for one specific prefab name.
            if (index == -1)
            {
                if (prototypesTrees[tree.prototypeIndex].prefab.name != "Prefab_Ribanbelle")
                    Debug.LogWarning("Arbre non trouvé dans listTrees : " + prototypesTrees[tree.prototypeIndex].prefab.name);
            }
            else
            {
                // creation du detecteur
                GameObject tree_prefab = prototypesTrees[tree.prototypeIndex].prefab;
                // Tree positions are normalised from 0 to 1 across the terrain. For example, x 0.5
                // on a terrain 1000 wide placed at x -500 gives world x 0. The instance rotation
                // is stored in radians and is converted to degrees below.
                TerrainData terrainData = terrain.terrainData;
                Vector3 meshTerrainSize = terrainData.size;

                // Position de l'arbre dans le monde
                Vector3 treeWorldPos = new Vector3(
                    tree.position.x * meshTerrainSize.x + terrain.transform.position.x,
                    tree.position.y * meshTerrainSize.y + terrain.transform.position.y + moveY,
                    tree.position.z * meshTerrainSize.z + terrain.transform.position.z
                );

                // Rotation de l'arbre
                Quaternion treeRotation = Quaternion.Euler(0, tree.rotation * Mathf.Rad2Deg, 0);

                // On cherche un mesh dans le prefab
                MeshCollider meshCollider = tree_prefab.GetComponentInChildren<MeshCollider>(true);
                GameObject objectToUse;
                // The mesh detector is placed in terrain-local space: normalised x and z times the
                // terrain size, the interpolated terrain height, and the collider's local offset
                // scaled by the instance size and rotated by the instance rotation combined with
                // the prefab rotation. Its scale multiplies prefab, instance and collider scales.
                // For example, prefab scale 1, widthScale 1.2, heightScale 0.8 and collider scale
                // (1, 2, 1) give (1.2, 1.6, 1.2).
                if (meshCollider != null)
                {
                    // Si on a un mesh on l'utilise comme detecteur

                    // Position du collider en espace local du prefab
                    Vector3 localPos = new Vector3(
                        tree.position.x * meshTerrainSize.x,
                        terrainData.GetInterpolatedHeight(tree.position.x, tree.position.z),
                        tree.position.z * meshTerrainSize.z
                    );

                    // On prend directement la transform du collider
                    Transform meshColliderTransform = meshCollider.transform;

                    // Calcul du scale intermédiaire
                    Vector3 intermediateTreeLocalScale = new Vector3(
                        tree_prefab.transform.localScale.x * tree.widthScale,
                        tree_prefab.transform.localScale.y * tree.heightScale,
                        tree_prefab.transform.localScale.z * tree.widthScale
                    );

                    // Calcul de la position du collider après rotation et scaling
                    Vector3 worldPos = localPos
                                     + (treeRotation * tree_prefab.transform.localRotation) * Vector3.Scale(intermediateTreeLocalScale, meshColliderTransform.localPosition);
                    Quaternion worldRot = (treeRotation * tree_prefab.transform.localRotation) * meshColliderTransform.localRotation;

                    GameObject meshInstance = Instantiate(
                        meshColliderTransform.gameObject,
                        terrain.transform
                    );

                    // Position et rotation comme dans l'original
                    meshInstance.transform.localPosition = worldPos;
                    meshInstance.transform.localRotation = worldRot;

                    // Correction du scale : tenir compte du scale de l'original et de intermediateLocalScale
                    meshInstance.transform.localScale = new Vector3(
                        intermediateTreeLocalScale.x * meshColliderTransform.localScale.x,
                        intermediateTreeLocalScale.y * meshColliderTransform.localScale.y,
                        intermediateTreeLocalScale.z * meshColliderTransform.localScale.z
                    );

                    // Nom réel correct
                    meshInstance.name = "TreeDetector_Mesh_" + tree_prefab.name;
                    // The clone copies the collider's whole GameObject, renderer included; hiding
                    // the renderer leaves an invisible detector.
                    meshInstance.GetComponent<Renderer>().enabled = false;
                    // In VR the detector gets an XRSimpleInteractable whose collider list is
                    // reduced to this one collider, so interactor hovers on it reach the
                    // OnHoverEntered handlers, which read its treeInfo.
                    if (isVR)
                    {
                        XRSimpleInteractable xrInteractable = meshInstance.AddComponent<XRSimpleInteractable>();
                        xrInteractable.interactionLayers = interactionLayerMask;

                        Collider meshCol = meshInstance.GetComponentInChildren<MeshCollider>(true);
                        if (meshCol == null)
                        {
                            meshCol = meshInstance.GetComponentInChildren<Collider>(true);
                        }

                        if (meshCol != null)
                        {
                            xrInteractable.colliders.Clear();
                            xrInteractable.colliders.Add(meshCol);
                        }
                        else
                        {
                            Debug.LogWarning("Aucun collider trouvé pour XR sur " + meshInstance.name);
                        }

                        meshInstance.layer = LayerMask.NameToLayer("TreeInfo");
                    }
                    else
                    {
                        meshInstance.layer = LayerMask.NameToLayer("TreeInfo");
                    }

                    objectToUse = meshInstance;
                }
                else
                {
                    // Fallback used when the prefab has no MeshCollider: a copy of the generic
                    // detector placed at the computed world position and parented under the
                    // terrain. In VR it goes on the Default layer, which the TreeInfo raycast mask
                    // in Update does not include.
                    objectToUse = Instantiate(
                        treeDetector,
                        treeWorldPos,
                        treeRotation,
                        terrain.transform
                    );

                    // On renomme l'instance generique
                    objectToUse.name = "TreeDetector_Capsule_" + tree_prefab.name;


                    objectToUse.layer = isVR ? LayerMask.NameToLayer("Default") : LayerMask.NameToLayer("TreeInfo");
                }

                // Links the detector to its m_Arbres index. The centre raycast in Update and the
                // XR hover handlers read this number.
                objectToUse.AddComponent<treeInfo>().number = index;
            }
        }

        // The scroll content grows by 230 per extra row; for example, gridY 2 gives a height of
        // 700.
        contentForTrees.GetComponent<RectTransform>().sizeDelta = new Vector2(contentForTrees.GetComponent<RectTransform>().sizeDelta.x, 240 + (230 * gridY));
        yield return null;lastSteps = 30;

        // genere les trigger de teleportation et de la map
        RectTransform mapRectTransform = carteVidePourPlayer.GetComponent<RectTransform>();
        Rect mapRect = mapRectTransform.rect;
        Vector2 mapRectSize = new Vector2(mapRect.width, mapRect.height);
        gridX = 0;
        gridY = 0;
        discoveredSculptures = 0;
        limitGroup = 0;
        // Adds 5 steps spread across the sculptures; for example, 10 sculptures each add 0.5,
        // taking lastSteps from 30 to 35.
        lastStepsIncrement = 5f / m_Sculptures.Length;
        for (int i = 0; i < m_Sculptures.Length; i++)
        {
            // State is restored only when the saved array has an entry at this index. Sculptures
            // beyond the saved length keep their current values.
            if (data != null && data.sculptures != null && i < data.sculptures.Length && data.sculptures.Length != 0) 
            {
                m_Sculptures[i].isDiscovered = data.sculptures[i].discovered;
                m_Sculptures[i].teleporterCollider = data.sculptures[i].position;
                if(data.sculptures[i].discovered) discoveredSculptures++;
            }

            // genere les bouton pour la map
            Vector2 posUV = GetComponent<MiniMap>().WorldToUV(m_Sculptures[i].sculpture.transform.position);
            float posXInMap = (posUV.x - 0.5f) * mapRectSize.x;
            float posYInMap = (posUV.y - 0.5f) * mapRectSize.y;
            m_Sculptures[i].btnMap = Instantiate(buttonScluptForMap, carteVidePourPlayer.transform);
            RectTransform rtMapBtn = m_Sculptures[i].btnMap.GetComponent<RectTransform>();
            rtMapBtn.localPosition = new Vector3(posXInMap, posYInMap,-10);
            rtMapBtn.localRotation = Quaternion.identity;
            rtMapBtn.localScale = (isMobile && !isVR) ? new Vector3(2, 2, 2) : Vector3.one;
            m_Sculptures[i].btnMap.GetComponent<Button>().interactable = m_Sculptures[i].isDiscovered;
            m_Sculptures[i].btnMap.GetComponent<BtnSculpt>().GM = this;
            m_Sculptures[i].btnMap.GetComponent<BtnSculpt>().sculptId = i;
            SetLayerRecursively(m_Sculptures[i].btnMap, 5);

            // gener les composants pour les sculptures
            m_Sculptures[i].sculpture.AddComponent<SculptureInfo>();
            m_Sculptures[i].sculpture.GetComponent<SculptureInfo>().sculptureId = i;
            m_Sculptures[i].sculpture.GetComponent<SculptureInfo>().GM = this;

            // Four buttons per row. Rows after the first are shifted 147.5 units right: x is 145 +
            // 147.5 + 300 × gridX and y is -250 - 345 × gridY. For example, the fifth sculpture
            // wraps to (292.5, -595).
            if (gridX > 3)
            {
                gridX = 0;
                gridY++;
            }
            GameObject SB = Instantiate(sculptBtnPrefab, contentForSculpt.transform);
            RectTransform SBR = SB.GetComponent<RectTransform>();
            float ypos = gridY > 0 ? 147.5f : 0;
            SBR.localPosition = new Vector3(145 + ypos + (300 * gridX), -250 - (345 * gridY), 25);
            SBR.localRotation = Quaternion.identity;
            SBR.localScale = Vector3.one;
            SB.GetComponent<BtnSculpt>().sculptId = i;
            SB.GetComponent<BtnSculpt>().GM = this;
            SB.GetComponent<BtnSculpt>().activateBtn();
            SB.transform.GetChild(0).GetComponent<Image>().sprite = m_Sculptures[i].miniature;
            SetLayerRecursively(SB, 5);
            // List buttons are always non-interactable here, while the map buttons follow each
            // sculpture's discovery state.
            SB.GetComponent<Button>().interactable = false;
            gridX++;
            lastSteps += lastStepsIncrement;
            // Yields after every sculpture.
            yield return null;
        }

        // The content height is 380 plus 385 per extra row.
        contentForSculpt.GetComponent<RectTransform>().sizeDelta = new Vector2(contentForSculpt.GetComponent<RectTransform>().sizeDelta.x, 380 + (385 * gridY));
        yield return null;lastSteps = 35;

        // recupere les infos de chaque dessins
        gridX = 0;
        gridY = 0;
        discoveredDessins = 0;
        // Inactive children are included and sorted by sibling index, so ids follow hierarchy
        // order. These ids index the saved dessins array, so reordering the children changes which
        // drawing a saved flag applies to.
        DessinInfo[] _dessinInfos = dessinsContainer.GetComponentsInChildren<DessinInfo>(true).OrderBy(d => d.transform.GetSiblingIndex()).ToArray();
        m_Dessins = new listDessins[_dessinInfos.Length];
        limitGroup = 0;
        // Adds 15 steps spread across the drawings, taking lastSteps from 35 to 50, and yields
        // once every 11 drawings.
        lastStepsIncrement = 15f / _dessinInfos.Length;
        for (int i = 0;i < _dessinInfos.Length;i++)
        {
            lastSteps += lastStepsIncrement;
            limitGroup++;
            if (limitGroup > 10)
            {
                limitGroup = 0;
                yield return null;
            }

            // meilleur affichage de la liste
            if (gridX > 6)
            {
                gridX = 0;
                gridY++;
            }
            if (data != null)
            {
                if (GetSafe(data.dessins, i))
                {
                    m_Dessins[i].isDiscovered = true;
                }
            }
            _dessinInfos[i].GM = this;
            _dessinInfos[i].dessinId = i;
            // recupere et genere les triggerDessin
            if (!m_Dessins[i].isDiscovered)
            {
                // Only undiscovered drawings get a trigger child at (0, -0.5, 0) and a trigger
                // sphere collider of radius 0.75 in VR or 0.25 otherwise. Drawings already
                // discovered in the save get neither.
                GameObject trigger = Instantiate(dessinTrigger, dessinTrigger.transform.position, dessinTrigger.transform.rotation, _dessinInfos[i].transform);
                trigger.transform.localPosition = new Vector3(0, -0.5f, 0);
                trigger.GetComponent<SpriteLODController>().targetCamera = isVR ? cameraXR : cameraStd;
                SphereCollider collider = _dessinInfos[i].gameObject.AddComponent<SphereCollider>();
                collider.radius = isVR ? 0.75f : 0.25f;
                collider.center = new Vector3(0, -0.5f, 0);
                collider.isTrigger = true;
            }
            else
            {
                discoveredDessins++;
            }
            m_Dessins[i].triggerDessin = _dessinInfos[i].gameObject;
            m_Dessins[i].author = _dessinInfos[i].nomEnfant;
            m_Dessins[i].dessin = _dessinInfos[i].dessin;
            m_Dessins[i].dessinHD = _dessinInfos[i].dessinHD;
            m_Dessins[i].audio = _dessinInfos[i].enregistrementAudio;

            GameObject DB = Instantiate(dessinBtnPrefab, contentForDessins.transform);
            RectTransform DBR = DB.GetComponent<RectTransform>();
            // Seven buttons per row, spaced 165 units apart; for example, the eighth drawing lands
            // at (90, -255).
            DBR.localPosition = new Vector3((90 + (165 * gridX)), -90 - (165 * gridY), 25);
            DBR.localRotation = Quaternion.identity;
            DBR.localScale = Vector3.one;
            DB.GetComponent<BtnDessin>().dessinId = i;
            DB.GetComponent<BtnDessin>().GM = this;
            DB.transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite = m_Dessins[i].dessin;
            // A button is clickable only for a drawing that has already been discovered.
            DB.GetComponent<Button>().interactable = m_Dessins[i].isDiscovered;
            SetLayerRecursively(DB, 5);
            m_Dessins[i].btnDessin = DB;
            DB.GetComponent<BtnDessin>().activateBtn();
            gridX++;
        }

        // The content height is 180 plus 165 per extra row.
        contentForDessins.GetComponent<RectTransform>().sizeDelta = new Vector2(contentForDessins.GetComponent<RectTransform>().sizeDelta.x, 180 + (165 * gridY));

        detailViewDessin.SetActive(false);
        yield return null;lastSteps = 50;

        // genere le TP de depart
        Vector2 posUVStart = GetComponent<MiniMap>().WorldToUV(playerStartPos);
        float posXInMapStart = (posUVStart.x - 0.5f) * mapRectSize.x;
        float posYInMapStart = (posUVStart.y - 0.5f) * mapRectSize.y;
        GameObject startBTNForMap = Instantiate(buttonScluptForMap, carteVidePourPlayer.transform);
        RectTransform rtstartBTNForMap = startBTNForMap.GetComponent<RectTransform>();
        rtstartBTNForMap.localPosition = new Vector3(posXInMapStart, posYInMapStart, -10);
        rtstartBTNForMap.localRotation = Quaternion.identity;
        rtstartBTNForMap.localScale = (isMobile && !isVR) ? new Vector3(2, 2, 2) : Vector3.one;
        startBTNForMap.GetComponent<BtnSculpt>().sculptId = 999;
        startBTNForMap.GetComponent<BtnSculpt>().GM = this;
        startBTNForMap.GetComponent<BtnSculpt>().activateBtn();
        startBTNForMap.GetComponent<Button>().interactable = true;
        SetLayerRecursively(startBTNForMap, 5);
        startBTNForMap.GetComponent<Image>().sprite = iconStart;
        startBTNForMap.transform.GetChild(0).GetComponent<Image>().sprite = iconStart;
        btnMap.GetComponent<BtnMenus>().firstSelected = startBTNForMap.GetComponent<Button>();

        // The slider maxima are set only here, once all the counts are final.
        updateSliders(true);

        UiMobile.SetActive(isMobile);
        btnTreeRetourListe.SetActive(false);
        // Closes every menu view, then HidePauseMenu plays the closing animation and leaves the
        // pause canvas hidden and the game unpaused.
        hideTreeIntoMenu();
        confirmBox.SetActive(false);
        setPause(false);
        StartCoroutine(HidePauseMenu());
        yield return null;
        // Time resumes one frame later. The one second wait is in scaled time, so it runs only
        // after that, and only then do isInit and the desktop controller change.
        Time.timeScale = 1f;
        yield return new WaitForSeconds(1f);
        isInit = false;
        fpsController.enabled = !isVR;
    }
    /// <summary>
    /// First drives the loader or fader alpha and the loading bar. Once setup is done it then
    /// handles input arbitration, pause toggling, tree pointing, the gallery countdown and the
    /// ambient volume ramp, in that order.
    /// </summary>
    void Update()
    {
        if (loader.activeSelf)
        {
            if (isInit)
            {
                // Maps progress into the last tenth of the bar; for example, lastSteps 30 gives 90
                // + 10 × 0.6 = 96, and 50 or more gives 100.
                float target = lastSteps < 50 ? 90 + 10 * (lastSteps / 50f) : 100;

                // Lerping by a fixed fraction each frame makes the value approach the target
                // exponentially rather than linearly.
                displayedLoading = Mathf.Lerp(
                    displayedLoading,
                    target,
                    Time.deltaTime * 5f
                );

                loaderSlider.value = displayedLoading;
            }
            else
            {
                displayedLoading = Mathf.Lerp(
                    displayedLoading,
                    100,
                    Time.deltaTime
                );

                // Rounds up to steps of 0.2; for example, 99.93 × 5 = 499.65 rounds up to 500,
                // which shows 100.
                loaderSlider.value = Mathf.Ceil(displayedLoading * 5) / 5;

                // Alpha falls by 0.5 per second: the slider hides after 0.4 seconds, when alpha
                // drops below 0.8, and the loader closes after 2 seconds.
                loaderAlpha -= (Time.deltaTime / 2);
                if (loaderAlpha < 0.8) loaderSlider.gameObject.SetActive(false);
                if (loaderAlpha <= 0)
                {
                    loader.SetActive(false);
                    imageVignette.gameObject.SetActive(false);
                    loaderAlpha = 0;
                }
                else
                {
                    tunellingVignette.color = new Color(0f, 0f, 0f, loaderAlpha);
                    imageVignette.color = new Color(0f, 0f, 0f, loaderAlpha);
                }
            }
        }
        else
        {
            // After loading, fader sets the direction: false clears any black, true brings it
            // back, each at 2 per second, so a full fade takes 0.5 seconds.
            if (!fader)
            {
                if (loaderAlpha > 0)
                {
                    imageVignette.gameObject.SetActive(true);
                    loaderAlpha -= Time.deltaTime * 2f;
                    tunellingVignette.color = new Color(0f, 0f, 0f, loaderAlpha);
                    imageVignette.color = new Color(0f, 0f, 0f, loaderAlpha);
                    if (loaderAlpha <= 0)
                    {
                        loaderAlpha = 0;
                        imageVignette.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                if (loaderAlpha < 1)
                {
                    imageVignette.gameObject.SetActive(true);
                    loaderAlpha += Time.deltaTime * 2f;
                    tunellingVignette.color = new Color(0f, 0f, 0f, loaderAlpha);
                    imageVignette.color = new Color(0f, 0f, 0f, loaderAlpha);
                    if (loaderAlpha >= 1)
                    {
                        loaderAlpha = 1;
                    }
                }                
            }
        }

        // start normal
        if (isInit) return;

        // Performs the follow-up reset requested by an earlier ResetMobileInputs call.
        if (requestResetController && isMobile)
        {
            ResetMobileInputs(true);
        }

        // Desktop only: any button, stick, trigger or d-pad input makes the gamepad the master
        // input, and mouse or keyboard activity below takes it back.
        if (Gamepad.current != null && !isVR && !isMobile)
        {
            Gamepad gamepad = Gamepad.current;
            if (
                 gamepad.buttonSouth.wasPressedThisFrame ||
                 gamepad.buttonNorth.wasPressedThisFrame ||
                 gamepad.buttonEast.wasPressedThisFrame ||
                 gamepad.buttonWest.wasPressedThisFrame ||
                 gamepad.startButton.wasPressedThisFrame ||
                 gamepad.selectButton.wasPressedThisFrame ||
                 gamepad.leftShoulder.wasPressedThisFrame ||
                 gamepad.rightShoulder.wasPressedThisFrame ||
                 gamepad.leftStick.ReadValue().magnitude > 0.1f ||
                 gamepad.rightStick.ReadValue().magnitude > 0.1f ||
                 gamepad.leftTrigger.ReadValue() > 0.1f ||
                 gamepad.rightTrigger.ReadValue() > 0.1f ||
                 gamepad.dpad.ReadValue() != Vector2.zero
                )
            {
                isControllerMaster = true;
            }

            if (isControllerMaster && Mouse.current != null)
            {
                Vector2 mousePos = Mouse.current.position.ReadValue();
                // Stays master only while the mouse neither moved nor clicked since the saved
                // position.
                isControllerMaster = mousePos == lastMousePosition &&
                          !Mouse.current.leftButton.wasPressedThisFrame &&
                          !Mouse.current.rightButton.wasPressedThisFrame &&
                          !Mouse.current.middleButton.wasPressedThisFrame;

                lastMousePosition = mousePos;
            }

            if (isControllerMaster && Keyboard.current != null)
            {
                isControllerMaster = !Keyboard.current.anyKey.wasPressedThisFrame;
            }

            // While paused, the cursor follows the current input mode every frame: hidden and
            // locked for the gamepad, free for the mouse.
            if (isPause)
            {
                sai.cursorLocked = isControllerMaster;
                sai.cursorInputForLook = isControllerMaster;
                Cursor.visible = !isControllerMaster;
                Cursor.lockState = isControllerMaster ? CursorLockMode.Locked : CursorLockMode.None;
            }
        }

        // Reacts on release, so holding the key does not toggle the pause repeatedly.
        if ((Keyboard.current != null && Keyboard.current.escapeKey.wasReleasedThisFrame) || (Gamepad.current != null && Gamepad.current.startButton.wasReleasedThisFrame))
        {
            PauseMenu();
        }

        //update cam far
        if (lastQuality != QualitySettings.GetQualityLevel())
        {
            // Reapplies fog, far clip and anisotropy only when the quality level has changed since
            // the last call.
            ApplyFogSettings();
        }
        bool enableZoom = false;
        if (!isPause)
        {
            // Affiche les infos sur l'arbre pointé
            Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
            RaycastHit hit;
            int layerMask = 1 << LayerMask.NameToLayer("TreeInfo");

            // A ray from the screen centre, up to distance units long, tests only the TreeInfo
            // layer. On a hit, a discovered tree shows its name in the oldZoom panel, and an
            // undiscovered one clears the title and shows the newZoom panel instead.
            if (Physics.Raycast(ray, out hit, distance, layerMask))
            {
                treeId = hit.transform.gameObject.GetComponent<treeInfo>().number;
                oldZoom.SetActive(false);
                newZoom.SetActive(false);
                if (m_Arbres[treeId].isDiscovered)
                {
                    titre.text = m_Arbres[treeId].name;
                    oldZoom.SetActive(true);
                }
                else
                {
                    titre.text = "";
                    newZoom.SetActive(true);
                }
                enableZoom = true;
            }
            else
            {
                treeId = -1;
            }
        }
        else
        {
            // While paused, both VR tree icons are destroyed and the pointed trees are reset, so
            // nothing stays highlighted behind the menu.
            wasPause = true;
            if (isVR)
            {
                if (iconRight != null)
                {
                    treePointedRight = -1;
                    Destroy(iconRight);
                    iconRight = null;
                }
                if (iconLeft != null)
                {
                    treePointedLeft = -1;
                    Destroy(iconLeft);
                    iconLeft = null;
                }
            }
        }

        // Pour la VR
        if (isVR && (treePointedRight != -1 || treePointedLeft != -1))
        {
            // Keeps each hand's icon on the tree that hand is aiming at.
            TrackTreeIcon(interactorRight, iconRight, treePointedRight);
            TrackTreeIcon(interactorLeft, iconLeft, treePointedLeft);

            if(treePointedRight != -1)
            {
                // A release of the trigger or of A (X on the left hand) opens the pointed tree,
                // unless the menu is open or closed during this frame.
                if (!isPause  && !wasPause && (triggerSelectRight.action.WasReleasedThisFrame() || buttonA.action.WasReleasedThisFrame()))
                {
                    treeId = treePointedRight;
                    showTree();
                }
            }
            if (treePointedLeft != -1)
            {
                if (!isPause && !wasPause && (triggerSelectLeft.action.WasReleasedThisFrame() || buttonX.action.WasReleasedThisFrame()))
                {
                    treeId = treePointedLeft;
                    showTree();
                }
            }

        }
        else
        {
            // Outside VR pointing, the zoom canvas is shown only on frames where the centre ray
            // hits a detector.
            canvasZoom.SetActive(enableZoom);

            // pour l'affichage des arbre dan sles menus
            if ((!isMobile && !wasPause) && enableZoom && (Mouse.current.leftButton.wasReleasedThisFrame || (Gamepad.current != null && Gamepad.current.aButton.wasReleasedThisFrame))
                || (isMobile && Keyboard.current != null && Keyboard.current.eKey.wasReleasedThisFrame))
            {
                // By operator precedence, the desktop path needs a hit plus a mouse or A-button
                // release, while the mobile E-key path does not test the hit. showTree's check for
                // -1 then stops it when nothing is targeted.
                showTree();
            }
        }

        showIxrilix();

        if (volumeAmbiantMaster != _volumeAmbiantMaster)
        {
            // Steps toward the target by deltaTime per frame and clamps on arrival; for example,
            // going from 1.0 to 0.25 takes 0.75 seconds.
            float diff = volumeAmbiantMaster > _volumeAmbiantMaster ? -1 : 1;
            volumeAmbiantMaster += diff * Time.deltaTime;
            if (diff > 0)
            {
                if (volumeAmbiantMaster > _volumeAmbiantMaster) volumeAmbiantMaster = _volumeAmbiantMaster;
            }
            else if (diff < 0)
            {
                if (volumeAmbiantMaster < _volumeAmbiantMaster) volumeAmbiantMaster = _volumeAmbiantMaster;
            }
        }
        // Clearing wasPause at the end of the frame keeps it true for every check above on the
        // first unpaused frame.
        if (!isPause && wasPause)
        {
            wasPause = false;
        }
    }
    public void SetAmbiantMaster(float set = 1.0f)
    {
        // Only sets the target; Update carries out the ramp.
        _volumeAmbiantMaster = set;
    }
    /// <summary>
    /// Toggles the pause. When opening, forcemenu picks the tab: 0 for the map, 1 for drawings, 2
    /// for trees, and any other value opens without clicking a tab. Does nothing while a cinematic
    /// runs.
    /// </summary>
    public void PauseMenu(int forcemenu = 0)
    {
        if (cinematiqueIxrilix || cinematiqueSculpture) return;

        if (isPause)
        {
            setPause(false);
            StartCoroutine(HidePauseMenu());
        }
        else
        {
            setPause(true);
            ShowPauseMenu(forcemenu);
        }
    }
    /// <summary>
    /// On desktop, the movement components are disabled while paused. Every call also closes the
    /// tree and drawing detail views, so callers that want a detail open must fill it after calling
    /// this.
    /// </summary>
    void setPause(bool pause = false)
    {
        if (!isVR)
        {
            if (isMobile)
            {
                ResetMobileInputs(false);
            }
            fpsController.enabled = !pause;
            controller.enabled = !pause;
            // When the gamepad is master, the cursor stays locked and hidden even in the menu.
            if (!isControllerMaster)
            {
                sai.cursorLocked = !pause;
                sai.cursorInputForLook = !pause;
                Cursor.visible = pause;
                Cursor.lockState = !pause ? CursorLockMode.Locked : CursorLockMode.None;
            }
            else
            {
                sai.cursorLocked = true;
                sai.cursorInputForLook = true;
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
        }
        else
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.None;
        }

        isPause = pause;
        CanvasPause.SetActive(pause);
        if (isMobile)
        {
            UiMobile.SetActive(!isPause);
            ResetMobileInputs(false);
        }
        hideTreeIntoMenu();
        hideDessin();
    }
    /// <summary>
    /// Keeps the game paused while the closing animation plays, waits the clip length in scaled
    /// time, and only then unpauses, re-anchors the VR canvas to the camera, closes any confirm box
    /// and hides the canvas.
    /// </summary>
    IEnumerator HidePauseMenu()
    {
        CanvasPause.SetActive(true);
        setPause(true);
        CanvasPause.GetComponent<Animation>().Play("pauseEnd");
        float time = CanvasPause.GetComponent<Animation>().GetClip("pauseEnd").length;
        yield return new WaitForSeconds(time);
        setPause(false);
        SetCanvasPausePosition(true);
        closeConfirm();
        CanvasPause.SetActive(false);
    }
    /// <summary>
    /// Activates the canvas, places it in front of the VR camera, selects the requested tab and
    /// plays the opening animation.
    /// </summary>
    void ShowPauseMenu(int menu = 0)
    {
        CanvasPause.SetActive(true);
        SetCanvasPausePosition();
        if (menu == 0)
        {
            btnMap.clickBtn();
        }
        else if (menu == 1)
        {
            btnDessin.clickBtn();
        }
        else if (menu == 2)
        {
            btnTree.clickBtn();
        }
        CanvasPause.GetComponent<Animation>().Play("pauseStart");
    }
    /// <summary>
    /// In VR, places the canvas 1.2 units ahead on the camera's horizontal forward; for example, a
    /// camera at (0, 1.6, 0) facing +z, even tilted down, gives (0, 1.6, 1.2).
    /// </summary>
    void SetCanvasPausePosition(bool intoCam = false)
    {
        if (!isVR) return;

        Vector3 camForward = cameraXR.transform.forward;
        camForward.y = 0; // ignore l’inclinaison verticale
        camForward.Normalize();

        Vector3 forwardPoint = cameraXR.transform.position + camForward * 1.2f;

        canvasPause.transform.position = forwardPoint;

        // When opening, the canvas is parented to the camera's parent with the camera's yaw, so it
        // stays put while the head turns. When closing, it is parented to the camera itself with
        // no local rotation.
        if (!intoCam)
        {
            canvasPause.transform.SetParent(cameraXR.transform.parent);

            // Le faire aussi faire face à la caméra (même rotation verticale)
            float camYaw = cameraXR.transform.eulerAngles.y;
            canvasPause.transform.rotation = Quaternion.Euler(0, camYaw, 0);
        }
        else
        {
            canvasPause.transform.SetParent(cameraXR.transform);
            canvasPause.transform.localRotation = Quaternion.identity;
        }
        
    }
    /// <summary>
    /// Marks the targeted tree discovered, recounts across all entries so a repeat visit adds
    /// nothing, opens the trees tab on its detail view and marks the game unsaved.
    /// </summary>
    public void showTree()
    {
        if (treeId == -1) return;

        m_Arbres[treeId].isDiscovered = true;
        m_Arbres[treeId].btnTree.GetComponent<BtnTree>().activateBtn();
        discoveredTrees = 0;
        foreach(listTrees tree in m_Arbres)
        {
            if (tree.isDiscovered) discoveredTrees++;
        }

        updateSliders();

        btnTreeRetourListe.SetActive(true);
        btnTreeRetour.SetActive(false);
        // setPause closes the detail views, so the detail must be filled after it.
        setPause(true);
        ShowPauseMenu(2);
        fillCanvasTree(treeId);
        if(!isVR)
        {
            if (Gamepad.current != null)
            {
                btnTreeRetourListe.GetComponentInChildren<Button>().Select();
                btnTreeRetourListe.GetComponentInChildren<HoverSelectorShow>().OnSelect(null);
            }
        }
        isSaved = false;
        // Set last because setPause, through hideTreeIntoMenu, clears it; hideTreeIntoMenu later
        // reselects this button for the gamepad.
        sourceBtnTree = m_Arbres[treeId].btnTree.GetComponent<Button>();
    }
    public void showTreeIntoMenu(int id = -1)
    {
        // Opens a detail from the tree list with the back-to-list button, without changing
        // discovery or the pause state.
        if (id == -1) return;
        btnTreeRetourListe.SetActive(false);
        btnTreeRetour.SetActive(true);
        fillCanvasTree(id);
        sourceBtnTree = m_Arbres[id].btnTree.GetComponent<Button>();
        if (!isVR)
        {
            if (Gamepad.current != null)
            {
                btnTreeRetour.GetComponentInChildren<Button>().Select();
                btnTreeRetour.GetComponentInChildren<HoverSelectorShow>().OnSelect(null);
            }
        }
    }
    void fillCanvasTree(int id = -1)
    {
        // Destroys the previous preview, then places a new copy of the prefab under treeLoader,
        // raised and uniformly scaled by the entry's visualiser values.
        if (id == -1) return;
        arbreDessin.sprite = m_Arbres[id].dessin;
        arbreNom.text = m_Arbres[id].name;
        arbreAuteur.text = m_Arbres[id].author;

        foreach (Transform child in treeLoader.transform)
        {
            // Destroy takes effect at the end of the frame, so iterating the children while
            // destroying them here is allowed.
            Destroy(child.gameObject);
        }
        GameObject parentTreeInstance = Instantiate(
                        m_Arbres[id].arbre,
                        transform.position,
                        transform.rotation, treeLoader.transform
                    );

        parentTreeInstance.transform.localPosition = new Vector3(0, m_Arbres[id].translateIntoVisualizer, 0);
        parentTreeInstance.transform.localScale = new Vector3(
            m_Arbres[id].scaleIntoVisualizer,
            m_Arbres[id].scaleIntoVisualizer,
            m_Arbres[id].scaleIntoVisualizer);

        parentTreeInstance.layer = treeLoader.layer;

        ExtractLOD0Only(parentTreeInstance, treeLoader.transform, treeLoader.layer);
        treeVisualizer.SetActive(true);
        detailView.SetActive(true);

    }
    void ExtractLOD0Only(GameObject newTree, Transform targetParent, int targetLayer)
    {
        // With no LODGroup, the whole copy is kept and moved to the preview layer. With an empty
        // LOD list, the copy is destroyed and nothing is shown.
        LODGroup lodGroup = newTree.GetComponentInChildren<LODGroup>();
        if (lodGroup == null)
        {
            SetLayerRecursively(newTree, targetLayer);
            return;
        }

        LOD[] lods = lodGroup.GetLODs();
        if (lods.Length == 0)
        {
            Destroy(newTree);
            return;
        }

        // LOD0 renderers are moved out of the copy, keeping their world pose, before the copy is
        // destroyed. Their rendering layer mask is replaced, not extended, and shadows and light
        // probes are turned off.
        foreach (Renderer r in lods[0].renderers)
        {
            if (r == null) continue;

            GameObject lodObject = r.gameObject;

            lodObject.transform.SetParent(targetParent, worldPositionStays: true);
            SetLayerRecursively(lodObject, targetLayer);

            // RENDER + RIM LIGHT
            SetRenderingLayerMaskRecursive(lodObject, LIGHT_LAYER_1);

            r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            r.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        }

        Destroy(newTree);
    }

    /// <summary>
    /// Bit 1 of the rendering layer mask, the value 2.
    /// </summary>
    const uint LIGHT_LAYER_1 = 1u << 1;
    void SetRenderingLayerMaskRecursive(GameObject obj, uint mask)
    {
        foreach (Renderer r in obj.GetComponentsInChildren<Renderer>(true))
        {
            r.renderingLayerMask = mask;
        }
    }
    public void hideTreeIntoMenu()
    {
        // Empties the preview and closes the detail, then, for a gamepad, returns focus to the
        // button that opened it and forgets that button.
        foreach (Transform child in treeLoader.transform)
        {
            Destroy(child.gameObject);
        }
        treeVisualizer.SetActive(false);
        detailView.SetActive(false);
        if(!isVR)
        {
            if (Gamepad.current != null && sourceBtnTree != null)
            {
                sourceBtnTree.Select();
                sourceBtnTree.GetComponent<HoverSelectorShow>().OnSelect(null);
            }
        }
        sourceBtnTree = null;
    }
    //  func pour la version VR
    void OnHoverEnteredRight(HoverEnterEventArgs args)
    {
        // Hovers during a pause are ignored, and interactables without treeInfo leave the pointed
        // tree unchanged.
        if (isPause) return;
        treeInfo treeCollider = args.interactableObject.transform.GetComponent<treeInfo>();
        if (treeCollider == null) return;
        treePointedRight = treeCollider.number;

        if (iconRight != null) { 
            Destroy(iconRight);
            iconRight = null;
        }
        iconRight = CreateOrReplaceIcon(iconRight, treePointedRight);
    }
    void OnHoverExitedRight(HoverExitEventArgs args)
    {
        // Any hover exit clears the hand's tree and icon, whichever object was left.
        treePointedRight = -1;
        if (iconRight != null)
        {
            Destroy(iconRight);
            iconRight = null;
        }
    }

    void OnHoverEnteredLeft(HoverEnterEventArgs args)
    {
        if (isPause) return;
        treeInfo treeCollider = args.interactableObject.transform.GetComponent<treeInfo>();
        if (treeCollider == null) return;
        treePointedLeft = treeCollider.number;

        if (iconLeft != null)
        {
            Destroy(iconLeft);
            iconLeft = null;
        }
        iconLeft = CreateOrReplaceIcon(iconLeft, treePointedLeft);
    }
    void OnHoverExitedLeft(HoverExitEventArgs args)
    {
        treePointedLeft = -1;
        if (iconLeft != null)
        {
            Destroy(iconLeft);
            iconLeft = null;
        }
    }

    /// <summary>
    /// Picks the prefab by discovery state. For a discovered tree it writes the tree's name into
    /// that prefab's Text before cloning, so the clone shows it. The icon is created without a
    /// parent and TrackTreeIcon places it.
    /// </summary>
    GameObject CreateOrReplaceIcon(GameObject currentIcon, int treeId)
    {
        if (currentIcon != null)
        {
            Destroy(currentIcon);
        }

        GameObject prefab = iconUndiscoveredPrefab;

        if (m_Arbres[treeId].isDiscovered)
        {
            prefab = iconDiscoveredPrefab;
            prefab.GetComponentInChildren<Text>().text = m_Arbres[treeId].name;
        }

        return Instantiate(prefab);
    }

    /// <summary>
    /// Casts 10 units from the controller against treeLayerMask. It hides the icon on a miss, and
    /// on a hit pulls it back toward the controller by iconOffset; for example, a hit at (0, 2, 10)
    /// aimed along +z with an offset of 0.3 gives (0, 2, 9.7).
    /// </summary>
    void TrackTreeIcon(XRBaseInteractor interactor, GameObject icon, int treeId)
    {
        if(treeId == -1) return;
        if (icon == null || interactor == null) return;

        Transform controllerTransform = interactor.transform;
        RaycastHit hit;

        // Raycast depuis la manette pour suivre l'arbre visé
        if (Physics.Raycast(controllerTransform.position, controllerTransform.forward, out hit, 10f, treeLayerMask))
        {
            icon.SetActive(true);

            // Position : point d'impact + offset
            Vector3 rayDirection = controllerTransform.forward.normalized;
            icon.transform.position = hit.point - (rayDirection * iconOffset);

            // Rotation : icône tourne toujours vers la caméra en Y seulement
            Vector3 toCamera = (cameraXR.transform.position - icon.transform.position);
            // The icon turns toward the camera on yaw only, then the 180 degree turn leaves its
            // forward axis pointing away from the camera.
            toCamera.y = 0;
            if (toCamera.sqrMagnitude > 0.001f)
            {
                icon.transform.rotation = Quaternion.LookRotation(toCamera, Vector3.up);
            }
            // Optionnel si tu veux garder le même alignement que l'arbre
            icon.transform.rotation *= Quaternion.Euler(0, 180f, 0);

        }
        else
        {
            icon.SetActive(false);
        }
    }
    // func aide controller
    void OnA(InputAction.CallbackContext ctx)
    {
        if (loader.activeSelf || isInit) return;
    }
    void OnX(InputAction.CallbackContext ctx)
    {
        if (loader.activeSelf || isInit) return;
    }
    void OnMenu(InputAction.CallbackContext ctx)
    {
        // Menu presses are ignored while the loader is visible or setup is running.
        if (loader.activeSelf || isInit) return;
        PauseMenu();
    }
    // FOReACH BTNDESSIN

    public void activateDessin(int id = -1)
    {
        // Marks the drawing discovered and recounts, then opens the drawings tab with this
        // drawing's detail and the other back button (btnlist false), and marks the game unsaved.
        if (id == -1) return;
        m_Dessins[id].isDiscovered = true;
        m_Dessins[id].btnDessin.GetComponent<BtnDessin>().activateBtn();
        discoveredDessins = 0;
        foreach (listDessins dessin in m_Dessins)
        {
            if (dessin.isDiscovered) discoveredDessins++;
        }

        updateSliders();

        setPause(true);
        ShowPauseMenu(1);
        showDessin(id, false);
        isSaved = false;
    }
    /// <summary>
    /// btnlist chooses which of the two back buttons is shown. The audio player is hidden when the
    /// drawing has no clip. The source button is remembered so hideDessin can return gamepad focus
    /// to it.
    /// </summary>
    public void showDessin(int id = -1, bool btnlist = true)
    {
        detailViewDessin.SetActive(true);
        btnDessinRetour.SetActive(btnlist);
        btnDessinRetourListe.SetActive(!btnlist);
        dessinImage.sprite = m_Dessins[id].dessinHD;
        dessinAuteur.text = "Dessiné par : " + m_Dessins[id].author;

        if (m_Dessins[id].audio == null)
        {
            audioPlayerDessin.SetActive(false);
        }
        else
        {
            audioPlayerDessin.SetActive(true);
            audioPlayerDessin.GetComponent<audioDessinPlayer>().clip = m_Dessins[id].audio;
        }
        if(!isVR)
        {
            if (Gamepad.current != null)
            {
                if (btnlist)
                {
                    btnDessinRetour.GetComponentInChildren<Button>().Select();
                    btnDessinRetour.GetComponentInChildren<HoverSelectorShow>().OnSelect(null);
                }
                else
                {
                    btnDessinRetourListe.GetComponentInChildren<Button>().Select();
                    btnDessinRetourListe.GetComponentInChildren<HoverSelectorShow>().OnSelect(null);
                }
            }
        }
        sourceBtnDessin = m_Dessins[id].btnDessin.GetComponent<Button>();
    }
    public void hideDessin()
    {
        // Closes the detail and its audio player, then, for a gamepad, returns focus to the button
        // that opened it.
        detailViewDessin.SetActive(false);
        audioPlayerDessin.SetActive(false);
        if(!isVR)
        {
            if (Gamepad.current != null && sourceBtnDessin != null)
            {
                sourceBtnDessin.Select();
                sourceBtnDessin.GetComponentInChildren<HoverSelectorShow>().OnSelect(null);
            }
        }
        sourceBtnDessin = null;
    }
    //found sculpt
    public void activateSculpt(int id = -1)
    {
        // Already discovered sculptures return here, so the notification plays only once per
        // sculpture.
        if (id == -1 || m_Sculptures[id].isDiscovered) return;

        if (!m_Sculptures[id].isDiscovered)
        {
            if (isVR)
            {
                sculptureNota.Play("newsculpt_vr");
            }
            else
            {
                sculptureNota.Play("newsculpt");
            }
        }
        m_Sculptures[id].isDiscovered = true;
        m_Sculptures[id].btnMap.GetComponent<Button>().interactable = true;
        discoveredSculptures = 0;
        foreach (listSculpt sculpt in m_Sculptures)
        {
            if (sculpt.isDiscovered) discoveredSculptures++;
        }

        updateSliders();

        // The player's position at the moment of discovery becomes that sculpture's teleport
        // destination and is saved with it.
        m_Sculptures[id].teleporterCollider = isVR ? XROrigin.transform.position : GetComponent<MiniMap>().player.transform.position;
        isSaved = false;
    }
    public void confirmTeleportToSculpt(int id = -1, Button oldSelectedBtn = null)
    {
        // 999 asks to confirm a return to the start point. -1 or an undiscovered sculpture opens
        // nothing.
        if (id == 999)
        {
            // point depart
            confirmBoxText.text = "Revenir au point de départ ?";
        } else if (id == -1 || !m_Sculptures[id].isDiscovered) return;
        else
        {
            confirmBoxText.text = "Se téléporter vers " + m_Sculptures[id].name + " ?";
        }

        idToTeleport = id;
        confirmBox.SetActive(true);
        confirmOui.SetActive(true);
        // Clearing the listeners first keeps repeated openings from stacking several teleport
        // handlers on one button.
        confirmOui.GetComponent<Button>().onClick.RemoveAllListeners();
        confirmOui.GetComponent<Button>().onClick.AddListener(validConfirmTeleportToSculpt);
        confirmNon.SetActive(true);
        confirmNon.GetComponent<Button>().onClick.RemoveAllListeners();
        confirmNon.GetComponent<Button>().onClick.AddListener(() => { closeConfirm(oldSelectedBtn); });
        confirmOk.SetActive(false);
        if (!isVR)
        {
            if (Gamepad.current != null)
            {
                confirmNon.GetComponent<Button>().Select();
                confirmNon.GetComponent<HoverSelectorShow>().OnSelect(null);
            }
        }
    }
    public void validConfirmTeleportToSculpt()
    {
        // Clears stopCounter so the completion countdown can run again after the teleport.
        stopCounter = false;
        StartCoroutine(_validConfirmTeleportToSculpt());
    }
    /// <summary>
    /// Moves the player while the pause is still on, which on desktop has the CharacterController
    /// disabled. It turns the player toward the sculpture on the horizontal plane, runs the
    /// sculpture's activators, then after 0.25 seconds toggles the pause off.
    /// </summary>
    IEnumerator _validConfirmTeleportToSculpt()
    {
        Transform playerTransform = isVR ? XROrigin.transform : GetComponent<MiniMap>().player.transform;
        if (idToTeleport == 999)
        {
            // point depart
            playerTransform.position = playerStartPos;
            playerTransform.rotation = playerStartRot;
        }
        else
        {
            Transform sculptureTransform = m_Sculptures[idToTeleport].sculpture.transform;
            playerTransform.position = m_Sculptures[idToTeleport].teleporterCollider;

            Vector3 dir = sculptureTransform.position - playerTransform.position;
            dir.y = 0; // On ignore la composante verticale
            // When the destination is directly above or below the sculpture, the player's current
            // rotation is kept.
            if (dir != Vector3.zero)
            {
                playerTransform.rotation = Quaternion.LookRotation(dir);
            }
            if (m_Sculptures[idToTeleport].activateObjects.Length != 0)
            {
                foreach(activateObjects activator in m_Sculptures[idToTeleport].activateObjects)
                {
                    activator.forceActivate();
                }
            }
        }
        confirmBox.SetActive(false);
        idToTeleport = -1;
        yield return new WaitForSeconds(0.25f);
        PauseMenu();
        if (!isVR)
        {
            // Clears GC.isInWater on desktop after the teleport.
            GC.isInWater = false;
        }
    }

    /// <summary>
    /// Called every frame after setup. Once the gallery is shown, it keeps the gallery and its map
    /// button active; otherwise it hides them and runs the completion countdown, unless a cinematic
    /// is running.
    /// </summary>
    void showIxrilix()
    {
        if (ixrilixShow)
        {
            galerieIxrilix.SetActive(true);
            cameraCinematique.SetActive(false);
            btnIxrilixIntoMap.SetActive(true);
            // With no recorded teleport point, the map button stays visible but greyed out with
            // the undiscovered image.
            if (ixrilixTP == Vector3.zero)
            {
                btnIxrilixIntoMap.GetComponent<Button>().interactable = false;
                btnIxrilixIntoMap.GetComponent<Image>().sprite = imgIxrilixUndiscovered;
                btnIxrilixIntoMap.transform.GetChild(0).GetComponent<Image>().sprite = imgIxrilixUndiscovered;
            }
            else
            {
                btnIxrilixIntoMap.GetComponent<Button>().interactable = true;
                btnIxrilixIntoMap.GetComponent<Image>().sprite = imgIxrilixDiscovered;
                btnIxrilixIntoMap.transform.GetChild(0).GetComponent<Image>().sprite = imgIxrilixDiscovered;
            }
        }
        else
        {
            if (cinematiqueIxrilix || cinematiqueSculpture) return;

            galerieIxrilix.SetActive(false);
            cameraCinematique.SetActive(false);
            btnIxrilixIntoMap.SetActive(false);

            // Counts time only while unpaused, with stopCounter off and every tree, drawing and
            // sculpture discovered; for example, five unbroken seconds under those conditions
            // start the cinematic.
            if (!stopCounter && !isPause && discoveredTrees == m_Arbres.Length && discoveredDessins == m_Dessins.Length && discoveredSculptures == m_Sculptures.Length)
            {
                ixrilixCounter += Time.deltaTime;
            }
            else
            {
                ixrilixCounter = 0;
            }

            // The flag is set before the coroutine starts, so from the next frame showIxrilix
            // returns early and the cinematic starts only once.
            if (ixrilixCounter >= 5)
            {
                cinematiqueIxrilix = true;
                StartCoroutine(CinematiqueIxrilix());
            }
        }
    }
    IEnumerator CinematiqueIxrilix()
    {
        // Setting isPause directly, rather than through setPause, blocks pointing and the
        // countdown without opening the pause canvas.
        cinematiqueIxrilix = true;
        // Setting isPause blocks tree pointing, the ixrilix counter and pause-state logic while
        // the cinematic runs.
        isPause = true;

        if (!isVR)
        {
            if (isMobile)
            {
                ResetMobileInputs(false);
            }
            fpsController.enabled = false;
            controller.enabled = false;
        }
        // Fades to black over 0.5 seconds, then swaps the player view for the cinematic camera
        // while the fade clears.
        fader = true;
        yield return new WaitForSeconds(0.5f); // délai intro

        fader = false;
        galerieIxrilix.SetActive(true);
        cameraCinematique.SetActive(true);
        if (!isVR)
        {
            playerScreen.SetActive(false);
        }
        else
        {
            playerVR.SetActive(false);
        }
        ixrilixAnim.Play("ixrilix_show");

        yield return null;

        if (isVR)
        {
            // In VR, turns the gallery's XR origin by the signed yaw between the cinematic
            // camera's forward and the look-at point; for example, facing +z with the target
            // toward +x gives 90 degrees.
            XROrigin xrOrigin = galerieIxrilix.GetComponentInChildren<XROrigin>();

            // Calculer la direction désirée (vers un point)
            Vector3 forward = (lookAtCinematique.transform.position - cameraCinematique.transform.position);
            forward.y = 0;

            // Obtenir la direction actuelle du regard
            Vector3 playerForward = cameraCinematique.transform.forward;
            playerForward.y = 0;

            // Stops here when either direction is nearly vertical, where no yaw can be derived.
            if (forward.sqrMagnitude < 0.0001f || playerForward.sqrMagnitude < 0.0001f)
                yield break;

            // Calculer l'angle à appliquer
            float angle = Vector3.SignedAngle(playerForward, forward, Vector3.up);

            // Appliquer la rotation sur l'axe Y du parent
            xrOrigin.transform.Rotate(0, angle, 0, Space.World);
        }
        // attente fin anim
        yield return new WaitForSeconds(ixrilixAnim["ixrilix_show"].length);

        // recup player
        fader = true;
        // After the animation, fades out for 0.5 seconds before giving the view back to the
        // player.
        yield return new WaitForSeconds(0.5f); // fading

        fader = false;
        cameraCinematique.SetActive(false);
        if (!isVR)
        {
            playerScreen.SetActive(true);
        }
        else
        {
            playerVR.SetActive(true);
        }

        // From now on showIxrilix takes its shown branch, so the cinematic does not run again.
        ixrilixShow = true;
        cinematiqueIxrilix = false;
        if (!isVR)
        {
            fpsController.enabled = true;
            controller.enabled = true;
        }
        isPause = false;
    }
    public void activateIxrilixTP()
    {
        // Only the first call records the player position as the gallery teleport point.
        if (ixrilixTP == Vector3.zero)
        {
            ixrilixTP = isVR ? XROrigin.transform.position : GetComponent<MiniMap>().player.transform.position;
            isSaved = false;
        }
    }
    public void confirmTeleportToIxrilix(Button oldSelectedBtn = null)
    {
        // Same dialog pattern as the sculpture teleport, with the Yes button wired to the gallery
        // teleport.
        confirmBoxText.text = "Se téléporter à la galerie ?";

        confirmBox.SetActive(true);
        confirmOui.SetActive(true);
        confirmOui.GetComponent<Button>().onClick.RemoveAllListeners();
        confirmOui.GetComponent<Button>().onClick.AddListener(validConfirmTeleportToIxrilix);
        confirmNon.SetActive(true);
        confirmNon.GetComponent<Button>().onClick.RemoveAllListeners();
        confirmNon.GetComponent<Button>().onClick.AddListener(() => { closeConfirm(oldSelectedBtn); });
        confirmOk.SetActive(false);
        if (!isVR)
        {
            if (Gamepad.current != null)
            {
                confirmNon.GetComponent<Button>().Select();
                confirmNon.GetComponent<HoverSelectorShow>().OnSelect(null);
            }
        }
    }
    public void validConfirmTeleportToIxrilix()
    {
        // func additionnelle
        stopCounter = false;
        StartCoroutine(_validConfirmTeleportToIxrilix());
    }
    IEnumerator _validConfirmTeleportToIxrilix()
    {
        Transform playerTransform = isVR ? XROrigin.transform : GetComponent<MiniMap>().player.transform;
        playerTransform.position = ixrilixTP;
        Vector3 dir = ixrilixAnim.transform.position - playerTransform.position;
        dir.y = 0; // On ignore la composante verticale

        if (isVR)
        {
            // In VR, the body's yaw is set so that the head, not the body, faces the gallery: body
            // yaw = target yaw - (head yaw - body yaw). For example, a target of 90, head at 30
            // and body at 10 give 70, which puts the head at 90.
            if (dir.sqrMagnitude > 0.001f)
            {
                // 1. Calcul de la rotation globale vers la cible
                Quaternion rotation = Quaternion.LookRotation(dir.normalized);

                // 2. Décalage de lacet entre le casque et le corps
                float headYawOffset = Camera.main.transform.eulerAngles.y - playerTransform.eulerAngles.y;

                // 3. Appliquer la rotation corrigée au corps
                playerTransform.rotation = Quaternion.Euler(
                    0f,
                    rotation.eulerAngles.y - headYawOffset,
                    0f
                );
            }
        }
        else
        {
            if (dir != Vector3.zero)
            {
                playerTransform.rotation = Quaternion.LookRotation(dir);
            }
        }

        confirmBox.SetActive(false);
        idToTeleport = -1;
        yield return new WaitForSeconds(0.25f);
        PauseMenu();
        // As with the sculpture teleport, waits 0.25 seconds, toggles the pause off and, on
        // desktop, clears GC.isInWater.
        if(!isVR)
        {
            GC.isInWater = false;
        }
    }

    public void DisablePlayer(bool disableFPSController = true)
    {
        if (!isVR)
        {
            if (isMobile)
            {
                ResetMobileInputs(false);
                UiMobile.SetActive(false);
            }
            if (disableFPSController) fpsController.enabled = false;
            controller.enabled = false;
        }
        else
        {
            playerVR.GetComponentInChildren<GravityProvider>().enabled = false;
            foreach(ControllerInputActionManager man in playerVR.GetComponentsInChildren<ControllerInputActionManager>())
            {
                foreach(Transform child in man.GetComponentsInChildren<Transform>(true))
                {
                    child.gameObject.layer = 1; // ignore raycast
                }
            }
        }
    }

    public void EnablePlayer()
    {
        // Reverses DisablePlayer. In VR every controller object goes to layer 11, whatever layer
        // it had before. On desktop, input is reset only through a StarterAssetsInputs on this
        // GameObject; when there is none, that step is skipped.
        if (!isVR)
        {
            fpsController.enabled = true;
            controller.enabled = true;

            if (isMobile)
            {
                UiMobile.SetActive(true);
                ResetMobileInputs(false);
            }
            else
            {
                StarterAssetsInputs inputs = GetComponent<StarterAssetsInputs>();
                if (inputs != null)
                {
                    inputs.ResetInputs();
                }
            }
        }
        else
        {
            playerVR.GetComponentInChildren<GravityProvider>().enabled = true;
            foreach (ControllerInputActionManager man in playerVR.GetComponentsInChildren<ControllerInputActionManager>())
            {
                foreach (Transform child in man.GetComponentsInChildren<Transform>(true))
                {
                    child.gameObject.layer = 11;
                }
            }
        }
    }

    ResettableOnScreenStick moveUiMobile;
    ResettableOnScreenStick lookUiMobile;
    ResettableOnScreenButton sprintUiMobile;

    /// <summary>
    /// Does nothing outside non-VR mobile. When isSecure is false it also requests a second reset
    /// on the next frame, which Update performs with isSecure true.
    /// </summary>
    void ResetMobileInputs(bool isSecure = false)
    {
        if(!isVR && isMobile)
        {
            moveUiMobile.ResetJoystick();
            lookUiMobile.ResetJoystick();
            sprintUiMobile.ResetButton();
            requestResetController = !isSecure;
        }
    }
    /// <summary>
    /// Walks the hierarchy depth first and sets every descendant to the same layer.
    /// </summary>
    void SetLayerRecursively(GameObject obj, int newLayer)
    {
        obj.layer = newLayer;
        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
    public void closeConfirm(Button oldSelectedBtn = null)
    {
        // Also clears idToTeleport, so a later Yes cannot teleport to a cancelled target. With a
        // gamepad, focus returns to the given button.
        confirmBox.SetActive(false);
        idToTeleport = -1;
        if (oldSelectedBtn != null && Gamepad.current != null)
        {
            oldSelectedBtn.Select();
            oldSelectedBtn.GetComponent<HoverSelectorShow>().OnSelect(null);
        }
    }
    bool GetSafe(bool[] array, int index)
    {
        // Reads false for a null array or an index past the end, so shorter saves from an earlier
        // content set leave extra entries undiscovered.
        return array != null && index < array.Length && array[index];
    }

    /// <summary>
    /// Values are refreshed on every call, but maxima only when updateAll is true. The overall
    /// slider sums the three counts.
    /// </summary>
    public void updateSliders(bool updateAll = false)
    {
        percentSliderForTrees.value = discoveredTrees;
        if(updateAll) percentSliderForTrees.maxValue = nbTrees;
        percentSliderForTrees.GetComponent<ProgressPatch>().setValue();

        percentSliderForSculpt.value = discoveredSculptures;
        if (updateAll) percentSliderForSculpt.maxValue = m_Sculptures.Length;
        percentSliderForSculpt.GetComponent<ProgressPatch>().setValue();

        percentSliderForDessins.value = discoveredDessins;
        if (updateAll) percentSliderForDessins.maxValue = m_Dessins.Length;
        percentSliderForDessins.GetComponent<ProgressPatch>().setValue();

        percentSliderForAll.value = (discoveredTrees + discoveredSculptures + discoveredDessins);
        if (updateAll) percentSliderForAll.maxValue = (nbTrees + m_Sculptures.Length + m_Dessins.Length);
        percentSliderForAll.GetComponent<ProgressPatch>().setValue();
    }

    void ApplyFogSettings()
    {
        // Records the level so Update can detect the next change.
        lastQuality = QualitySettings.GetQualityLevel();
        float treeDistance = terrain.treeDistance;
        RenderSettings.fog = true;
        // Fog starts 64 + 32 × quality units away, and is pulled to 32 before the end when it
        // would reach it; for example, quality 3 gives 160, and with a tree distance of 150 and no
        // offset the end is 150, so the start becomes 118.
        float startFog = 64 + (32 * lastQuality);
        if (startFog >= treeDistance + offsetBrouillard)
        {
            startFog = treeDistance + offsetBrouillard - 32;
        }
        RenderSettings.fogStartDistance = startFog;
        RenderSettings.fogEndDistance = treeDistance + offsetBrouillard;
        if (!isVR)
        {
            cvc.m_Lens.FarClipPlane = treeDistance;
        }
        else
        {
            cameraXR.farClipPlane = treeDistance;
        }
        int quality = QualitySettings.GetQualityLevel();
        // Anisotropy is 2 at quality 0, 4 at quality 1 and 8 above, forced to 1 on mobile and VR.
        int anisotropy = quality == 0 ? 2 : quality == 1 ? 4 : 8;
        if (isMobile || isVR)
        {
            anisotropy = 1;
        }
        else
        {
            if (quality > 1)
            {
                Application.targetFrameRate = 120;
            }
            else
            {
                Application.targetFrameRate = 60;
            }
            // The quality level and frame rate are stored only on desktop.
            PlayerPrefs.SetInt(QUALITY_KEY, quality);
            PlayerPrefs.SetInt(QUALITY_INIT, quality);
            PlayerPrefs.Save();
        }

        // Appliquer aux layers du terrain
        TerrainLayer[] layers = terrain.terrainData.terrainLayers;
        foreach (var layer in layers)
        {
            // Null terrain layers or missing textures are skipped.
            if (layer?.diffuseTexture != null)
                layer.diffuseTexture.anisoLevel = anisotropy;

            if (layer?.normalMapTexture != null)
                layer.normalMapTexture.anisoLevel = anisotropy;
        }
    }

    // fonction pour qui go menu
    public void QuitGame()
    {
        confirmBox.SetActive(true);
        // The prompt adds the unsaved warning only when isSaved is false.
        string unsavedWarning = isSaved ? "" : " sans sauvegarder";
        confirmBoxText.text = "Quitter le jeu" + unsavedWarning + " ?";
        confirmOui.SetActive(true);
        confirmOui.GetComponent<Button>().onClick.RemoveAllListeners();
        confirmOui.GetComponent<Button>().onClick.AddListener(QuitGameDone);
        confirmNon.SetActive(true);
        confirmNon.GetComponent<Button>().onClick.RemoveAllListeners();
        confirmNon.GetComponent<Button>().onClick.AddListener(() => { closeConfirm(btnQuitIntoMenu); });
        confirmOk.SetActive(false);
        if (!isVR)
        {
            if (Gamepad.current != null)
            {
                confirmNon.GetComponent<Button>().Select();
                confirmNon.GetComponent<HoverSelectorShow>().OnSelect(null);
            }
        }
    }

    public void QuitGameDone()
    {
        // Application.Quit has no effect in the Unity Editor, so only the log line shows there.
        Application.Quit();
        Debug.Log("QUIT GAME");
    }





    // -------- SAVE/LOAD FUNCTIONS -------- //
    public void SaveGame()
    {
        // Writes the discovery flags in the same index order that Init reads them, together with
        // sculpture teleport points, the player pose, the minimap fog as PNG and the gallery
        // state.
        SaveData data = new SaveData();

        data.dessins = new bool[m_Dessins.Length];
        for (int i = 0; i < m_Dessins.Length; i++)
            data.dessins[i] = m_Dessins[i].isDiscovered;

        data.arbres = new bool[m_Arbres.Length];
        for (int i = 0; i < m_Arbres.Length; i++)
            data.arbres[i] = m_Arbres[i].isDiscovered;

        data.sculptures = new SculptureData[m_Sculptures.Length];
        for (int i = 0; i < m_Sculptures.Length; i++)
        {
            data.sculptures[i] = new SculptureData();
            data.sculptures[i].discovered = m_Sculptures[i].isDiscovered;
            data.sculptures[i].position = m_Sculptures[i].teleporterCollider;
        }

        MiniMap miniMap = GetComponent<MiniMap>();
        Transform playerTransform = isVR ? XROrigin.transform : miniMap.player.transform;
        data.playerPosition = playerTransform.position;
        data.playerRotation = playerTransform.rotation;
        data.fogTextureBytes = miniMap.fogTexture.EncodeToPNG();
        data.ixrilixTP = ixrilixTP;
        data.ixrilixShow = ixrilixShow;

        string json = JsonUtility.ToJson(data);
        // The file is overwritten each time; for example, slot 2 writes save_2.json in the
        // persistent data folder.
        string path = Application.persistentDataPath + "/save_" + slotSave + ".json";
        File.WriteAllText(path, json);

        Debug.Log("Sauvegardé : " + path);

        isSaved = true;

        // The confirmation shows only the OK button, which returns gamepad focus to the resume
        // button.
        confirmBox.SetActive(true);
        confirmBoxText.text = "Partie sauvegardée !";
        confirmOui.SetActive(false);
        confirmNon.SetActive(false);
        confirmOk.SetActive(true);
        confirmOk.GetComponent<Button>().onClick.RemoveAllListeners();
        confirmOk.GetComponent<Button>().onClick.AddListener(() => { closeConfirm(btnResumeIntoMenu); });
        if (!isVR)
        {
            if (Gamepad.current != null)
            {
                confirmOk.GetComponent<Button>().Select();
                confirmOk.GetComponent<HoverSelectorShow>().OnSelect(null);
            }
        }
    }

    public SaveData LoadGame()
    {
        // Must build the same path as SaveGame, or saves would never be found.
        string path = Application.persistentDataPath + "/save_" + slotSave + ".json";
        // A missing or damaged file means a new game, and Init then skips every restore step.
        if (!File.Exists(path)) return null;

        string json = File.ReadAllText(path);
        try { return JsonUtility.FromJson<SaveData>(json); }
        catch (System.ArgumentException) { return null; }
    }

}
