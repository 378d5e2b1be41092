using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

// The game's statics (options, blocks, awards, storage) are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Constructor.Tests
{
    /// <summary>
    /// The game as Program runs it, one step of pad input at a time, with what it prints kept.
    /// Each session has its own storage folder; the shared options are put back at the end.
    /// </summary>
    internal sealed class Session : IDisposable
    {
        public readonly TheGame Game;
        public readonly string StorageRoot = Path.Combine(Path.GetTempPath(), "constructor-tests", Guid.NewGuid().ToString());
        private readonly StringWriter output = new StringWriter();
        private readonly TextWriter console = Console.Out;

        public Session(bool trial = true)
        {
            Guide.IsTrialMode = trial;
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", StorageRoot);
            Console.SetOut(output);
            Game = new TheGame();
            Game.Start();
        }

        public string Output { get { return output.ToString(); } }

        /// <summary>What the last frame drew.</summary>
        public string Screen { get { return Microsoft.Xna.Framework.Graphics.Screen.Last; } }

        public string SavedGames { get { return Path.Combine(StorageRoot, "Constructor360"); } }

        public void Press(params string[] steps)
        {
            foreach (string step in steps)
                Game.Step(step);
        }

        /// <summary>Output printed from now on, after the given steps.</summary>
        public string After(params string[] steps)
        {
            int from = output.ToString().Length;
            Press(steps);
            return output.ToString().Substring(from);
        }

        public void ToMainMenu()
        {
            Press("");
            for (int i = 0; i < 40 && !Screen.Contains("Build Something New"); i++)
                Game.Step(Screen.Contains("splash") ? "Start" : "");
            Assert.Contains("> Build Something New", Screen);
        }

        /// <summary>Moves the main menu's selection down to the option and presses A.</summary>
        public void Choose(string option)
        {
            for (int i = 0; i < 15 && !Screen.Contains("> " + option); i++)
                Press("DPadDown");
            Assert.Contains("> " + option, Screen);
            Press("A", "");
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)Find(owner.GetType(), name).GetValue(owner);
        }

        public static void SetField(object owner, string name, object value)
        {
            Find(owner.GetType(), name).SetValue(owner, value);
        }

        private static FieldInfo Find(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(name);
        }

        /// <summary>The state TheGame runs now.</summary>
        public object State { get { return Field<object>(Game, "gameState"); } }

        public void Dispose()
        {
            Console.SetOut(console);
            Guide.IsTrialMode = true;
            MainOptions.Instance["Sound"].Value = Options.Switch.On;
            MainOptions.Instance["Music"].Value = Options.Switch.On;
            MainOptions.Instance["Board Size"].Value = MainOptions.BoardSize.Small;
            MainOptions.Instance["Difficulty"].Value = Options.Difficulty.Easy;
            Awards.Instance = new Awards(Awards.MaxAwards);
            if (Directory.Exists(StorageRoot))
                Directory.Delete(StorageRoot, true);
        }
    }
}
