using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Scene 1's canvases and UI prefabs. Names tests can use:
///   canvasLoader/loader (sliderLoader); canvasNota (imageVignette, sculptureNota); canvasZoom
///   (oldZoom/titre, newZoom).
///   CanvasPause (its Canvas is canvasPause): tabs btnMap, btnSculptures, btnDessin, btnTree,
///   btnOptions over layerMap, layerSculptures, layerDessins, layerArbres, layerOptions;
///   rtButtons: btnResumeIntoMenu, btnSave, btnQuitIntoMenu (always shown); percentSliderForAll.
///   layerMap: carte_vide_pour_player (brouillard, playerIcon, btnIxrilixIntoMap, then one
///   buttonScluptForMap(Clone) per sculpture and the start button, the last of them).
///   layerSculptures: percentSliderForSculpt, contentForSculpt (sculptBtnPrefab(Clone)).
///   layerDessins: percentSliderForDessins, contentForDessins (dessinBtnPrefab(Clone)), detailViewDessin
///   (dessinImage, dessinAuteur, btnDessinRetour, btnDessinRetourListe, audioPlayerDessin).
///   layerArbres: percentSliderForTrees, contentForTrees (treeBtnPrefab(Clone)), detailView (arbreDessin,
///   arbreNom, arbreAuteur, RenderTree, btnTreeRetour, btnTreeRetourListe).
///   layerOptions: rtVolume (sliderVolumeGlobal, sliderVolumeAmbiant, sliderVolumeFx, sliderVolumeClips),
///   rtQuality (sliderQuality). confirmBox: confirmBoxText, confirmOui, confirmNon, confirmOk.
///   treeVisualizer (treeCamera, treeLoader) stands apart, under the world.
/// </summary>
public static partial class GameScene
{
    static RectTransform Rt(GameObject go) => (RectTransform)go.transform;
    static RectTransform Rt(Component c) => (RectTransform)c.transform;

    static void Stretch(GameObject go)
    {
        RectTransform rt = Rt(go);
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.offsetMin = Vector2.zero;
        rt.offsetMax = Vector2.zero;
    }

    static T Place<T>(T c, float x, float y, float w, float h) where T : Component
    {
        RectTransform rt = Rt(c);
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(w, h);
        return c;
    }

    static GameObject Panel(string name, Transform parent, string sprite = null)
    {
        GameObject go = Ui(name, parent, typeof(Image));
        if (sprite != null) go.GetComponent<Image>().sprite = Sprite(sprite);
        return go;
    }

    /// <summary>A button whose children are an icon image (child 0) then a label (child 1).</summary>
    static Button IconButton(string name, Transform parent, string label, string icon = null)
    {
        Button b = Button(name, parent);
        Ui("Icon", b.transform, typeof(Image)).GetComponent<Image>().sprite = icon != null ? Sprite(icon) : null;
        Text("Label", b.transform, label);
        return b;
    }

    static Button Hover(Button b, bool disableUnderConfirm = false)
    {
        b.gameObject.AddComponent<HoverSelectorShow>().disableIfConfirmBoxIsVisible = disableUnderConfirm;
        return b;
    }

    /// <summary>A progress slider with its end pieces and value text (ProgressPatch).</summary>
    static Slider Progress(string name, Transform parent, string label, bool percent)
    {
        // A roomy maximum until updateSliders(true) sets the real one, so loaded counts are not clamped.
        Slider s = Slider(name, parent, 100);
        var patch = s.gameObject.AddComponent<ProgressPatch>();
        patch.left = Panel("left", s.transform);
        patch.right = Panel("right", s.transform);
        patch.textValue = Text("valeur", s.transform, "");
        patch.labelToAdd = label;
        patch.inPercent = percent;
        return s;
    }

    /// <summary>A scroll view whose content, top-left anchored, receives the list buttons.</summary>
    static GameObject ScrollList(string name, Transform parent, string contentName, float height = 700)
    {
        GameObject scroll = Ui(name, parent, typeof(Image), typeof(ScrollRect));
        Place(Rt(scroll), 0, -60, 1500, height);
        GameObject viewport = Ui("viewport", scroll.transform, typeof(Image));
        Stretch(viewport);
        GameObject content = Ui(contentName, viewport.transform);
        RectTransform rt = Rt(content);
        rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0, 1);
        rt.sizeDelta = new Vector2(1500, 700);
        var sr = scroll.GetComponent<ScrollRect>();
        sr.viewport = Rt(viewport);
        sr.content = rt;
        return content;
    }

    static void BuildUi(GameManager gm)
    {
        // Loader: its slider rises from 90 to 100 while Init runs, then the whole fades.
        Canvas canvasLoader = Canvas("canvasLoader");
        gm.canvasLoader = canvasLoader;
        GameObject loader = Panel("loader", canvasLoader.transform, "fond_chargement");
        Stretch(loader);
        GameObject bar = Ui("LoaderBar", loader.transform);
        Slider("sliderLoader", bar.transform, 100).value = 90;
        gm.loader = loader;
        gm.tunellingVignette = new Material(Shader.Find("VR/TunnelingVignette")) { name = "TunnelingVignette" };

        // Notifications: child 0 of child 0 is the screen fader (hidden in VR, as imageVignette).
        Canvas canvasNota = Canvas("canvasNota");
        gm.canvasNota = canvasNota;
        GameObject nota = Ui("nota", canvasNota.transform);
        Stretch(nota);
        GameObject vignette = Panel("imageVignette", nota.transform);
        Stretch(vignette);
        vignette.GetComponent<Image>().color = Color.black;
        gm.imageVignette = vignette.GetComponent<Image>();
        GameObject sculptureNota = Panel("sculptureNota", nota.transform, "nota_sculpture");
        Place(Rt(sculptureNota), 0, 400, 600, 120);
        Text("notaText", sculptureNota.transform, "Nouvelle sculpture découverte !");
        gm.sculptureNota = Anim(sculptureNota, ("newsculpt", 3f), ("newsculpt_vr", 3f));

        // Zoom hint over a tree in reach: the name when found, else the "new" hint.
        Canvas canvasZoom = Canvas("canvasZoom");
        gm.canvasZoom = canvasZoom.gameObject;
        GameObject oldZoom = Panel("oldZoom", canvasZoom.transform, "zoom_loupe");
        gm.titre = Text("titre", oldZoom.transform, "");
        gm.oldZoom = oldZoom;
        GameObject newZoom = Panel("newZoom", canvasZoom.transform, "zoom_nouveau");
        Text("newZoomText", newZoom.transform, "Nouvel arbre ! Cliquer pour le découvrir");
        gm.newZoom = newZoom;

        BuildPause(gm);
        BuildPrefabs(gm);
    }

    static void BuildPause(GameManager gm)
    {
        Canvas canvas = Canvas("CanvasPause");
        GameObject pause = canvas.gameObject;
        gm.canvasPause = canvas;
        gm.CanvasPause = pause;
        Anim(pause, ("pauseStart", 0.3f), ("pauseEnd", 0.3f));
        Transform root = pause.transform;
        Stretch(Panel("fondPause", root, "fond_pause"));

        GameObject header = Ui("header", root);
        Place(Rt(header), 0, 480, 1920, 120);
        gm.percentSliderForAll = Progress("percentSliderForAll", header.transform, "Découvertes", true);

        // Tabs: each shows its layer (BtnMenus); child 0 is the icon BtnMenus colours.
        GameObject tabs = Ui("onglets", root);
        Place(Rt(tabs), 0, 380, 1500, 100);
        GameObject[] layers =
        {
            Ui("layerMap", root), Ui("layerSculptures", root), Ui("layerDessins", root), Ui("layerArbres", root), Ui("layerOptions", root),
        };
        string[] tabNames = { "btnMap", "btnSculptures", "btnDessin", "btnTree", "btnOptions" };
        string[] tabLabels = { "Carte", "Sculptures", "Dessins", "Arbres", "Options" };
        var tabButtons = new GameObject[layers.Length];
        for (int i = 0; i < layers.Length; i++)
        {
            Stretch(layers[i]);
            Button tab = Hover(IconButton(tabNames[i], tabs.transform, tabLabels[i], "onglet_" + tabLabels[i].ToLowerInvariant()));
            Place(tab, -600 + 300 * i, 0, 280, 90);
            var menu = tab.gameObject.AddComponent<BtnMenus>();
            menu.GM = gm;
            menu.layer = layers[i];
            tab.onClick.AddPersistentListener(menu, "clickBtn");
            tabButtons[i] = tab.gameObject;
        }
        gm.layersMenus = layers;
        gm.btnMenus = tabButtons;
        gm.btnMap = tabButtons[0].GetComponent<BtnMenus>();
        gm.btnDessin = tabButtons[2].GetComponent<BtnMenus>();
        gm.btnTree = tabButtons[3].GetComponent<BtnMenus>();

        // The side buttons, shown on every tab.
        GameObject rtButtons = Ui("rtButtons", root);
        RectTransform rb = Rt(rtButtons);
        rb.anchorMin = new Vector2(0.8f, 0);
        rb.anchorMax = new Vector2(1, 1);
        gm.rtButtons = rtButtons;
        Button resume = Hover(Button("btnResumeIntoMenu", rtButtons.transform, "Reprendre"), true);
        resume.onClick.AddPersistentListener(gm, "PauseMenu");
        gm.btnResumeIntoMenu = resume;
        Button save = Hover(Button("btnSave", rtButtons.transform, "Sauvegarder"));
        save.gameObject.AddComponent<activateSaveBtn>().GM = gm;
        save.onClick.AddPersistentListener(gm, "SaveGame");
        Button quit = Hover(Button("btnQuitIntoMenu", rtButtons.transform, "Quitter"), true);
        quit.onClick.AddPersistentListener(gm, "QuitGame");
        gm.btnQuitIntoMenu = quit;
        Place(resume, 0, 200, 300, 80);
        Place(save, 0, 0, 300, 80);
        Place(quit, 0, -200, 300, 80);

        BuildMapLayer(gm, layers[0].transform);

        Transform sculptLayer = layers[1].transform;
        gm.percentSliderForSculpt = Progress("percentSliderForSculpt", sculptLayer, "Sculptures", false);
        gm.contentForSculpt = ScrollList("scrollSculptures", sculptLayer, "contentForSculpt");

        BuildDessinsLayer(gm, layers[2].transform);
        BuildTreesLayer(gm, layers[3].transform);
        BuildOptionsLayer(gm, layers[4].transform);

        GameObject confirmBox = Panel("confirmBox", root, "fond_confirmation");
        Place(Rt(confirmBox), 0, 0, 800, 300);
        gm.confirmBox = confirmBox;
        gm.confirmBoxText = Text("confirmBoxText", confirmBox.transform, "");
        gm.confirmOui = Hover(Button("confirmOui", confirmBox.transform, "Oui")).gameObject;
        gm.confirmNon = Hover(Button("confirmNon", confirmBox.transform, "Non")).gameObject;
        gm.confirmOk = Hover(Button("confirmOk", confirmBox.transform, "OK")).gameObject;
    }

    static void BuildMapLayer(GameManager gm, Transform layer)
    {
        GameObject carte = Panel("carte", layer, "carte_fond");
        Place(Rt(carte), -150, -80, 820, 820);
        // Sculpture and start buttons are made in here; BtnSculpt reads this exact name.
        GameObject map = Panel("carte_vide_pour_player", carte.transform, "carte_ile");
        Place(Rt(map), 0, 0, 800, 800);
        gm.carteVidePourPlayer = map;
        GameObject fog = Panel("brouillard", map.transform);
        Stretch(fog);
        GameObject icon = Panel("playerIcon", map.transform, "icone_joueur");
        Place(Rt(icon), 0, 0, 32, 32);
        MiniMap miniMap = gm.GetComponent<MiniMap>();
        miniMap.sourceImage = fog.GetComponent<Image>();
        miniMap.playerIcon = Rt(icon);

        gm.iconStart = Sprite("icone_depart");
        gm.imgIxrilixDiscovered = Sprite("ixrilix_decouvert");
        gm.imgIxrilixUndiscovered = Sprite("ixrilix_inconnu");
        Button ixrilix = Hover(Button("btnIxrilixIntoMap", map.transform));
        Ui("Icon", ixrilix.transform, typeof(Image));
        Place(ixrilix, 240, -240, 64, 64);
        var btn = ixrilix.gameObject.AddComponent<BtnIxrilix>();
        btn.GM = gm;
        ixrilix.onClick.AddPersistentListener(btn, "clickBtn");
        gm.btnIxrilixIntoMap = ixrilix.gameObject;
    }

    static void BuildDessinsLayer(GameManager gm, Transform layer)
    {
        gm.percentSliderForDessins = Progress("percentSliderForDessins", layer, "Dessins", false);
        // Its viewport is shorter than a row of buttons (150 px, 15 px down), so a selection scrolls.
        gm.contentForDessins = ScrollList("scrollDessins", layer, "contentForDessins", 150);

        GameObject detail = Panel("detailViewDessin", layer, "fond_detail");
        Place(Rt(detail), 0, -60, 1500, 700);
        gm.detailViewDessin = detail;
        gm.dessinImage = Place(Panel("dessinImage", detail.transform).GetComponent<Image>(), -300, 0, 500, 600);
        gm.dessinAuteur = Text("dessinAuteur", detail.transform, "");
        Button back = Hover(Button("btnDessinRetour", detail.transform, "Retour"));
        back.onClick.AddPersistentListener(gm, "hideDessin");
        gm.btnDessinRetour = back.gameObject;
        Button backList = Hover(Button("btnDessinRetourListe", detail.transform, "Retour à la liste"));
        backList.onClick.AddPersistentListener(gm, "hideDessin");
        gm.btnDessinRetourListe = backList.gameObject;

        // The recording player: play/pause button (play icon, pause icon), progress slider, "mm:ss".
        GameObject player = Ui("audioPlayerDessin", detail.transform, typeof(AudioSource), typeof(audioDessinPlayer));
        player.GetComponent<AudioSource>().playOnAwake = false;
        player.GetComponent<audioDessinPlayer>().GM = gm;
        Button play = Button("btnPlay", player.transform);
        Panel("imgPlay", play.transform, "icone_lecture");
        Panel("imgPause", play.transform, "icone_pause");
        Slider("sliderAudio", player.transform, 1);
        Text("timeText", player.transform, "00:00");
        gm.audioPlayerDessin = player;
    }

    static void BuildTreesLayer(GameManager gm, Transform layer)
    {
        gm.percentSliderForTrees = Progress("percentSliderForTrees", layer, "Arbres", false);
        gm.contentForTrees = ScrollList("scrollArbres", layer, "contentForTrees");

        GameObject detail = Panel("detailView", layer, "fond_detail");
        Place(Rt(detail), 0, -60, 1500, 700);
        gm.detailView = detail;
        gm.arbreDessin = Place(Panel("arbreDessin", detail.transform).GetComponent<Image>(), -450, 0, 400, 600);
        gm.arbreNom = Text("arbreNom", detail.transform, "");
        gm.arbreAuteur = Text("arbreAuteur", detail.transform, "");
        Button back = Hover(Button("btnTreeRetour", detail.transform, "Retour"));
        back.onClick.AddPersistentListener(gm, "hideTreeIntoMenu");
        gm.btnTreeRetour = back.gameObject;
        Button backList = Hover(Button("btnTreeRetourListe", detail.transform, "Retour à la liste"));
        backList.onClick.AddPersistentListener(gm, "hideTreeIntoMenu");
        gm.btnTreeRetourListe = backList.gameObject;

        // The viewer: a camera away from the world renders treeLoader's LOD0 copy to RenderTree.
        var texture = new RenderTexture(512, 512, 16) { name = "RenderTree" };
        GameObject view = Ui("RenderTree", detail.transform, typeof(RawImage));
        Place(Rt(view), 300, 0, 600, 600);
        view.GetComponent<RawImage>().texture = texture;
        GameObject visualizer = Obj("treeVisualizer", null);
        visualizer.transform.position = new Vector3(100, -100, 100);
        GameObject camera = Obj("treeCamera", visualizer.transform, typeof(Camera));
        camera.transform.localPosition = new Vector3(0, 0, -3);
        camera.GetComponent<Camera>().targetTexture = texture;
        camera.GetComponent<Camera>().cullingMask = LayerMask.GetMask("UI");
        Obj("treeLight", visualizer.transform, typeof(Light));
        GameObject loader = Obj("treeLoader", visualizer.transform);
        loader.layer = LayerMask.NameToLayer("UI");
        gm.treeVisualizer = visualizer;
        gm.treeLoader = loader;
    }

    static void BuildOptionsLayer(GameManager gm, Transform layer)
    {
        GameObject rtVolume = Ui("rtVolume", layer);
        RectTransform rv = Rt(rtVolume);
        rv.anchorMin = new Vector2(0, 0);
        rv.anchorMax = new Vector2(0.5f, 1);
        gm.rtVolume = rtVolume;
        GameObject rtQuality = Ui("rtQuality", layer);
        RectTransform rq = Rt(rtQuality);
        rq.anchorMin = new Vector2(0.5f, 0);
        rq.anchorMax = new Vector2(0.8f, 1);
        gm.rtQuality = rtQuality;

        // Each slider starts at its setting's value, so remoteSlider's first Update leaves it armed.
        void Setting(string name, Transform parent, string label, remoteSlider.setVariable variable, float max, bool whole, float y, float value)
        {
            Place(Text(name + "Label", parent, label), 0, y + 40, 500, 40);
            Slider s = Place(Hover(Slider(name, parent, max, whole)), 0, y, 500, 40);
            s.value = value;
            var remote = s.gameObject.AddComponent<remoteSlider>();
            remote.GM = gm;
            remote.varForSlider = variable;
            s.onValueChanged.AddPersistentListener(remote, "setValueFromVar");
        }
        Setting("sliderVolumeGlobal", rtVolume.transform, "Volume général", remoteSlider.setVariable.VolumeGlobal, 1, false, 150, gm.volumeGlobal);
        Setting("sliderVolumeAmbiant", rtVolume.transform, "Ambiance", remoteSlider.setVariable.VolumeAmbiant, 1, false, 50, gm.volumeAmbiant);
        Setting("sliderVolumeFx", rtVolume.transform, "Effets", remoteSlider.setVariable.VolumeFx, 1, false, -50, gm.volumeFx);
        Setting("sliderVolumeClips", rtVolume.transform, "Enregistrements", remoteSlider.setVariable.VolumeClips, 1, false, -150, gm.volumeClips);
        Setting("sliderQuality", rtQuality.transform, "Qualité", remoteSlider.setVariable.QualityLevel, QualitySettings.names.Length - 1, true, 150, QualitySettings.GetQualityLevel());
    }

    static Slider Hover(Slider s)
    {
        s.gameObject.AddComponent<HoverSelectorShow>().disableIfConfirmBoxIsVisible = true;
        return s;
    }

    /// <summary>The list and map buttons, the VR tree icons and the hover selector, as prefab assets.</summary>
    static void BuildPrefabs(GameManager gm)
    {
        // Tree list button: its own Text is the label BtnTree writes ("?" or the name), found by
        // GetComponentInChildren even while the menu is hidden (the object called on is always
        // searched); child 0 is the miniature.
        Button tree = Hover(Ui("treeBtnPrefab", null, typeof(Text), typeof(Button)).GetComponent<Button>());
        Engine.Prefab(tree.gameObject);
        tree.GetComponent<Text>().text = "?";
        Place(tree, 0, 0, 200, 200);
        Ui("Miniature", tree.transform, typeof(Image));
        var btnTree = tree.gameObject.AddComponent<BtnTree>();
        tree.gameObject.AddComponent<AutoScrollToSelected>();
        tree.onClick.AddPersistentListener(btnTree, "clickBtn");
        gm.treeBtnPrefab = tree.gameObject;

        // Drawing list button: child 0 the "?" shown while unknown, child 1 the preview (child 0 its image).
        Button dessin = Hover(Button("dessinBtnPrefab", null));
        Engine.Prefab(dessin.gameObject);
        Place(dessin, 0, 0, 150, 150);
        Text("Inconnu", dessin.transform, "?");
        GameObject preview = Panel("Apercu", dessin.transform, "cadre_dessin");
        Ui("Dessin", preview.transform, typeof(Image));
        var btnDessin = dessin.gameObject.AddComponent<BtnDessin>();
        dessin.gameObject.AddComponent<AutoScrollToSelected>();
        dessin.onClick.AddPersistentListener(btnDessin, "clickBtn");
        gm.dessinBtnPrefab = dessin.gameObject;

        // Sculpture list button: miniature, label, preview (three children: BtnSculpt writes the name).
        Button sculpt = Hover(Button("sculptBtnPrefab", null));
        Engine.Prefab(sculpt.gameObject);
        Place(sculpt, 0, 0, 280, 320);
        Ui("Miniature", sculpt.transform, typeof(Image));
        Text("Label", sculpt.transform, "?");
        Panel("Apercu", sculpt.transform, "apercu_sculpture");
        var btnSculpt = sculpt.gameObject.AddComponent<BtnSculpt>();
        sculpt.gameObject.AddComponent<AutoScrollToSelected>();
        sculpt.onClick.AddPersistentListener(btnSculpt, "clickBtn");
        gm.sculptBtnPrefab = sculpt.gameObject;
        // Init places the list buttons from their content's top-left corner.
        foreach (Button b in new[] { tree, dessin, sculpt }) Rt(b).anchorMin = Rt(b).anchorMax = new Vector2(0, 1);

        // Map button (sculptures and the start point): icon, label, "s'y rendre" shown on hover. The
        // asset holds id 999 and interactable, so the copy made for the start point (kept 999 by
        // Init) stays clickable; the sculptures' copies get their id and state from Init and Update.
        Button mapBtn = Hover(Button("buttonScluptForMap", null));
        Engine.Prefab(mapBtn.gameObject);
        Place(mapBtn, 0, 0, 48, 48);
        Ui("Icon", mapBtn.transform, typeof(Image)).GetComponent<Image>().sprite = Sprite("icone_sculpture");
        Text("Label", mapBtn.transform, "");
        GameObject go = Panel("syrendre", mapBtn.transform, "syrendre");
        Text("syrendreText", go.transform, "S'y rendre");
        var btnMap = mapBtn.gameObject.AddComponent<BtnSculpt>();
        btnMap.sculptId = 999;
        btnMap.isInteractable = true;
        mapBtn.onClick.AddPersistentListener(btnMap, "clickBtn");
        gm.buttonScluptForMap = mapBtn.gameObject;

        // VR pointing icons: the found one shows the tree's name.
        Canvas found = Canvas("iconDiscoveredPrefab");
        Engine.Prefab(found.gameObject);
        found.renderMode = RenderMode.WorldSpace;
        found.transform.localScale = Vector3.one * 0.002f;
        Panel("icone", found.transform, "icone_arbre_connu");
        Text("nom", found.transform, "");
        gm.iconDiscoveredPrefab = found.gameObject;
        Canvas unknown = Canvas("iconUndiscoveredPrefab");
        Engine.Prefab(unknown.gameObject);
        unknown.renderMode = RenderMode.WorldSpace;
        unknown.transform.localScale = Vector3.one * 0.002f;
        Panel("icone", unknown.transform, "icone_arbre_nouveau");
        gm.iconUndiscoveredPrefab = unknown.gameObject;

        gm.selectorForHover = Engine.Prefab(Panel("selectorForHover", null, "selecteur"));
    }
}
