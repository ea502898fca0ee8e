using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// G23 in scene 1, the editor and debug helpers: platformSettings (PlatformSceneSettings over
/// bakedLight and realtimeLight; realtime light on every layer on Windows, on Default only on
/// phones), LightingSwitcher, canvasDebug (fpsBox/fps with FPSCounter, carre with squareCcontainer),
/// the pulsing corners of the hover selector (HoverSelectorAnim), the drawing buttons' preview sized
/// by fillImageAuto, fogPainter (FogPainter over the terrain's extent) and cercle
/// (BillboardLineRendererCircle, on TransparentFX, above La Vigie).
/// </summary>
public static partial class GameScene
{
    static partial void AddDebug(GameManager gm, bool vr)
    {
        Light baked = Obj("bakedLight", null, typeof(Light)).GetComponent<Light>();
        Light realtime = Obj("realtimeLight", null, typeof(Light)).GetComponent<Light>();
        baked.transform.rotation = realtime.transform.rotation = Quaternion.Euler(50, -30, 0);
        var platform = Obj("platformSettings", null, typeof(PlatformSceneSettings)).GetComponent<PlatformSceneSettings>();
        platform.bakedLight = baked;
        platform.realtimeLight = realtime;
        platform.bakedLayersWindows = platform.realtimeLayersWindows = platform.bakedLayersMobile = ~0;
        platform.realtimeLayersMobile = LayerMask.GetMask("Default");
        Obj("LightingSwitcher", null, typeof(LightingSwitcher));

        Canvas debug = Canvas("canvasDebug");
        GameObject box = Panel("fpsBox", debug.transform);
        RectTransform br = Rt(box);
        br.anchorMin = br.anchorMax = new Vector2(1, 1);
        Place(br, -80, -40, 120, 60);
        Text("fps", box.transform, "").gameObject.AddComponent<FPSCounter>().GM = gm;
        GameObject square = Ui("carre", debug.transform);
        RectTransform sq = Rt(square);
        sq.anchorMin = new Vector2(0, 0.1f);
        sq.anchorMax = new Vector2(0, 0.3f);
        sq.sizeDelta = Vector2.zero;
        square.AddComponent<squareCcontainer>();

        // The selector's corners pulse; a drawing's preview takes its sprite's orientation.
        foreach (string corner in new[] { "coinHautGauche", "coinBasDroit" })
            Panel(corner, gm.selectorForHover.transform, "selecteur_coin");
        gm.selectorForHover.AddComponent<HoverSelectorAnim>();
        gm.dessinBtnPrefab.transform.GetChild(1).GetChild(0).gameObject.AddComponent<fillImageAuto>();

        var painter = Obj("fogPainter", null, typeof(FogPainter)).GetComponent<FogPainter>();
        painter.mapRTT = new RenderTexture(128, 128, 0) { name = "fogMapRTT" };
        painter.brushMaterial = new Material(Shader.Find("Custom/FogBrush")) { name = "fogBrush" };
        painter.player = vr ? gm.XROrigin.transform : gm.GetComponent<MiniMap>().player;
        painter.worldMin = Vector2.zero;
        painter.worldMax = new Vector2(Size, Size);

        GameObject circle = Obj("cercle", null, typeof(BillboardLineRendererCircle));
        circle.layer = LayerMask.NameToLayer("TransparentFX");
        circle.transform.position = OnGround(115, 100, 4);
        var ring = circle.GetComponent<BillboardLineRendererCircle>();
        ring.color = Color.white;
        ring.radius = 1f;
    }
}
