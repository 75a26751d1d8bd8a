// Does the Unity player's part: registers the scene and prefab set-ups, runs frames between typed commands,
// touches the screen where an object is seen, and prints the screen's texts and the saved values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GamePlayer
{
    /// <summary>
    /// Every command's result and every "?" error line goes to this writer; Program hands it
    /// Console.Out.
    /// </summary>
    readonly TextWriter output;

    public GamePlayer(TextWriter output)
    {
        this.output = output;
    }

    /// <summary>
    /// Program's read loop checks this before each line and stops once the "quit" command has set
    /// Engine.QuitRequested.
    /// </summary>
    public bool Done
    {
        get { return Engine.QuitRequested; }
    }

    /// <summary>
    /// Engine.Reset runs first, then Scenes.RegisterAll, then the load, so the named scene's set-up
    /// is registered before SceneManager.LoadNow is asked for it.
    /// </summary>
    public void Start(string scene)
    {
        Engine.Reset();
        Scenes.RegisterAll();
        SceneManager.LoadNow(scene);
    }

    public void Execute(string line)
    {
        // Splitting on spaces and tabs with empty entries removed turns "  tap \t Rome " into
        // ["tap", "Rome"]; a blank or whitespace-only line gives no words and is ignored.
        string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        // Only argument, format and index errors are caught and printed as "? message". "wait"
        // with no number fails on w[1], "wait abc" fails in float.Parse, and an unknown object
        // name fails in ScreenPointOf. Any other exception reaches Program and ends the run.
        try
        {
            Run(words);
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            output.WriteLine("? " + e.Message);
        }
    }

    void Run(string[] w)
    {
        switch (w[0])
        {
            case "wait":
                Engine.Run(Number(w[1]));
                break;
            // A tap spans four frames: Down's frame, this one, and Up's two. The finger is down
            // for the first two and lifted before the third.
            case "tap":
                Down(Name(w, 1, w.Length));
                Engine.Frame();
                Up();
                break;
            case "down":
                Down(Name(w, 1, w.Length));
                break;
            case "up":
                Up();
                break;
            // The last two words are dx and dy, and everything between is the name, so "drag 0.1
            // Rome 50 -20" drags "0.1 Rome" by (50, -20). A bare "drag" gives Name a negative
            // count, and string.Join throws an ArgumentOutOfRangeException, which the
            // ArgumentException filter catches.
            case "drag":
                Drag(Name(w, 1, w.Length - 2), Number(w[w.Length - 2]), Number(w[w.Length - 1]));
                break;
            case "pinch":
                Pinch(Number(w[1]));
                break;
            // The key is pressed for Number(w[2]) worth of Engine.Run, then released, with one
            // more frame so the release is processed before the next command.
            case "hold":
                InputDriver.Press(w[1]);
                Engine.Run(Number(w[2]));
                InputDriver.Release(w[1]);
                Engine.Frame();
                break;
            case "key":
                InputDriver.Press(w[1]);
                Engine.Frame();
                InputDriver.Release(w[1]);
                Engine.Frame();
                break;
            // Any word other than "yes" answers no; a bare "answer" fails on w[1] and is reported
            // as an error.
            case "answer":
                StanNativeDialog.Answer(w[1] == "yes");
                Engine.Frame();
                break;
            case "show":
                Show();
                break;
            case "saved":
                Saved();
                break;
            case "quit":
                Engine.QuitRequested = true;
                break;
            default:
                output.WriteLine("? unknown command " + w[0]);
                break;
        }
    }

    // An object's name may hold spaces ("0.1 Rome"): the words from first up to (not including) end.
    static string Name(string[] w, int first, int end)
    {
        // Execute has already dropped empty words, so "tap 0.1   Rome" still joins to "0.1 Rome"
        // with one space.
        return string.Join(" ", w, first, end - first);
    }

    static float Number(string s)
    {
        // Invariant culture makes "0.5" parse with a dot as the decimal mark on every machine
        // locale.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    void Down(string name)
    {
        // The screen point is found before FingerDown, so an unknown name throws and leaves no
        // finger pressed. Finger index 0 is shared with Up, Drag and Pinch.
        InputDriver.FingerDown(0, ScreenPointOf(name));
        Engine.Frame();
    }

    void Up()
    {
        // The two frames after the release mean the next command starts two frames past the lift.
        InputDriver.FingerUp(0);
        Engine.Frame();
        Engine.Frame();
    }

    /// <summary>
    /// The finger goes down, then moves in ten equal steps and lifts: 13 frames in all. With dx 50
    /// it moves to +5, +10, … and ends exactly at start + 50, because i / steps reaches 1 on the
    /// last step.
    /// </summary>
    void Drag(string name, float dx, float dy)
    {
        Vector2 start = ScreenPointOf(name);
        InputDriver.FingerDown(0, start);
        Engine.Frame();
        const int steps = 10;
        for (int i = 1; i <= steps; i++)
        {
            InputDriver.FingerMove(0, start + new Vector2(dx, dy) * i / steps);
            Engine.Frame();
        }
        Up();
    }

    void Pinch(float factor)
    {
        // The pinch centres on the screen's middle, e.g. (960, 540) on a 1920×1080 screen. The two
        // fingers start 100 px either side, 200 px apart.
        Vector2 centre = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        Vector2 half = new Vector2(100f, 0f);
        InputDriver.FingerDown(0, centre - half);
        InputDriver.FingerDown(1, centre + half);
        Engine.Frame();
        const int steps = 10;
        for (int i = 1; i <= steps; i++)
        {
            // Mathf.Lerp clamps only its third argument, so factor can go past 1. With factor 2
            // the spacing is 300 px at step 5 and 400 px at step 10; with 0.5 it ends at 100 px.
            float scale = Mathf.Lerp(1f, factor, (float)i / steps);
            InputDriver.FingerMove(0, centre - half * scale);
            InputDriver.FingerMove(1, centre + half * scale);
            Engine.Frame();
        }
        // Both fingers lift in the same frame, followed by the same two settling frames as Up.
        InputDriver.FingerUp(0);
        InputDriver.FingerUp(1);
        Engine.Frame();
        Engine.Frame();
    }

    // Where the active object NAME is seen: its collider's centre (else its position) through the first camera that shows it.
    public static Vector2 ScreenPointOf(string name)
    {
        // Every Transform from Engine.AllComponents is searched. "(Clone)" is accepted because
        // Object.Instantiate appends it to copies. Objects with a Collider sort first, and
        // OrderByDescending is stable, so among equal matches the first in AllComponents order
        // wins.
        GameObject go = Engine.AllComponents().OfType<Transform>().Select(t => t.gameObject)
            .Where(g => g.activeInHierarchy && (g.name == name || g.name == name + "(Clone)"))
            .OrderByDescending(g => g.GetComponent<Collider>() != null).FirstOrDefault();
        if (go == null)
            throw new ArgumentException("no active object " + name);
        Collider collider = go.GetComponent<Collider>();
        // Collider bounds are in world space, so the centre is the middle of the hit box, not the
        // pivot.
        Vector3 point = collider != null ? collider.bounds.center : go.transform.position;
        // Cameras with the highest depth are tried first, so the GUI camera (depth 1 in
        // EventScene) wins over lower-depth cameras that also show the point.
        foreach (Camera cam in Camera.allCameras.OrderByDescending(c => c.depth))
        {
            // A camera is skipped unless its culling mask has the object's layer bit. A UI object
            // on layer 5 needs bit 32, which EventScene takes out of the main camera's mask.
            if ((cam.cullingMask & (1 << go.layer)) == 0)
                continue;
            Vector3 v = cam.WorldToViewportPoint(point);
            // The point must fall inside the viewport's 0–1 square on both axes, and z > 0 puts it
            // in front of the camera.
            if (v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f && v.z > 0f)
                return cam.ViewportToScreenPoint(v);
        }
        throw new ArgumentException(name + " is not seen by any camera");
    }

    public string ScreenText()
    {
        var lines = new List<string> { "scene: " + SceneManager.GetActiveScene().name };
        // Root objects are those with no parent, taken in AllComponents order; each subtree is
        // then walked depth-first.
        foreach (GameObject root in Engine.AllComponents().OfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject))
            CollectTexts(root, lines);
        return string.Join(Environment.NewLine, lines);
    }

    static void CollectTexts(GameObject go, List<string> lines)
    {
        // Once an object is inactive, every descendant is inactive in the hierarchy too, so the
        // whole subtree is skipped here.
        if (!go.activeInHierarchy)
            return;
        foreach (Component c in go.GetComponents<Component>())
        {
            string text = null;
            // TMP_Text and UI.Text count only when enabled, and GetParsedText returns the text
            // without rich-text tags. TextMesh has no enabled flag and always counts.
            if (c is TMPro.TMP_Text tmp && tmp.enabled)
                text = tmp.GetParsedText();
            else if (c is UnityEngine.UI.Text ui && ui.enabled)
                text = ui.text;
            else if (c is TextMesh mesh)
                text = mesh.text;
            // Empty texts are dropped. Line breaks become " / " so each text stays on one output
            // line, e.g. "GO\nNOW" prints as "GO / NOW". An object with several text components
            // prints one line per component.
            if (!string.IsNullOrEmpty(text))
                lines.Add("  " + go.name + ": " + text.Replace("\n", " / "));
        }
        foreach (Transform child in go.transform)
            CollectTexts(child.gameObject, lines);
    }

    void Show()
    {
        output.WriteLine(ScreenText());
    }

    public static SortedDictionary<string, object> SavedValues()
    {
        // The save is loaded only when no data is held yet; later calls read the in-memory data as
        // it stands.
        if (Saving.data == null)
            Saving.Load();
        // The save data's own GetObjectData fills a SerializationInfo, which is then enumerated as
        // name/value pairs. This lists whatever that method writes rather than reading fields
        // directly.
        var info = new SerializationInfo(typeof(SaveData), new FormatterConverter());
        Saving.data.GetObjectData(info, new StreamingContext());
        // Ordinal sorting gives a fixed order in which capitals come before lower case, e.g.
        // "Zone" before "alpha".
        var values = new SortedDictionary<string, object>(StringComparer.Ordinal);
        foreach (SerializationEntry entry in info)
            values[entry.Name] = entry.Value;
        return values;
    }

    void Saved()
    {
        // Values print through string concatenation, so null prints as nothing and an array prints
        // its type name, e.g. "System.Int32[]".
        foreach (var pair in SavedValues())
            output.WriteLine(pair.Key + " = " + pair.Value);
    }
}
