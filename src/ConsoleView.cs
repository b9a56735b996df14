/*
 * An in-game console on the top canvas: a panel with the last maxLines log messages, and a row
 * of buttons, one for each public method that ConsoleViewOtherMethodFunc declares, each calling
 * that method. The panel is hidden while Hidden; messages are still collected then.
 */
using System.Collections.Generic;
using System.Reflection;
using Framework.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds itself in code on the first CreateInstance call and from then on copies every log message
/// into its Text, visible or not.
/// </summary>
public class ConsoleView : MonoBehaviour
{
    private static ConsoleView _instance;

    private readonly Queue<string> _lines = new Queue<string>();
    private int _maxLines;
    private Text _logText;

    public static ConsoleView Instance
    {
        get { return _instance; }
    }

    public bool Hidden
    {
        get { return !gameObject.activeSelf; }
        set { gameObject.SetActive(!value); }
    }

    /// <summary>
    /// Only the first call builds; later calls return the same view and ignore parent and maxLines.
    /// </summary>
    public static ConsoleView CreateInstance(Transform parent, int maxLines)
    {
        if (!_instance)
        {
            RectTransform root = UIRuntimeUtility.CreateUI_base("ConsoleView", parent, 0, 0, 0, 0, 0, 0, 1, 1, 0.5f, 0.5f);
            _instance = root.gameObject.AddComponent<ConsoleView>();
            _instance.setup(maxLines);
        }
        return _instance;
    }

    void setup(int maxLines)
    {
        _maxLines = maxLines;
        _logText = UIRuntimeUtility.CreateUI_Text("Log", transform, 0, -60, -20, -140, 0, 0, 1, 1, 0.5f, 0.5f);
        _logText.raycastTarget = false;

        ConsoleViewOtherMethodFunc func = gameObject.AddComponent<ConsoleViewOtherMethodFunc>();
        // DeclaredOnly keeps inherited MonoBehaviour methods out, so only methods declared on
        // ConsoleViewOtherMethodFunc itself get a button, each placed 220 units further along than
        // the one before.
        MethodInfo[] methods = typeof(ConsoleViewOtherMethodFunc).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        for (int i = 0; i < methods.Length; i++)
        {
            MethodInfo method = methods[i];
            RectTransform btn = UIRuntimeUtility.CreateUI_base(method.Name, transform, 20 + i * 220, -20, 200, 80, 0, 1, 0, 1, 0, 1);
            btn.gameObject.AddComponent<Image>();
            // method is declared inside the loop, so each listener invokes its own method, with no
            // arguments, on the one func component.
            btn.gameObject.AddComponent<Button>().onClick.AddListener(() => method.Invoke(func, null));
            UIRuntimeUtility.CreateUI_Text("Text", btn, 0, 0, 0, 0, 0, 0, 1, 1, 0.5f, 0.5f).text = method.Name;
        }
        Application.logMessageReceived += onLog;
    }

    void OnDestroy()
    {
        // Unsubscribing here stops the static log event from calling into a destroyed view.
        Application.logMessageReceived -= onLog;
    }

    void onLog(string condition, string stackTrace, LogType type)
    {
        _lines.Enqueue("[" + type + "] " + condition);
        // Keeps only the newest _maxLines entries; with maxLines 3, a fourth message drops the
        // first.
        while (_lines.Count > _maxLines)
        {
            _lines.Dequeue();
        }
        _logText.text = string.Join("\n", _lines);
    }
}
