// Plays one session of the game through the example host, with the game's assemblies loaded
// afresh into a collectible context, as one Unity play session would have them.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace Tests
{
    public sealed class GameSession : IDisposable
    {
        private static readonly string[] Own = { "Example", "Game", "UnityEngine", "DOTween" };

        private sealed class Context : AssemblyLoadContext
        {
            public Context() : base(true) { }

            protected override Assembly Load(AssemblyName name)
            {
                string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return Array.IndexOf(Own, name.Name) >= 0 ? LoadFromAssemblyPath(path) : null;
            }
        }

        private readonly Context _context = new Context();

        public const string Buy = "tap MainCanvas/GamingUI/ShopGroup/QuickBuyBtn";
        public const string Track = "MainCanvas/GamingUI/RaceTrack";

        /// <summary>The path of parking slot i: slots 0 to 9 two to a column, from 10 one to a column.</summary>
        public static string Slot(int i) => "MainCanvas/GamingUI/CarGrid/Grid/Column" + (i < 10 ? i / 2 : i - 10) + "/Btn" + i;

        public string SaveFolder { get; }
        public dynamic Host { get; }
        public dynamic Main => Host.Main;
        public dynamic Player => Host.Main.GamePlayer;
        public string SaveFile => Path.Combine(SaveFolder, "player.json");

        public GameSession(string saveFolder = null, int seed = 1, params string[] switches)
        {
            SaveFolder = saveFolder ?? Directory.CreateTempSubdirectory("game-test").FullName;
            Assembly engine = _context.LoadFromAssemblyName(new AssemblyName("UnityEngine"));
            engine.GetType("UnityEngine.Random").GetMethod("InitState").Invoke(null, new object[] { seed });
            Type host = _context.LoadFromAssemblyName(new AssemblyName("Example")).GetType("Example.GameHost");
            Host = Activator.CreateInstance(host, SaveFolder, switches);
        }

        /// <summary>Runs each command line and returns what they print.</summary>
        public string Run(params string[] lines)
        {
            string output = "";
            foreach (string line in lines)
            {
                output += (string)Host.Execute(line);
            }
            return output;
        }

        public string Show() => Run("show");

        public void Dispose()
        {
            Host.Quit();
            _context.Unload();
        }
    }
}
