// The start: does the engine's part. It registers the scenes, loads scene 0, then reads one command a line
// from standard input and runs one frame after each (see README for the commands).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Every command acts on the scene currently loaded in Engine. Input reaches the game through
/// Input, CrossPlatformInputManager and the pointer handlers on UI objects. Results are read back
/// only through Show.
/// </summary>
public static class Program
{
    /// <summary>
    /// The loop ends in three ways: the game asks to quit, standard input runs out (ReadLine
    /// returns null), or Execute returns false after "quit" or a quit raised during its frames.
    /// </summary>
    public static void Main()
    {
        // Runs before the first read, so the first command already finds scene 0 built and past
        // its first frame.
        Start();
        string line;
        // quitRequested is tested before ReadLine, so a quit raised by the last frame ends the
        // program without waiting for another line.
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
            if (!Execute(line)) break;
    }

    /// <summary>A fresh start of the game: scene 0 loaded and its first frame run.</summary>
    public static void Start()
    {
        Engine.Reset();
        // LoadNow(0) needs scene 0 in the table that Register fills through SceneManager.AddScene,
        // so this call comes first.
        Scenes.Register();
        Engine.LoadNow(0);
        Engine.Frame();
    }

    /// <summary>
    /// Turns seconds into a frame count at the current Time.deltaTime, rounded and at least one.
    /// With deltaTime 0.02, 0.5 s gives 25 frames and 0 s gives 1. A quit stops the run early.
    /// </summary>
    static void Frames(float seconds)
    {
        int n = Math.Max(1, (int)Math.Round(seconds / Time.deltaTime));
        for (int i = 0; i < n && !Engine.quitRequested; i++) Engine.Frame();
    }

    /// <summary>Runs one command and the frame after it; false once the game should end.</summary>
    public static bool Execute(string line)
    {
        // Splits on spaces only and drops empty pieces, so "  wait   2 " gives ["wait", "2"].
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A blank line still advances the game by one frame.
        if (w.Length == 0) { Engine.Frame(); return true; }
        // Parses with the invariant culture, so "0.5" reads the same under any locale. A missing
        // or non-numeric argument throws out of Execute.
        float Number(int i) { return float.Parse(w[i], CultureInfo.InvariantCulture); }
        switch (w[0])
        {
            // Returns before the trailing frame, so nothing runs after "quit".
            case "quit": return false;
            case "show": Console.Write(Show()); break;
            // Returns directly and skips the trailing frame, so "wait 1" runs exactly the frames
            // Frames computes.
            case "wait": Frames(Number(1)); return !Engine.quitRequested;
            // The word must be a KeyCode member name in exact case, because Enum.Parse is called
            // without ignoreCase.
            case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); break;
            case "axis": CrossPlatformInputManager.SetAxis(w[1], Number(2)); break;
            // Two touches at y 300, each moved outward by p/2. Their previous positions (position
            // minus delta) are always x 300 and 500. With p 100 they end at 250 and 550, so the
            // spread grows from 200 to 300; a negative p moves them together.
            case "pinch":
                float p = Number(1);
                Input.SetTouches(
                    new Touch { position = new Vector2(300 - p / 2, 300), deltaPosition = new Vector2(-p / 2, 0) },
                    new Touch { position = new Vector2(500 + p / 2, 300), deltaPosition = new Vector2(p / 2, 0) });
                break;
            case "click":
            case "hold":
            case "slide":
                // With no name given, the empty string is searched, which matches only an object
                // whose name is "".
                GameObject target = Target(w.Length > 1 ? w[1] : "");
                // Target has already printed why nothing was found, so the command just falls
                // through to the frame.
                if (target == null) break;
                // Each handler gets its own new PointerEventData. "slide" sets the Slider value
                // directly, which assumes the target has a Slider.
                if (w[0] == "click")
                    foreach (IPointerClickHandler h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData());
                else if (w[0] == "slide") target.GetComponent<Slider>().value = Number(2);
                else
                {
                    // "hold" sends down, lets the given seconds of frames pass, then sends up and
                    // a click on the same object, as a press released in place would.
                    foreach (IPointerDownHandler h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData());
                    Frames(Number(2));
                    foreach (IPointerUpHandler h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(new PointerEventData());
                    foreach (IPointerClickHandler h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData());
                }
                break;
            // An unknown word still runs the frame below.
            default: Console.WriteLine("Unknown command: " + w[0]); break;
        }
        // One frame after every command lets its effects settle before the next "show".
        Engine.Frame();
        return !Engine.quitRequested;
    }

    // ---- what can be seen and pressed
    static bool Hides(GameObject go)
    {
        // An Animator with isOpen false, a disabled Canvas, or a CanvasGroup with alpha at or
        // below zero hides the object. An Animator that lacks the isOpen parameter hides nothing.
        Animator a = go.GetComponent<Animator>();
        if (a != null && a.bools.TryGetValue("isOpen", out bool open) && !open) return true;
        Canvas c = go.GetComponent<Canvas>();
        if (c != null && !c.enabled) return true;
        CanvasGroup g = go.GetComponent<CanvasGroup>();
        return g != null && g.alpha <= 0f;
    }

    static bool Visible(GameObject go)
    {
        // Walks from the object up through every ancestor, so a closed panel hides all of its
        // children.
        for (Transform t = go.transform; t != null; t = t.parent) if (Hides(t.gameObject)) return false;
        return true;
    }

    /// <summary>
    /// The Selectable flag is checked on the object only, while CanvasGroups are checked on it and
    /// every ancestor. An object with neither counts as interactable.
    /// </summary>
    static bool Interactable(GameObject go)
    {
        Selectable s = go.GetComponent<Selectable>();
        if (s != null && !s.interactable) return false;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            if (g != null && (!g.interactable || !g.blocksRaycasts)) return false;
        }
        return true;
    }

    static GameObject Target(string name)
    {
        // Matches the exact name among objects active in the hierarchy.
        var found = Engine.Objects.Where(g => g.name == name && g.activeInHierarchy).ToList();
        // The candidates are ranked visible and interactable first, then visible, then any. Of two
        // "OK" buttons, one in a closed dialog and one in an open dialog, the open one wins. The
        // message below then names the strongest reason left.
        GameObject go = found.FirstOrDefault(g => Visible(g) && Interactable(g)) ?? found.FirstOrDefault(Visible) ?? found.FirstOrDefault();
        string why = go == null ? "no such object" : !Visible(go) ? "hidden" : !Interactable(go) ? "not interactable" : null;
        if (why == null) return go;
        Console.WriteLine("Can't press " + name + ": " + why);
        return null;
    }

    // ---- the screen
    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        // Starts only from active root objects. ToList snapshots the set before the walk.
        foreach (GameObject root in Engine.Objects.Where(g => g.transform.parent == null && g.activeInHierarchy).ToList())
            Screen(root, 0, sb);

        // Lists the clip of every AudioSource that is playing, in object order.
        var playing = Engine.Objects.SelectMany(g => g.GetComponents<AudioSource>()).Where(s => s.isPlaying).Select(s => s.clip.name);
        sb.AppendLine("Sounds: " + string.Join(", ", playing.Concat(AudioSource.oneShots.Select(c => c.name + " (once)"))));
        // Clearing after the listing makes each one-shot appear in exactly one Show.
        AudioSource.oneShots.Clear();
        // Only world scenes hold a UIManager, so the menu scene prints no mixer line; the ?.
        // covers that case.
        UnityEngine.Audio.AudioMixer mixer = UnityEngine.Object.FindObjectOfType<UIManager>()?.Mixer;
        if (mixer != null)
            sb.AppendLine("Mixer: " + mixer.snapshot?.name + string.Concat(mixer.values.Select(v => ", " + v.Key + " " + v.Value.ToString(CultureInfo.InvariantCulture))));

        // Only world scenes hold a BoardManager. The camera lookup below relies on those scenes
        // also holding a CameraController.
        BoardManager board = UnityEngine.Object.FindObjectOfType<BoardManager>();
        if (board != null)
        {
            Camera cam = UnityEngine.Object.FindObjectOfType<CameraController>().GetComponent<Camera>();
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Camera: {0}, field of view {1:0.#}, at {2}", cam.enabled ? "on" : "off", cam.fieldOfView, cam.transform.position));
            // Only bricks not marked dead and still holding a Brick object are listed.
            var live = board.BaseBricks.Where(b => !b.isDead && b.Brick != null).ToList();
            sb.AppendLine("Bricks: " + live.Count);
            foreach (BrickBase b in live)
                sb.AppendLine(string.Format("  {0} {1} {2}", b.Brick.name, b.Brick.GetComponent<MeshFilter>().mesh.name, Colour(board, b.Brick.GetComponent<MeshRenderer>().materials[0].color)));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Picks the board colour nearest to c by the summed absolute difference of r, g and b,
    /// ignoring alpha. OrderBy is stable, so ties go to the earlier name. For c (0.9, 0.85, 0.4),
    /// "selected" (1, 0.86, 0.35) scores about 0.16 and "normal" scores 0.85, so the result is
    /// "selected".
    /// </summary>
    static string Colour(BoardManager board, Color c)
    {
        var names = new (string, Color)[] { ("normal", board.NormalColor), ("faded", board.FadeColor), ("selected", board.SelectionColor), ("hint", board.HintColor) };
        return names.OrderBy(n => Math.Abs(n.Item2.r - c.r) + Math.Abs(n.Item2.g - c.g) + Math.Abs(n.Item2.b - c.b)).First().Item1;
    }

    static void Screen(GameObject go, int depth, StringBuilder sb)
    {
        // && binds tighter than ||. Objects without a RectTransform are skipped only below the
        // top, so roots such as "Mahjong" are kept to reach their UI children, while nodes made
        // with Scenes.Node (particles, sources) are left out.
        if (!go.activeInHierarchy || Hides(go) || go.GetComponent<RectTransform>() == null && depth > 0) return;
        string pad = new string(' ', depth * 2);
        string line = null;
        // The first matching kind wins: DialogMenu heading, Button, Toggle, Slider, then non-empty
        // Text. Text line breaks become spaces so each entry stays on one line.
        if (go.GetComponent<DialogMenu>() != null) line = "== " + go.name + " ==";
        else if (go.GetComponent<Button>() != null) line = "[" + go.name + "]" + (Interactable(go) ? "" : " (not interactable)");
        else if (go.GetComponent<Toggle>() is Toggle t) line = "[" + go.name + "] " + (t.isOn ? "on" : "off") + (Interactable(go) ? "" : " (not interactable)");
        else if (go.GetComponent<Slider>() is Slider s) line = go.name + " = " + s.value.ToString("0.##", CultureInfo.InvariantCulture);
        else if (go.GetComponent<Text>() is Text x && x.text != "") line = go.name + ": " + x.text.Replace("\r\n", " ").Replace("\n", " ");
        // Depth grows only when a line is printed, so unprinted containers add no indent to their
        // children.
        if (line != null) { sb.AppendLine(pad + line); depth++; }
        for (int i = 0; i < go.transform.childCount; i++) Screen(go.transform.GetChild(i).gameObject, depth, sb);
    }
}
