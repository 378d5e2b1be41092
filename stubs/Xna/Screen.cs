// Stand-in for XNA Game Studio 3.1: the screen (the renderer's output). Each frame records what is
// drawn, in order, as text; after each step the screen is printed to standard output if it changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Keeps one frame's record as entries in draw order. Strings drawn at one height in a batch,
    /// or one right after another, share a TextLine, sorted by X and joined with spaces.
    /// Consecutive draws of one mesh in one colour fold into a MeshRun that keeps a count and the
    /// first position only, and a sprite is kept as its bracketed name. PrintIfChanged writes the
    /// rendered text after a separator only when it differs from the last text it printed.
    /// </summary>
    internal static class Screen
    {
        internal const string Separator = "----------------------------------------";

        /// <summary>The text of the last frame drawn.</summary>
        internal static string Last = "";

        private static string printed;
        private static readonly List<object> entries = new List<object>();
        private static readonly Dictionary<float, TextLine> batchLines = new Dictionary<float, TextLine>();

        /// <summary>Strings drawn at one height: (X, text) kept in order of X.</summary>
        private sealed class TextLine
        {
            public float Y;
            public readonly List<KeyValuePair<float, string>> Parts = new List<KeyValuePair<float, string>>();
        }

        /// <summary>A run of consecutive draws of one mesh in one colour.</summary>
        private sealed class MeshRun
        {
            public string Name, Colour;
            public Vector3 First;
            public int Count;
        }

        internal static void BeginFrame() { Clear(); }

        internal static void Clear()
        {
            entries.Clear();
            batchLines.Clear();
        }

        internal static void BeginBatch() { batchLines.Clear(); }

        internal static void EndFrame() { Last = Render(); }

        internal static void PrintIfChanged()
        {
            if (Last == printed) return;
            printed = Last;
            Console.Out.WriteLine(Separator);
            if (Last.Length > 0) Console.Out.WriteLine(Last);
        }

        internal static void Text(string text, Vector2 position)
        {
            TextLine line;
            if (!batchLines.TryGetValue(position.Y, out line))
            {
                line = entries.Count > 0 ? entries[entries.Count - 1] as TextLine : null;
                if (line == null || line.Y != position.Y)
                {
                    line = new TextLine { Y = position.Y };
                    entries.Add(line);
                }
                batchLines[position.Y] = line;
            }
            int at = line.Parts.Count;
            while (at > 0 && line.Parts[at - 1].Key > position.X) at--;
            line.Parts.Insert(at, new KeyValuePair<float, string>(position.X, text ?? ""));
        }

        internal static void Sprite(Texture2D texture)
        {
            entries.Add("[" + (texture == null ? "?" : texture.Name) + "]");
        }

        internal static void Mesh(string name, Vector3 translation, Vector3 diffuse)
        {
            string colour = Color.NameOf(diffuse) ?? Numbers(diffuse);
            MeshRun last = entries.Count > 0 ? entries[entries.Count - 1] as MeshRun : null;
            if (last != null && last.Name == name && last.Colour == colour)
                last.Count++;
            else
                entries.Add(new MeshRun { Name = name, Colour = colour, First = translation, Count = 1 });
        }

        private static string Render()
        {
            StringBuilder text = new StringBuilder();
            foreach (object entry in entries)
            {
                if (text.Length > 0) text.Append('\n');
                TextLine line = entry as TextLine;
                MeshRun run = entry as MeshRun;
                if (line != null)
                {
                    for (int i = 0; i < line.Parts.Count; i++)
                        text.Append(i > 0 ? " " : "").Append(line.Parts[i].Value);
                }
                else if (run != null)
                {
                    text.Append(run.Name).Append(' ').Append(Numbers(run.First)).Append(' ').Append(run.Colour);
                    if (run.Count > 1) text.Append(" x").Append(run.Count);
                }
                else text.Append(entry);
            }
            return text.ToString();
        }

        private static string Numbers(Vector3 v) { return "(" + Number(v.X) + ", " + Number(v.Y) + ", " + Number(v.Z) + ")"; }

        /// <summary>Invariant culture, at most 2 decimals, no negative zero.</summary>
        internal static string Number(float value)
        {
            double rounded = Math.Round((double)value, 2);
            if (rounded == 0) rounded = 0;
            return rounded.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
