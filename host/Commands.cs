// The example host's commands, one a line: Program reads them from stdin, tests call Run directly.
// A path holding spaces is written in double quotes (click and show take the rest of the line).
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UIToggle = UnityEngine.UI.Toggle;

/// <summary>
/// Parses one text command per call and drives the running UI with it. Run echoes the line, takes
/// the verb and its words off with Next, and finds objects through Find and Get. It then calls
/// handlers the way a tap would (SendMessage, onClick, isOn, value) or advances the Engine. Show
/// prints the object tree so a script can check what earlier commands did. A missing object, a bad
/// number or an exception inside a handler each becomes one printed line, so a command list keeps
/// running until quit.
/// </summary>
public static class Commands
{
    // Runs one line between frames; false once the line is quit.
    public static bool Run(string line, TextWriter output)
    {
        // Blank lines and lines starting with # return before the echo, so a command file can hold
        // comments that leave no trace in the transcript.
        string rest = line.Trim();
        if (rest.Length == 0 || rest.StartsWith("#"))
            return true;
        // The echo comes before any output the command makes, so in a transcript each command sits
        // directly above its own results.
        output.WriteLine("> " + rest);
        // The verb is the first word and is case-sensitive; anything not matched below is reported
        // as unknown and the loop goes on.
        string verb = Next(ref rest);
        try
        {
            switch (verb)
            {
                case "send":
                    {
                        // The method word is taken even when the object is missing, and whatever
                        // text remains becomes one string argument. With nothing left, SendMessage
                        // gets no argument, so "send MainCamera BtnTakeSeat 3" passes "3".
                        GameObject go = Find(Next(ref rest), output);
                        string method = Next(ref rest);
                        if (go == null)
                            break;
                        if (rest.Length == 0)
                            go.SendMessage(method);
                        else
                            go.SendMessage(method, Unquote(rest));
                        break;
                    }
                case "click":
                    {
                        // click takes the whole rest of the line as the path, so a path with
                        // spaces needs no quotes here.
                        Button button = Get<Button>(Unquote(rest), output);
                        if (button == null)
                            break;
                        // A button that is not interactable, or that has any ancestor at x scale
                        // 0, is reported rather than pressed, so a script cannot press what a
                        // player could not tap.
                        if (!button.interactable || Hidden(button.transform))
                            output.WriteLine("not clickable now: " + rest);
                        else
                            button.onClick.Invoke();
                        break;
                    }
                case "type":
                    {
                        InputField input = Get<InputField>(Next(ref rest), output);
                        if (input != null)
                            input.text = Unquote(rest);
                        break;
                    }
                case "slide":
                    {
                        Slider slider = Get<Slider>(Next(ref rest), output);
                        // The value is parsed in the invariant culture, so "0.5" works under any
                        // locale; text that will not parse throws and is reported by the catch
                        // below.
                        if (slider != null)
                            slider.value = float.Parse(rest, CultureInfo.InvariantCulture);
                        break;
                    }
                case "toggle":
                    {
                        GameObject go = Find(Next(ref rest), output);
                        // Any word other than exactly "on" means off.
                        bool on = rest == "on";
                        if (go == null)
                            break;
                        UIToggle toggle = go.GetComponent<UIToggle>();
                        global::Toggle own = go.GetComponent<global::Toggle>();
                        // A UnityEngine UI toggle is set directly. The project's own Toggle is
                        // clicked only when its IsOn differs from the wanted state, so "toggle X
                        // on" on one that is already on does nothing.
                        if (toggle != null)
                            toggle.isOn = on;
                        else if (own != null && own.IsOn != on)
                            own.button.onClick.Invoke();
                        break;
                    }
                case "back":
                    Engine.PressBack();
                    break;
                case "wait":
                    // The number uses the invariant culture, e.g. "wait 2.5"; a malformed number
                    // is reported as an error.
                    Engine.RunFor(double.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "show":
                    if (rest.Length == 0)
                    {
                        // With no path, every root in Engine.Roots is printed in turn, each
                        // starting at depth zero.
                        foreach (GameObject root in Engine.Roots)
                            Show(root.transform, 0, output);
                    }
                    else
                    {
                        GameObject go = Find(Unquote(rest), output);
                        if (go != null)
                            Show(go.transform, 0, output);
                    }
                    break;
                case "quit":
                    return false;
                default:
                    output.WriteLine("unknown command: " + verb);
                    break;
            }
        }
        catch (Exception e)
        {
            // This also catches exceptions thrown inside the handlers the command invoked; only
            // the message is printed, and Run still returns true so later lines run.
            output.WriteLine("error: " + e.Message);
        }
        return true;
    }

    static string Next(ref string rest)
    {
        // For a quoted word the end is just past the closing quote. For example, rest "\"Button
        // Panel\" x" gives end 14, the word Button Panel and rest "x".
        int end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) + 1 : rest.IndexOf(' ');
        // This covers no space left, a missing closing quote (IndexOf gives -1, plus 1 is 0) and
        // an empty rest; each takes the whole remainder.
        if (end <= 0)
            end = rest.Length;
        string word = Unquote(rest.Substring(0, end));
        rest = rest.Substring(end).Trim();
        return word;
    }

    static string Unquote(string text)
    {
        // Only text that starts and ends with a quote and has at least two characters is stripped;
        // a lone quote character is returned as it is.
        return text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
    }

    static GameObject Find(string path, TextWriter output)
    {
        // GameObject.Find returns only active objects, and the path may be a slash-separated
        // hierarchy path.
        GameObject go = GameObject.Find(path);
        if (go == null)
            output.WriteLine("not found (or inactive): " + path);
        return go;
    }

    static T Get<T>(string path, TextWriter output) where T : Component
    {
        GameObject go = Find(path, output);
        // Only one message is printed: not found from Find, or a missing component when the object
        // exists.
        T component = go == null ? null : go.GetComponent<T>();
        if (go != null && component == null)
            output.WriteLine("no " + typeof(T).Name + " on " + path);
        return component;
    }

    // A panel at scale 0 (PanelDisplay, HelpPanel, ChatManager) is closed: its buttons cannot be hit.
    static bool Hidden(Transform t)
    {
        // Walks from the object up to the root; only the x scale is tested, so an object at scale
        // (0, 1) also counts as hidden.
        for (; t != null; t = t.parent)
        {
            if (t.localScale.x == 0f)
                return true;
        }
        return false;
    }

    // One line an object: name, state and what it shows, then its children indented.
    static void Show(Transform t, int depth, TextWriter output)
    {
        GameObject go = t.gameObject;
        // Two spaces of indent per depth level show the nesting.
        string line = new string(' ', depth * 2) + go.name;
        if (!go.activeSelf)
            line += " (inactive)";
        if (t.localScale.x == 0f)
            line += " (hidden)";
        if (t.localPosition != Vector3.zero)
            line += " at " + t.localPosition;
        Camera camera = go.GetComponent<Camera>();
        if (camera != null)
            line += " [camera size " + camera.orthographicSize + "]";
        Text text = go.GetComponent<Text>();
        TextMesh mesh = go.GetComponent<TextMesh>();
        InputField input = go.GetComponent<InputField>();
        Button button = go.GetComponent<Button>();
        UIToggle toggle = go.GetComponent<UIToggle>();
        global::Toggle own = go.GetComponent<global::Toggle>();
        Slider slider = go.GetComponent<Slider>();
        SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
        Image image = go.GetComponent<Image>();
        Sprite sprite = renderer != null ? renderer.sprite : image != null ? image.sprite : null;
        // Newlines are escaped so each object stays on one printed line.
        if (text != null && text.text.Length > 0)
            line += " \"" + text.text.Replace("\n", "\\n") + "\"";
        if (mesh != null && mesh.text.Length > 0)
            line += " \"" + mesh.text.Replace("\n", "\\n") + "\"";
        if (input != null)
            line += " [input \"" + input.text + "\"]";
        if (button != null && !button.interactable)
            line += " (not interactable)";
        if (toggle != null || own != null)
            line += (toggle != null ? toggle.isOn : own.IsOn) ? " [on]" : " [off]";
        if (slider != null)
            line += string.Format(CultureInfo.InvariantCulture, " [{0} in {1}..{2}]", slider.value, slider.minValue, slider.maxValue);
        if (sprite != null && sprite.name.Length > 0)
            line += " <" + sprite.name + ">";
        output.WriteLine(line);
        // Children are printed whether or not they are active, each one right after its parent.
        for (int i = 0; i < t.childCount; i++)
            Show(t.GetChild(i), depth + 1, output);
    }
}
