// Stand-in for Naninovel: the engine and its services, novel scripts, and the commands the game runs. The script
// player plays a script by name from its .nani file, at a label when given, and remembers what plays; it does not
// run the script's lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx.Async;
using UnityEngine;

namespace Naninovel
{
    public interface IEngineService
    {
        void ResetService();
    }

    public interface IScriptPlayer : IEngineService
    {
        event Action<Script> OnPlay;
        Script PlayedScript { get; }
        int PlayedIndex { get; }
        bool SkipActive { get; }
        bool BlockSkip { get; set; }
        void SetSkipEnabled(bool enabled);
        UniTask PreloadAndPlayAsync(string scriptName, string gotoId = null);
    }

    public interface IAudioManager : IEngineService
    {
        float MasterVolume { get; set; }
        float SfxVolume { get; set; }
        float BgmVolume { get; set; }
        UniTask InitializeServiceAsync();
    }

    public interface ILocalizationManager : IEngineService
    {
        string SelectedLocale { get; }
        IEnumerable<string> GetAvailableLocales();
        UniTask SelectLocaleAsync(string locale);
    }

    public interface ICustomVariableManager : IEngineService
    {
        string GetVariableValue(string name);
        void SetVariableValue(string name, string value);
    }

    public static class Engine
    {
        static readonly List<IEngineService> services = new List<IEngineService>();

        public static bool Initialized { get; private set; }
        public static T GetService<T>() where T : class, IEngineService => services.OfType<T>().FirstOrDefault();

        internal static void initialize()
        {
            services.AddRange(new IEngineService[] { new ScriptPlayer(), new AudioManager(), new LocalizationManager(), new CustomVariableManager() });
            Initialized = true;
        }

        internal static void resetState() => services.ForEach(s => s.ResetService());

        public static void Destroy()
        {
            services.Clear();
            Initialized = false;
        }
    }

    public static class RuntimeInitializer
    {
        /// <summary>
        /// Initializes the services at once and returns a completed task, whereas Naninovel's
        /// initializer loads the engine's configuration and services asynchronously.
        /// </summary>
        public static UniTask InitializeAsync()
        {
            if (!Engine.Initialized) Engine.initialize();
            return default;
        }
    }

    public class ScriptLine { }

    public class LabelScriptLine : ScriptLine
    {
        public string LabelText;
    }

    public class Script : ScriptableObject
    {
        public List<ScriptLine> Lines = new List<ScriptLine>();

        /// <summary>
        /// Only label lines keep their text: every other line becomes an empty ScriptLine, whether
        /// it is a command, a comment or printed text, whereas Naninovel parses each line into its
        /// own line type.
        /// </summary>
        protected internal override void import(string text)
        {
            Lines = text.Split('\n').Select(l => l.Trim()).Select(l => l.StartsWith("#") ? new LabelScriptLine { LabelText = l.Substring(1).Trim() } : new ScriptLine()).ToList();
        }
    }

    public class NamedString
    {
        public readonly string Name, NamedValue;
        public NamedString(string name, string namedValue) { Name = name; NamedValue = namedValue; }
    }

    public class NullableString
    {
        public string Value;
    }

    public class StringListParameter
    {
        internal readonly List<string> values = new List<string>();

        public NullableString this[int index]
        {
            set
            {
                while (values.Count <= index) values.Add(null);
                values[index] = value?.Value;
            }
        }
    }

    class ScriptPlayer : IScriptPlayer
    {
        public event Action<Script> OnPlay;
        public Script PlayedScript { get; private set; }
        public int PlayedIndex { get; private set; }
        public bool SkipActive { get; private set; }
        public bool BlockSkip { get; set; }

        public void SetSkipEnabled(bool enabled) => SkipActive = enabled;

        public UniTask PreloadAndPlayAsync(string scriptName, string gotoId = null)
        {
            string resources = Path.Combine(Application.dataPath, "Resources");
            string file = Directory.GetFiles(resources, scriptName + ".nani", SearchOption.AllDirectories).FirstOrDefault();
            Script script = file == null ? null : Resources.Load<Script>(Path.ChangeExtension(Path.GetRelativePath(resources, file), null));
            int index = script == null ? -1 : gotoId == null ? 0 : script.Lines.FindIndex(l => (l as LabelScriptLine)?.LabelText == gotoId);
            if (index < 0)
            {
                Debug.LogError($"Failed to play `{scriptName}` at `{gotoId}`: no such script or label.");
                return default;
            }
            PlayedScript = script;
            PlayedIndex = index;
            OnPlay?.Invoke(script);
            return default;
        }

        public void ResetService()
        {
            PlayedScript = null;
            PlayedIndex = 0;
        }
    }

    class AudioManager : IAudioManager
    {
        public float MasterVolume { get; set; } = 1;
        public float SfxVolume { get; set; } = 1;
        public float BgmVolume { get; set; } = 1;
        public UniTask InitializeServiceAsync() => default;
        public void ResetService() { }
    }

    /// <summary>
    /// The source locale, and one more for each folder under Resources/Naninovel/Localization.
    /// </summary>
    class LocalizationManager : ILocalizationManager
    {
        /// <summary>
        /// The source locale is fixed here as "en", whereas Naninovel takes it from its
        /// localization configuration.
        /// </summary>
        public string SelectedLocale { get; private set; } = "en";

        public IEnumerable<string> GetAvailableLocales()
        {
            string dir = Path.Combine(Application.dataPath, "Resources", "Naninovel", "Localization");
            return new[] { "en" }.Concat(Directory.Exists(dir) ? Directory.GetDirectories(dir).Select(Path.GetFileName) : new string[0]);
        }

        public UniTask SelectLocaleAsync(string locale)
        {
            if (GetAvailableLocales().Contains(locale)) SelectedLocale = locale;
            else Debug.LogError($"Locale `{locale}` is not available.");
            return default;
        }

        public void ResetService() { }
    }

    class CustomVariableManager : ICustomVariableManager
    {
        readonly Dictionary<string, string> variables = new Dictionary<string, string>();
        public string GetVariableValue(string name) => variables.TryGetValue(name, out string value) ? value : null;
        public void SetVariableValue(string name, string value) => variables[name] = value;
        public void ResetService() => variables.Clear();
    }
}

namespace Naninovel.Commands
{
    public abstract class Command
    {
        public abstract UniTask ExecuteAsync();
    }

    /// <summary>
    /// Goes to a script and label; the engine's state is reset first unless the reset list holds "-".
    /// </summary>
    public class Goto : Command
    {
        public NamedString Path;
        public StringListParameter ResetState;

        public override UniTask ExecuteAsync()
        {
            IScriptPlayer player = Engine.GetService<IScriptPlayer>();
            string script = Path.Name ?? player.PlayedScript?.name;
            if (ResetState == null || !ResetState.values.Contains("-")) Engine.resetState();
            return player.PreloadAndPlayAsync(script, Path.NamedValue);
        }
    }

    public class ResetState : Command
    {
        public override UniTask ExecuteAsync()
        {
            Engine.resetState();
            return default;
        }
    }
}
