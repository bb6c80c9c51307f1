using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the host on an input script, as a player starts the game, and reads its trace.</summary>
public class Play
{
    public readonly string prefs = Path.GetTempFileName();
    public string[] trace;
    public int result;

    /// <summary>Saved preferences to start from, one key=value a line.</summary>
    public Play Saved(params string[] lines)
    {
        File.WriteAllLines(prefs, lines);
        return this;
    }

    public Play Run(string script, params string[] args)
    {
        StringWriter w = new StringWriter();
        result = Program.Run(args.Concat(new[] { "--prefs", prefs }).ToArray(), new StringReader(script.Replace("; ", "\n")), w);
        trace = w.ToString().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l != "").ToArray();
        return this;
    }

    /// <summary>The debug start into the board: four computers on stage 0, no items, no bombs, then fields.</summary>
    public Play Board(string script, params string[] fields)
    {
        string none = "None,None,None";
        string[] start = {
            "--scene", "debug", "--seed", "7", "debugSelect=Board", "boardStage=0", "nowTurn=0", "bgmVolume=10", "seVolume=10",
            "setBomb=" + string.Join(",", Enumerable.Repeat("-1", 20)),
            "gikoItem=" + none, "monaItem=" + none, "moralerItem=" + none, "ciItem=" + none,
            "gikoCom=true", "monaCom=true", "moralerCom=true", "ciCom=true",
        };
        return Run(script, start.Concat(fields).ToArray());
    }

    public Dictionary<string, int> SavedNow()
    {
        return File.ReadAllLines(prefs).Select(l => l.Split('=')).ToDictionary(kv => kv[0], kv => int.Parse(kv[1]));
    }

    /// <summary>The frame of the first trace line that holds text.</summary>
    public int Frame(string text)
    {
        string line = trace.First(l => l.Contains(text));
        return int.Parse(line.Split(' ')[0]);
    }

    public bool Has(string text) => trace.Any(l => l.Contains(text));

    public int Count(string text) => trace.Count(l => l.Contains(text));
}
