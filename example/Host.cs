using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Coffee.UIEffects;
using Naninovel;
using SweetSugar.Scripts.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the start's commands, one a line, as the event system, the novel's commands and the player's hands would
/// act on the scene.
/// </summary>
public static class Host
{
    /// <summary>
    /// The data folder: the nearest "Assets" folder from the current one upward.
    /// </summary>
    public static string findAssets()
    {
        // Walks up from the current folder, so the program can start from any folder inside the
        // project.
        for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "Assets"))) return Path.Combine(dir.FullName, "Assets");
        // With no "Assets" folder above, the relative name is returned and is read against the
        // current folder.
        return "Assets";
    }

    /// <summary>
    /// An active object by its name or the end of its path ("Stories/Content/NovelItem(Clone)"); "#n" picks the
    /// n-th of several, from 0.
    /// </summary>
    public static GameObject Find(string path)
    {
        // The lazy first group leaves a trailing "#n" to the second, so
        // "Stories/Content/NovelItem(Clone)#1" gives three names and index 1.
        Match m = Regex.Match(path, "^(.*?)(?:#(\\d+))?$");
        string[] names = m.Groups[1].Value.Split('/');
        int index = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
        // Matches come in the order SceneRunner.all gives them; an index past the last match gives
        // null.
        return SceneRunner.all<Transform>().Where(t => fits(t, names)).Select(t => t.gameObject).ElementAtOrDefault(index);
    }

    static bool fits(Transform t, string[] names)
    {
        // Compares from the last name up through the parents and never checks for the root, so a
        // path only has to match the end.
        for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
            if (t == null || t.name != names[i]) return false;
        return true;
    }

    /// <summary>
    /// Runs one command line and returns its output, an error text, or "" when there is nothing to
    /// print; exceptions are never thrown to the caller.
    /// </summary>
    public static string Run(string line)
    {
        // A word in double quotes keeps its spaces and loses the quotes; quotes cannot be escaped,
        // and "" gives an empty word.
        string[] words = Regex.Matches(line, "\"([^\"]*)\"|\\S+").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
        try
        {
            switch (words.FirstOrDefault())
            {
                // A blank line has no words and prints nothing.
                case null: return "";
                case "frames": SceneRunner.Frames(int.Parse(words[1])); return "";
                // The invariant culture makes "1.5" read the same in every locale.
                case "mouse": Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)); return "";
                // A name with no active match is an error, while "show" alone prints the whole
                // scene.
                case "show": return show(words.Length > 1 ? Find(words[1]) ?? throw new ArgumentException("no active " + words[1]) : null);
                case "click":
                    Button button = Find(words[1])?.GetComponent<Button>();
                    if (!button || !button.enabled) return "no enabled button " + words[1];
                    button.onClick.Invoke();
                    return "";
                case "call": return call(words);
                default: return "unknown command " + words[0];
            }
        }
        catch (Exception e)
        {
            // Reflection wraps a thrown exception in TargetInvocationException, so the inner
            // message is reported. A missing argument ends here as an index error.
            return "error: " + (e is TargetInvocationException ? e.InnerException : e).Message;
        }
    }

    /// <summary>
    /// call &lt;object&gt; &lt;component&gt; &lt;method&gt; [arguments]: a public method of a component, static ones too,
    /// with arguments of simple types; "null" passes null. A static method needs no active object.
    /// </summary>
    static string call(string[] words)
    {
        // Matches the type's short name and takes the first such component on the object.
        Component component = Find(words[1])?.components.FirstOrDefault(c => c.GetType().Name == words[2]);
        // With no such active component, only the static methods of the game's component type are reached.
        Type type = component?.GetType() ?? typeof(GameController).Assembly.GetTypes().FirstOrDefault(t => t.Name == words[2] && t.IsSubclassOf(typeof(Component)))
            ?? throw new ArgumentException($"no {words[2]} on an active {words[1]}");
        string[] args = words.Skip(4).ToArray();
        // Overloads are tried in the order GetMethods returns them; the first whose arguments
        // convert is called.
        foreach (MethodInfo method in type.GetMethods().Where(m => m.Name == words[3] && (component != null || m.IsStatic)))
        {
            ParameterInfo[] parameters = method.GetParameters();
            // Skips methods with fewer parameters than arguments, or with a parameter past the
            // arguments that has no default.
            if (args.Length > parameters.Length || parameters.Skip(args.Length).Any(p => !p.HasDefaultValue)) continue;
            object[] values;
            try { values = parameters.Select((p, i) => i < args.Length ? convert(args[i], p.ParameterType) : p.DefaultValue).ToArray(); }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException) { continue; }
            object result = method.Invoke(method.IsStatic ? null : component, values);
            // Only strings and primitives come back as text; void, null and other objects give "".
            return result is string || (result != null && result.GetType().IsPrimitive) ? result.ToString() : "";
        }
        throw new ArgumentException($"no {words[2]}.{words[3]} for these arguments");
    }

    static object convert(string value, Type type)
    {
        // The literal text "null" therefore cannot be passed as a string.
        if (value == "null") return null;
        // Enum.Parse takes a member name or a number; an unknown name throws ArgumentException,
        // which sends call on to the next overload.
        if (type.IsEnum) return Enum.Parse(type, value);
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The visible UI: the novel's position and the music with its volume, then each active object with its texts,
    /// images, fills, alphas, positions, dropdown options and animator states.
    /// </summary>
    static string show(GameObject from)
    {
        var text = new StringBuilder();
        IScriptPlayer player = Engine.GetService<IScriptPlayer>();
        // Take(PlayedIndex + 1) includes the played line, so a label on that line counts; with no
        // label yet, nothing follows the "#".
        if (from == null && player?.PlayedScript != null)
            text.AppendLine($"novel: {player.PlayedScript.name}#{player.PlayedScript.Lines.Take(player.PlayedIndex + 1).OfType<LabelScriptLine>().LastOrDefault()?.LabelText}");
        if (from == null && MusicBase.Instance?.playing != null)
            text.AppendLine($"music: {MusicBase.Instance.playing.name} {MusicBase.Instance.trackVolume:0.##}");
        void write(GameObject go, int depth)
        {
            text.Append(' ', depth * 2).Append(go.name);
            foreach (Component c in go.components) text.Append(describe(c));
            text.AppendLine();
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) write(child.gameObject, depth + 1);
        }
        // Roots named with "[" are left out, such as the "[DOTween]" object the tween stub
        // creates.
        foreach (GameObject root in from != null ? new[] { from } : SceneRunner.roots.Where(r => r.activeSelf && !r.name.StartsWith("[")).ToArray())
            write(root, 0);
        return text.ToString();
    }

    static string describe(Component c)
    {
        switch (c)
        {
            case RectTransform r:
                // A zero position and a zero width are left out, so an untouched object prints
                // only its name.
                return (r.anchoredPosition.x != 0 || r.anchoredPosition.y != 0 ? " pos=" + r.anchoredPosition : "") + (r.sizeDelta.x != 0 ? " width=" + r.sizeDelta.x.ToString("0.##", CultureInfo.InvariantCulture) : "");
            case TextMeshProUGUI t:
                return $" \"{t.text}\"" + (t.alpha != 1 ? $" alpha={t.alpha:0.##}" : "");
            case Text t:
                return $" \"{t.text}\"";
            case Image i:
                // The color is left out when it is opaque white; channels are truncated, so 0.5
                // gives 7F.
                return (i.sprite ? $" image={i.sprite.name}{i.sprite.texture.width}x{i.sprite.texture.height}" : "") + (i.fillAmount != 1 ? $" fill={i.fillAmount:0.##}" : "")
                    + (i.color.r != 1 || i.color.g != 1 || i.color.b != 1 || i.color.a != 1 ? $" color=#{(int)(i.color.r * 255):X2}{(int)(i.color.g * 255):X2}{(int)(i.color.b * 255):X2}{(int)(i.color.a * 255):X2}" : "");
            case CanvasGroup g:
                return g.alpha != 1 ? $" alpha={g.alpha:0.##}" : "";
            case Animator a:
                // States are sorted by name so the output does not depend on the order of the
                // dictionary.
                return a.states.Count + a.triggers.Count == 0 ? "" : " animator[" + string.Join(", ", a.states.OrderBy(s => s.Key).Select(s => $"{s.Key}:{s.Value}").Concat(a.triggers.Select(t => "trigger " + t))) + "]";
            case Dropdown d:
                return $" options[{d.value}]=" + string.Join("|", d.options.Select(o => o.text));
            case Button b:
                return b.enabled ? "" : " (disabled)";
            case UIEffect e:
                return e.effectMode != EffectMode.None ? $" effect={e.effectMode} blur={e.blurFactor}" : "";
            default:
                return "";
        }
    }
}
