// Stands in for Unity's player and the game's scene: builds the scene that Unity would load,
// runs the player loop and carries out the host's commands (tap, drag, wait, pause, resume, show, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using Framework.Graphic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Stands between the command reader and the engine: the constructor builds the scene once,
    /// Execute turns each command line into pointer input, frame steps or a printout, and Wait,
    /// Quit and Show can also be called directly.
    /// </summary>
    public class GameHost
    {
        /// <summary>
        /// Fixed length of every driven frame; Wait divides by it, so wait 1 runs 30 frames and
        /// wait 0.5 runs 15.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        public Main Main { get; private set; }
        public bool Quitted { get; private set; }
        /// <summary>
        /// Counts Error, Exception and Assert messages, including those logged while the scene is
        /// built; warnings and plain logs are left out.
        /// </summary>
        public int ErrorCount { get; private set; }

        private readonly List<Canvas> _canvases = new List<Canvas>();

        public GameHost(string saveFolder, params string[] switches)
        {
            // A null or empty folder leaves persistentDataPath as it is; Program passes null.
            if (!string.IsNullOrEmpty(saveFolder))
            {
                Application.persistentDataPath = saveFolder;
            }
            Application.logMessageReceived += (text, stack, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
                {
                    ErrorCount++;
                }
            };
            BuildScene(switches);
        }

        private void BuildScene(string[] switches)
        {
            // Top-level objects that are activated together once everything is wired; the canvases
            // and Main start inactive, so none of them wakes in a half-built scene.
            var roots = new List<GameObject>();
            var camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            roots.Add(camera);

            Canvas staticCanvas = CreateCanvas("StaticCanvas", roots);
            Canvas mainCanvas = CreateCanvas("MainCanvas", roots);
            Canvas topCanvas = CreateCanvas("TopCanvas", roots);

            var carGroup = CreateChild("CarGroup", mainCanvas.transform).AddComponent<CarGroupView>();
            var loop = CreateChild("CarLoopPath", mainCanvas.transform).AddComponent<GEVLoopPath>();
            // The track's loop as the scene lays it out (canvas units), starting at the finish.
            loop.m_Waypoints = new[] { new Vector3(0, 200, 0), new Vector3(400, 200, 0), new Vector3(400, 800, 0),
                new Vector3(-400, 800, 0), new Vector3(-400, 200, 0) };
            Transform effectLayer = CreateChild("EffectLayer", mainCanvas.transform).transform;

            var dialogRoot = CreateChild("DialogRoot", topCanvas.transform);
            var launcher = dialogRoot.AddComponent<DialogMangerLuncher>();
            launcher.Root = dialogRoot;
            launcher.Info = Resources.Load<DialogTypeInfo>("Configs/DialogTypeInfo");

            var mainGo = new GameObject("Main");
            // Kept inactive so Main's Awake waits until the SetField calls and the switches below
            // have filled its fields.
            mainGo.SetActive(false);
            roots.Add(mainGo);
            Main main = mainGo.AddComponent<Main>();
            SetField(main, "m_StaticCanvas", staticCanvas);
            SetField(main, "m_MainCanvas", mainCanvas);
            SetField(main, "m_TopCanvas", topCanvas);
            SetField(main, "m_CarLoopPath", loop);
            SetField(main, "AllDatas", Resources.LoadAll<ScriptableObject>("Configs"));
            main.CarGroup = carGroup;
            main.EffectLayer = effectLayer;
            // Each switch is Name=value for a public field of Main, split at the first '=', so
            // A=b=c sets A to b=c; a switch with no name before '=', or naming no such field,
            // throws ArgumentException.
            foreach (string s in switches)
            {
                int eq = s.IndexOf('=');
                FieldInfo field = eq > 0 ? typeof(Main).GetField(s.Substring(0, eq)) : null;
                if (field == null)
                {
                    throw new ArgumentException("unknown switch " + s);
                }
                string value = s.Substring(eq + 1);
                // Enum values parse by name, ignoring case; other values go through
                // Convert.ChangeType with the invariant culture, so 1.5 reads the same on any
                // machine.
                field.SetValue(main, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value, true)
                    : Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
            }
            Main = main;

            // Activation follows list order: camera, the three canvases with their children, then
            // Main last.
            foreach (var root in roots)
            {
                root.SetActive(true);
            }
            EngineHost.RunFrame(FrameTime);
        }

        /// <summary>
        /// Each canvas is 1080 by 1920 units and starts inactive; the list also fixes Show's order:
        /// static, main, top.
        /// </summary>
        private Canvas CreateCanvas(string name, List<GameObject> roots)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var rt = go.AddComponent<RectTransform>();
            rt.sizeDelta = new Vector2(1080, 1920);
            Canvas canvas = go.AddComponent<Canvas>();
            _canvases.Add(canvas);
            roots.Add(go);
            return canvas;
        }

        /// <summary>
        /// Anchors 0 to 1 with a zero sizeDelta make the child fill its parent; SetParent with
        /// false keeps these local values.
        /// </summary>
        private static GameObject CreateChild(string name, Transform parent)
        {
            var go = new GameObject(name);
            var rt = go.AddComponent<RectTransform>();
            rt.SetParent(parent, false);
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
            return go;
        }

        /// <summary>
        /// Reaches public or non-public instance fields by name; a name the type does not declare
        /// leaves GetField null and ends in a NullReferenceException.
        /// </summary>
        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        /// <summary>Carries out one command line and returns what it prints.</summary>
        public string Execute(string line)
        {
            // Splitting on null splits on any whitespace and drops empties; a blank line, or one
            // whose first word starts with #, prints nothing.
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return "";
            }
            switch (words[0])
            {
                case "tap":
                    // tap takes the rest of the line as one path, so names may hold spaces: tap
                    // MainCanvas/Car Group#2 looks for the second active Car Group under
                    // MainCanvas.
                    string path = line.Trim().Substring(3).Trim();
                    GameObject target = Find(path);
                    if (target) PointerInput.Tap(target);
                    return target ? "" : "no object " + path + "\n";
                case "drag":
                    // drag takes two single-word paths; the message names the first one that did
                    // not resolve.
                    GameObject from = Need(words, 1), to = Need(words, 2);
                    if (from && to) PointerInput.Drag(from, to);
                    return from && to ? "" : "no object " + (from ? words[2] : words[1]) + "\n";
                case "wait":
                    // wait 0.5 always means half a second, 15 frames, whatever the machine's
                    // culture.
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return "";
                case "pause":
                    EngineHost.Pause();
                    return "";
                case "resume":
                    EngineHost.Resume();
                    return "";
                case "show":
                    return Show();
                case "quit":
                    Quit();
                    return "";
                default:
                    return "unknown command " + words[0] + "\n";
            }
        }

        private static GameObject Need(string[] words, int index)
        {
            return words.Length > index ? Find(words[index]) : null;
        }

        /// <summary>GameObject.Find, where a part "name#n" is the n-th active child of that name under its parent, from 1.</summary>
        private static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            int first = Array.FindIndex(parts, p => p.Contains('#'));
            if (first < 0)
            {
                return GameObject.Find(path);
            }
            string upToFirst = string.Join("/", parts, 0, first + 1);
            // Only the parent of this first match is used, as the place to start counting.
            // Example: MainCanvas/Item#2/Label looks up MainCanvas/Item, steps to MainCanvas,
            // takes its second active Item, then its first active Label, since a part without #
            // counts as #1.
            GameObject found = GameObject.Find(upToFirst.Substring(0, upToFirst.LastIndexOf('#')));
            Transform t = found ? found.transform.parent : null;
            for (int i = first; i < parts.Length && t; i++)
            {
                string[] nameAndNumber = parts[i].Split('#');
                int n = nameAndNumber.Length > 1 ? int.Parse(nameAndNumber[1]) : 1;
                Transform parent = t;
                t = null;
                for (int c = 0; c < parent.childCount && !t; c++)
                {
                    Transform child = parent.GetChild(c);
                    // n drops only for active children of that name, so the n-th one ends the
                    // inner loop; if none reaches zero, t stays null and the outer loop stops.
                    if (child.name == nameAndNumber[0] && child.gameObject.activeSelf && --n == 0)
                    {
                        t = child;
                    }
                }
            }
            return t ? t.gameObject : null;
        }

        public void Wait(float seconds)
        {
            // Seconds are rounded to whole frames, so a wait shorter than half a frame runs none.
            int frames = Mathf.RoundToInt(seconds / FrameTime);
            for (int i = 0; i < frames; i++)
            {
                if (EngineHost.Paused)
                {
                    EngineHost.PassRealtime(FrameTime);
                }
                else
                {
                    EngineHost.RunFrame(FrameTime);
                }
            }
        }

        public void Quit()
        {
            // The flag keeps EngineHost.Quit to one call, since Program calls Quit again after its
            // loop even when a quit command ended it.
            if (!Quitted)
            {
                Quitted = true;
                EngineHost.Quit();
            }
        }

        /// <summary>Every active object under the canvases, indented, with its text, sprite and widget state.</summary>
        public string Show()
        {
            // One line per object, indented two spaces per depth: name, then "text" of an enabled
            // Text, [sprite] of an enabled Image, (off) for a non-interactable Button, (on) for a
            // toggled-on Toggle.
            var sb = new StringBuilder();
            foreach (Canvas canvas in _canvases)
            {
                ShowObject(canvas.transform, 0, sb);
            }
            return sb.ToString();
        }

        private static void ShowObject(Transform t, int depth, StringBuilder sb)
        {
            // An inactive object is left out together with all its children, whatever their own
            // state.
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            sb.Append(' ', depth * 2).Append(t.name);
            Text text = t.GetComponent<Text>();
            if (text && text.enabled)
            {
                sb.Append(" \"").Append(text.text).Append('"');
            }
            Image image = t.GetComponent<Image>();
            if (image && image.enabled && image.sprite)
            {
                sb.Append(" [").Append(image.sprite.name).Append(']');
            }
            Button button = t.GetComponent<Button>();
            if (button && !button.interactable)
            {
                sb.Append(" (off)");
            }
            Toggle toggle = t.GetComponent<Toggle>();
            if (toggle && toggle.isOn)
            {
                sb.Append(" (on)");
            }
            sb.Append('\n');
            for (int i = 0; i < t.childCount; i++)
            {
                ShowObject(t.GetChild(i), depth + 1, sb);
            }
        }
    }
}
