/*
 * Drives the game headlessly from typed text commands. The constructor resets the engine and the
 * simulated input, routes engine output to the writer and applies the project settings; Start then
 * loads scene 0. Run splits a line into words, and Execute dispatches on the first one. Input
 * commands queue changes through SimulatedInput, and these only take effect at the start of the
 * next engine frame, so every command advances at least one FrameTime frame afterwards. Objects
 * are named through Find. Malformed commands are reported as a line starting with "? " and the run
 * goes on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StarterAssets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit.Interactors;

/// <summary>
/// The host's part: project settings, the scene list, frames of 1/60 s and the typed commands of
/// ../shared/DESIGN.md, delivered as input to the running scene.
/// </summary>
public class Host
{
    /// <summary>
    /// Sixty simulated frames make one second; every frame advances the engine by this fixed step.
    /// </summary>
    public const float FrameTime = 1f / 60f;
    readonly TextWriter output;
    readonly bool vr;
    /// <summary>
    /// Set only by the quit command; Stopped is also true once the engine itself asks to quit, and
    /// Main's loop stops reading then.
    /// </summary>
    bool quit;

    public Host(bool vr, bool mobile, TextWriter output)
    {
        this.output = output;
        this.vr = vr;
        // Reset comes before the settings so a second Host in the same process starts with
        // released devices and no earlier input actions.
        Engine.Reset();
        SimulatedInput.Reset();
        Engine.Output = output;
        ProjectSettings.Apply(vr, mobile);
    }

    public bool Stopped => quit || Engine.QuitRequested;

    /// <summary>Opens the first scene of the list, as the player does at launch.</summary>
    public void Start() => Engine.LoadScene(0);

    /// <summary>Runs frames for that many seconds, or until the game quits.</summary>
    public void Wait(float seconds)
    {
        // Rounds to whole frames with at least one: 0.5 s gives 30 frames, 0.001 s rounds to 0 and
        // is raised to 1.
        int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
        for (int i = 0; i < frames && !Stopped; i++) Engine.Frame(FrameTime);
    }

    void Frame() => Wait(FrameTime);

    public void Run(string line)
    {
        // Only spaces separate words, and runs of spaces count as one; a tab stays inside a word.
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # are comments and run nothing.
        if (w.Length == 0 || w[0].StartsWith("#")) return;
        // A missing word (IndexOutOfRangeException), a bad number (FormatException) or an unknown
        // name (ArgumentException) is printed and the run goes on; any other exception leaves Run.
        try { Execute(w); }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            output.WriteLine("? " + e.Message);
        }
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same on every machine and "0,5" throws
    /// FormatException.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    void Execute(string[] w)
    {
        switch (w[0])
        {
            case "wait": Wait(F(w[1])); break;
            case "key": Press(down => SimulatedInput.SetKey(w[1], down)); break;
            case "mouse": Press(down => SimulatedInput.SetMouseButton(w[1], down)); break;
            case "pad": Press(down => SimulatedInput.SetGamepad(w[1], down)); break;
            case "action": Press(down => SimulatedInput.SetAction(w[1], down)); break;
            // The action stays down for the given seconds of frames. The release is queued like
            // the press, so one more frame is run to apply it.
            case "hold":
                float seconds = F(w[2]);
                SimulatedInput.SetAction(w[1], true);
                Wait(seconds);
                SimulatedInput.SetAction(w[1], false);
                Frame();
                break;
            case "click": Pointer(w[1], ExecuteEvents.pointerClickHandler); break;
            case "enter": Pointer(w[1], ExecuteEvents.pointerEnterHandler); break;
            case "exit": Pointer(w[1], ExecuteEvents.pointerExitHandler); break;
            case "drag": Drag(Find(w[1], true), new Vector2(F(w[2]), F(w[3]))); break;
            case "select":
                EventSystem.current.SetSelectedGameObject(Find(w[1], true));
                Frame();
                break;
            case "slide":
                Find(w[1], true).GetComponent<Slider>().value = F(w[2]);
                Frame();
                break;
            case "send":
                // The fourth word onward becomes the message argument: "3" is tried as int first,
                // "2.5" as float, anything else joins the rest of the words with spaces ("open the
                // door" stays one string); with fewer than four words the argument is null.
                object arg = w.Length < 4 ? null : int.TryParse(w[3], out int i) ? i
                    : float.TryParse(w[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : (object)string.Join(" ", w.Skip(3));
                // activeOnly is false here, so an inactive object can still receive the message.
                Find(w[1], false).SendMessage(w[2], arg);
                Frame();
                break;
            case "walk": Walk(new Vector2(F(w[1]), F(w[2])), F(w[3])); break;
            case "jump":
                // Only the jump flag is set, and nothing here clears it afterwards.
                Player<StarterAssetsInputs>().JumpInput(true);
                Frame();
                break;
            case "turn": Turn(F(w[1]), F(w[2])); break;
            case "aim": Aim(w[1], new Vector3(F(w[2]), F(w[3]), F(w[4]))); break;
            case "show": Show(); break;
            case "quit": quit = true; break;
            // Unknown commands throw the same ArgumentException type that Run reports.
            default: throw new ArgumentException("unknown command " + w[0]);
        }
    }

    /// <summary>
    /// The press and the release land in separate frames, because each queued change applies at the
    /// start of the next frame; code then sees the control go down in one frame and up in the
    /// following one.
    /// </summary>
    void Press(Action<bool> set)
    {
        set(true);
        Frame();
        set(false);
        Frame();
    }

    void Pointer<T>(string name, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
    {
        ExecuteEvents.Execute(Find(name, true), new PointerEventData(EventSystem.current), handler);
        Frame();
    }

    /// <summary>Pointer down on the element's centre, dragged by offset screen pixels; it stays down.</summary>
    void Drag(GameObject target, Vector2 offset)
    {
        var corners = new Vector3[4];
        ((RectTransform)target.transform).GetWorldCorners(corners);
        // Corners 0 and 2 are opposite corners, so their midpoint is the element's centre.
        var data = new PointerEventData(EventSystem.current) { position = (corners[0] + corners[2]) * 0.5f };
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
        data.position += offset;
        ExecuteEvents.Execute(target, data, ExecuteEvents.dragHandler);
        Frame();
    }

    /// <summary>A name or path as GameObject.Find takes it, with #n for the n-th of several.</summary>
    public static GameObject Find(string spec, bool activeOnly)
    {
        // "Panel/Button#2" gives n = 2, which skips two matches and takes the third; no suffix
        // means n = 0, the first match. A name beginning with # keeps it, since index 0 fails hash
        // > 0.
        int n = 0;
        int hash = spec.LastIndexOf('#');
        if (hash > 0)
        {
            n = int.Parse(spec.Substring(hash + 1));
            spec = spec.Substring(0, hash);
        }
        // A leading or trailing slash is ignored. The path is matched from its last name upward,
        // so "Panel/Button" also finds Canvas/Panel/Button.
        string[] path = spec.Trim('/').Split('/');
        GameObject found = Engine.SceneObjects()
            .Where(g => (!activeOnly || g.activeInHierarchy) && Matches(g.transform, path))
            .Skip(n).FirstOrDefault();
        return found ?? throw new ArgumentException("no object " + spec + (hash > 0 ? "#" + n : ""));
    }

    static bool Matches(Transform t, string[] path)
    {
        // Walks from the object up through its parents, comparing one path name per step; running
        // out of parents before the names run out fails the match.
        for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
            if (t == null || t.name != path[i]) return false;
        return true;
    }

    static T Player<T>() where T : Component
        => UnityEngine.Object.FindAnyObjectByType<T>() ?? throw new ArgumentException("no player " + typeof(T).Name);

    void Walk(Vector2 move, float seconds)
    {
        var input = Player<StarterAssetsInputs>();
        // Frames are counted as in Wait. The move vector is set again before every frame, then
        // zeroed and followed by one frame so the player stops.
        int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
        for (int i = 0; i < frames && !Stopped; i++)
        {
            input.MoveInput(move);
            Engine.Frame(FrameTime);
        }
        input.MoveInput(Vector2.zero);
        Frame();
    }

    /// <summary>The desktop player turns its body and camera root; in VR (and on the title) the head turns.</summary>
    void Turn(float yaw, float pitch)
    {
        var fps = UnityEngine.Object.FindAnyObjectByType<FirstPersonController>();
        if (fps != null && fps.isActiveAndEnabled)
        {
            // Angles are absolute, not added: "turn 90 0" twice still faces yaw 90. This branch
            // needs the FirstPersonController active and enabled; otherwise Camera.main takes both
            // angles.
            fps.transform.rotation = Quaternion.Euler(0, yaw, 0);
            fps.CinemachineCameraTarget.transform.localRotation = Quaternion.Euler(pitch, 0, 0);
        }
        else Camera.main.transform.localRotation = Quaternion.Euler(pitch, yaw, 0);
        Frame();
    }

    void Aim(string side, Vector3 point)
    {
        // Takes the first interactor whose name contains the side, ignoring case, so "left"
        // matches "Left Controller Ray". The search is unsorted, so with several matching names
        // which one is taken is not fixed.
        XRBaseInteractor interactor = UnityEngine.Object.FindObjectsByType<XRBaseInteractor>(FindObjectsSortMode.None)
            .FirstOrDefault(x => x.name.IndexOf(side, StringComparison.OrdinalIgnoreCase) >= 0)
            ?? throw new ArgumentException("no " + side + " controller");
        interactor.transform.LookAt(point);
        Frame();
    }

    /// <summary>The player's pose, then each active element under an active canvas (in VR, not the screen overlays).</summary>
    void Show()
    {
        // The desktop controller counts only when active and enabled; otherwise the XROrigin is
        // tried, and if neither qualifies no player line is written.
        Behaviour pose = UnityEngine.Object.FindAnyObjectByType<FirstPersonController>();
        if (pose == null || !pose.isActiveAndEnabled) pose = UnityEngine.Object.FindAnyObjectByType<Unity.XR.CoreUtils.XROrigin>();
        Transform player = pose != null && pose.isActiveAndEnabled ? pose.transform : null;
        if (player != null)
            output.WriteLine("player " + player.position + " yaw " + player.eulerAngles.y.ToString("F1", CultureInfo.InvariantCulture));
        // Nested canvases would reach the same children again; the set writes each object once.
        var seen = new HashSet<GameObject>();
        foreach (Canvas canvas in UnityEngine.Object.FindObjectsByType<Canvas>(FindObjectsSortMode.None)
            .Where(c => !vr || c.renderMode != RenderMode.ScreenSpaceOverlay))
            foreach (Transform t in canvas.GetComponentsInChildren<Transform>())
            {
                if (!seen.Add(t.gameObject)) continue;
                // Only the direct parent is shown, as in "Slot1/Label".
                string name = (t.parent != null ? t.parent.name + "/" : "") + t.name;
                // Each component is checked separately, so an object with both a Text and a Button
                // writes two lines. Disabled texts, images without a sprite and disabled animation
                // states are skipped.
                foreach (Component c in t.GetComponents<Component>())
                {
                    if (c is Text text && text.enabled) output.WriteLine("text " + name + ": " + text.text);
                    else if (c is Button button) output.WriteLine("button " + name + ": " + (button.interactable ? "interactable" : "disabled"));
                    else if (c is Slider slider) output.WriteLine("slider " + name + ": " + slider.value.ToString(CultureInfo.InvariantCulture) + "/" + slider.maxValue.ToString(CultureInfo.InvariantCulture));
                    else if (c is Image image && image.enabled && image.sprite != null) output.WriteLine("image " + name + ": " + image.sprite.name);
                    else if (c is Animation animation && animation.enabled)
                        foreach (AnimationState state in animation)
                            if (state.enabled) output.WriteLine("animation " + name + ": " + state.clip.name);
                }
            }
    }
}
