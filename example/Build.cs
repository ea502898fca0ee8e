/*
 * Static helpers for building scenes in code: they create named GameObjects under a parent, UI
 * widgets (canvas, text, button, slider), and blank textures, sprites and audio clips that carry
 * only a name and a size.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Scene-building shorthands and placeholder art (blank textures, sprites and clips with names).</summary>
public static class Build
{
    public static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        // SetParent with false keeps the local values, so the object sits at its parent's origin;
        // with no parent it stays at the scene root.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// RectTransform goes first in the component list, ahead of the UI components that follow it.
    /// </summary>
    public static GameObject Ui(string name, Transform parent, params Type[] components)
        => Obj(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray());

    public static Canvas Canvas(string name, Transform parent = null)
    {
        GameObject go = Ui(name, parent, typeof(Canvas), typeof(CanvasScaler));
        ((RectTransform)go.transform).sizeDelta = new Vector2(1920, 1080);
        return go.GetComponent<Canvas>();
    }

    public static Text Text(string name, Transform parent, string text)
    {
        var t = Ui(name, parent, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>A button with an image and, when given, a label child.</summary>
    public static Button Button(string name, Transform parent, string label = null, Sprite sprite = null)
    {
        GameObject go = Ui(name, parent, typeof(Image), typeof(Button));
        go.GetComponent<Image>().sprite = sprite;
        // Only a null label skips the child; an empty string still creates a "Label" Text.
        if (label != null) Text("Label", go.transform, label);
        return go.GetComponent<Button>();
    }

    public static Slider Slider(string name, Transform parent, float max, bool wholeNumbers = false)
    {
        var s = Ui(name, parent, typeof(Slider)).GetComponent<Slider>();
        s.maxValue = max;
        s.wholeNumbers = wholeNumbers;
        return s;
    }

    public static Texture2D Texture(string name, int size = 4, Color? fill = null)
    {
        var tex = new Texture2D(size, size) { name = name };
        Color c = fill ?? Color.white;
        // Every pixel of the size x size square gets the fill colour (16 pixels at the default 4);
        // Apply then commits them to the texture.
        for (int y = 0; y < size; y++) for (int x = 0; x < size; x++) tex.SetPixel(x, y, c);
        tex.Apply();
        return tex;
    }

    public static Sprite Sprite(string name, int width = 4, int height = 4)
    {
        var tex = new Texture2D(width, height) { name = name };
        // The sprite spans the whole texture with a centred pivot at 100 pixels per unit, so a 4 x
        // 4 sprite is 0.04 units wide.
        Sprite s = UnityEngine.Sprite.Create(tex, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 100f);
        s.name = name;
        return s;
    }

    /// <summary>
    /// Mono, not streamed, with seconds x 44100 samples rounded (0.4 s gives 17640); no sample data
    /// is written.
    /// </summary>
    public static AudioClip Clip(string name, float seconds)
        => AudioClip.Create(name, Mathf.RoundToInt(seconds * 44100), 1, 44100, false);
}
