// The start: does the engine's part for the game. It loads "Menu", then runs one typed command a
// line, each followed by a frame of 1/60 s, and prints what the screen shows on "show".
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;
using TMPro;

public static class Program
{
    /// <summary>
    /// One frame is 1/60 s; the wait command turns seconds into a count of these.
    /// </summary>
    const float frame = 1 / 60f;

    public static void Main()
    {
        // Scenes and prefabs are registered before "Menu" is loaded, since the builders in Scenes
        // supply both.
        Scenes.register();
        Host.load("Menu");
        Host.frame(frame);
        // Runs until input ends or a command or frame sets Host.quit.
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null) run(line);
    }

    /// <summary>
    /// Builds the slash path that GameObject.Find takes, e.g. "Canvas/Main/Play" for Play under
    /// Main under Canvas.
    /// </summary>
    static string path(Transform t) { return t.parent ? path(t.parent) + "/" + t.name : t.name; }

    /// <summary>
    /// When the object or its T is missing, this reports it on stderr and returns null, which every
    /// caller tests.
    /// </summary>
    static T at<T>(string p)
    {
        GameObject g = GameObject.Find(p);
        T c = g ? g.GetComponent<T>() : default(T);
        if (c == null) Console.Error.WriteLine("no " + typeof(T).Name + " at " + p);
        return c;
    }

    public static void run(string line)
    {
        // At most three parts, so the last keeps its spaces: "type Canvas/Multi/Port/TextBox a b"
        // gives w[2] = "a b". An empty line gives one empty word.
        string[] w = line.Trim().Split(new[] { ' ' }, 3);
        // Every line, even an empty, unknown or "show" one, advances one frame unless wait changes
        // the count.
        int frames = 1;
        switch (w[0])
        {
            case "click":
                Button b = at<Button>(w[1]);
                // As with a real click, a button that is not interactable ignores it.
                if (b && b.interactable) b.onClick.Invoke();
                break;
            case "type":
                TMP_InputField f = at<TMP_InputField>(w[1]);
                if (f) f.text = w.Length > 2 ? w[2] : "";
                break;
            case "pick":
                TMP_Dropdown d = at<TMP_Dropdown>(w[1]);
                if (d) d.value = int.Parse(w[2]);
                break;
            case "key":
                if (Enum.TryParse(w[1], out KeyCode k)) Host.press(k);
                else Console.Error.WriteLine("no key " + w[1]);
                break;
            case "axis":
                // InvariantCulture makes "0.5" parse the same under any system locale.
                Host.axis(w[1], float.Parse(w[2], CultureInfo.InvariantCulture));
                break;
            case "pad":
                Host.pad(w[1]);
                break;
            case "wait":
                // The quotient is rounded because the float division can fall just short of a
                // whole number: "wait 0.5" gives 30 frames, "wait 0" none.
                frames = (int)Math.Round(float.Parse(w[1], CultureInfo.InvariantCulture) / frame);
                break;
            case "show":
                show();
                break;
            case "":
                break;
            default:
                Console.Error.WriteLine("unknown command: " + line);
                break;
        }
        // Stops early once a frame sets Host.quit.
        for (int i = 0; i < frames && !Host.quit; i++) Host.frame(frame);
    }

    static void show()
    {
        // Prints each text with its path, marked when its colour is exactly red.
        foreach (TMP_Text t in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
            Console.WriteLine(path(t.transform) + ": " + t.text + (t.color == Color.red ? " (red)" : ""));
        foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>().Where(b => !b.interactable))
            Console.WriteLine("disabled: " + path(b.transform));
        Canvas canvas = UnityEngine.Object.FindObjectOfType<Canvas>();
        if (canvas)
        {
            // Lists the active children of the canvas, each with how many of its own children are
            // active, e.g. "Main 5/5".
            Console.WriteLine("panels: " + string.Join(", ", canvas.transform.Cast<Transform>().Where(c => c.gameObject.activeSelf)
                .Select(c => c.name + (c.childCount > 0 ? " " + c.Cast<Transform>().Count(x => x.gameObject.activeSelf) + "/" + c.childCount : ""))));
        }
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.GetComponent<Collider>() || t.GetComponent<Rigidbody>()))
        {
            Rigidbody r = t.GetComponent<Rigidbody>();
            // Kinematic is reported in place of moving. Enemy health is checked before Player
            // health.
            Console.WriteLine("world: " + t.name + " " + t.position + (r && r.isKinematic ? " kinematic" : r && r.velocity != Vector3.zero ? " moving" : "")
                + (t.GetComponent<Enemy>() ? " health " + t.GetComponent<Enemy>().health : t.GetComponent<Player>() ? " health " + t.GetComponent<Player>().health : ""));
        }
        GameObject models = GameObject.Find("UIGuns/Models");
        if (models) Console.WriteLine("UIGuns/Models: " + string.Join(", ", models.transform.Cast<Transform>().Where(m => m.gameObject.activeSelf).Select(m => m.name)));
        foreach (Animator a in UnityEngine.Object.FindObjectsOfType<Animator>().Where(a => Host.triggers(a).Count > 0))
            Console.WriteLine(path(a.transform) + " trigger: " + string.Join(", ", Host.triggers(a).Distinct()));
        if (UnityEngine.Object.FindObjectsOfType<PlayableDirector>().Any(p => p.state == PlayState.Playing)) Console.WriteLine("cutscene playing");
        if (EventSystem.current && EventSystem.current.currentSelectedGameObject && EventSystem.current.currentSelectedGameObject.activeInHierarchy)
            Console.WriteLine("selected: " + path(EventSystem.current.currentSelectedGameObject.transform));
        Console.WriteLine("screen: " + Screen.currentResolution + (Screen.fullScreen ? ", full screen" : ", windowed") + ", quality " + QualitySettings.GetQualityLevel());
    }
}
