// Stand-in for XNA Game Studio 3.1: the sound device (AudioEngine, WaveBank, SoundBank) and the music
// player (MediaPlayer, Song). Nothing is heard: cues and music requests are printed to standard output.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    internal static class AudioFile
    {
        /// <summary>Relative paths are under AppContext.BaseDirectory; '\' is read as '/'.</summary>
        internal static void Open(string path)
        {
            string full = path.Replace('\\', '/');
            if (!Path.IsPathRooted(full)) full = Path.Combine(AppContext.BaseDirectory, full);
            if (!File.Exists(full)) throw new FileNotFoundException("Audio file not found: " + full, full);
        }
    }

    public class AudioEngine : IDisposable
    {
        public AudioEngine(string settingsFile) { AudioFile.Open(settingsFile); }
        public void Dispose() { }
    }

    public class WaveBank : IDisposable
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename) { AudioFile.Open(nonStreamingWaveBankFilename); }
        public void Dispose() { }
    }

    public class SoundBank : IDisposable
    {
        public SoundBank(AudioEngine audioEngine, string filename) { AudioFile.Open(filename); }

        /// <summary>Prints "(sound: name)".</summary>
        public void PlayCue(string name) { Console.Out.WriteLine("(sound: {0})", name); }

        public void Dispose() { }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState { Stopped, Playing, Paused }

    /// <summary>A silent song carrying its asset name; it never ends by itself.</summary>
    public sealed class Song : IDisposable
    {
        internal Song(string name) { Name = name; }
        public string Name { get; private set; }
        public void Dispose() { }
    }

    /// <summary>Keeps its state and prints what it is asked to do, e.g. "(music: play Audio\track02)".</summary>
    public static class MediaPlayer
    {
        private static float volume = 1f;

        public static MediaState State { get; private set; }
        public static bool IsRepeating { get; set; }
        public static event EventHandler MediaStateChanged;

        public static float Volume
        {
            get { return volume; }
            set { volume = Math.Max(0f, Math.Min(1f, value)); }
        }

        public static void Play(Song song) { Do("play " + song.Name, MediaState.Playing); }
        public static void Pause() { Do("pause", MediaState.Paused); }
        public static void Resume() { Do("resume", MediaState.Playing); }

        /// <summary>Stopping what is already stopped does nothing (the game's fade asks every frame).</summary>
        public static void Stop()
        {
            if (State != MediaState.Stopped) Do("stop", MediaState.Stopped);
        }

        private static void Do(string what, MediaState state)
        {
            Console.Out.WriteLine("(music: {0})", what);
            if (State == state) return;
            State = state;
            EventHandler handler = MediaStateChanged;
            if (handler != null) handler(null, EventArgs.Empty);
        }
    }
}
