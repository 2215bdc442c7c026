using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

// Runs the game as the README's start command does (host/, typed commands, its own data
// folder), each run in a load context of its own, as a new start of the program would be.
public sealed class GameRun : IDisposable
{
    public readonly string Data = Path.Combine(Path.GetTempPath(), "blicke-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// A collectible context of its own gives every Play fresh statics, as a new start of the
    /// program would, such as the singletons and the set of installed apps in the stubs.
    /// </summary>
    sealed class Start : AssemblyLoadContext
    {
        public Start() : base(isCollectible: true) { }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            // Only these three load anew. A null answer lets every other assembly resolve from the
            // default context, so types shared with the test stay the same.
            return name.Name is "Host" or "Game" or "Stubs" ? LoadFromAssemblyPath(path) : null;
        }
    }

    // "before" is the test's own call into the stand-ins (given a way to find their types).
    public string Play(string commands, string options = "", Action<Func<string, Type>> before = null)
    {
        Start start = new Start();
        Assembly host = start.LoadFromAssemblyName(new AssemblyName("Host"));
        Assembly stubs = start.LoadFromAssemblyName(new AssemblyName("Stubs"));
        // This runs after Stubs is loaded in this context and before Program.Run, so whatever it
        // sets is seen by this run only.
        before?.Invoke(name => stubs.GetType(name, true));
        StringWriter output = new StringWriter();
        // "--data" always comes last. Empty options give just { "--data", Data }.
        string[] args = options.Split(' ', StringSplitOptions.RemoveEmptyEntries).Concat(new[] { "--data", Data }).ToArray();
        host.GetType("Program").GetMethod("Run").Invoke(null, new object[] { args, new StringReader(commands), output });
        // Data outlives Unload, so a later Play on the same GameRun starts from this run's saved
        // progress.
        start.Unload();
        return output.ToString();
    }

    // What each "screen" command printed, in order.
    public static string[] Screens(string output)
    {
        // Skip(1) drops what came before the first "screen". Each piece ends at the next echoed
        // prompt, "\n> ".
        return output.Split("> screen\n").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();
    }

    public static string LastScreen(string output) { return Screens(output).Last(); }

    public void Dispose()
    {
        if (Directory.Exists(Data)) Directory.Delete(Data, true);
    }
}
