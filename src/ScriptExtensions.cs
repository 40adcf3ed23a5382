using System.Collections.Generic;
using System.Linq;
using Naninovel;

public static class ScriptExtensions
{
    /// <summary>
    /// The labels of a novel script, in order.
    /// </summary>
    public static List<string> GetLables(this Script script)
    {
        return script.Lines.OfType<LabelScriptLine>().Select(line => line.LabelText).ToList();
    }
}
