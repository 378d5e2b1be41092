/*
 * Plays sound effects through the audio engine and sound bank, and songs through MediaPlayer, each
 * gated by the Sound or Music option. A single private instance loads the audio files and
 * subscribes to MediaPlayer state changes. Every stop, whether from StopTrack, from FadeTrack
 * reaching zero or from a song ending, is passed on to the registered listeners.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Constructor
{
    public sealed class SoundProxy
    {
        public interface IMediaListener
        {
            void OnTrackStopped();
        }

        /// <summary>
        /// The constructor loads the audio files and hooks MediaStateChanged, so listeners are
        /// notified only once this instance exists.
        /// </summary>
        private static SoundProxy instance = new SoundProxy();

        private static List<IMediaListener> listeners = new List<IMediaListener>();

        private AudioEngine audioEngine;
        private WaveBank waveBank;
        private SoundBank soundBank;

        private SoundProxy()
        {
            audioEngine = new AudioEngine("Content\\Audio\\ConstructorAudio.xgs");
            waveBank = new WaveBank(audioEngine, "Content\\Audio\\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, "Content\\Audio\\Sound Bank.xsb");
            MediaPlayer.MediaStateChanged += new EventHandler(MediaPlayer_MediaStateChanged);
        }

        public static bool IsPlayingTrack {
            get {
                return MediaPlayer.State == MediaState.Playing;
            }
        }

        public static void PlaySound( string cue ) {
            // The option value is unboxed, so anything other than an Options.Switch stored under
            // this key throws InvalidCastException.
            if ((Options.Switch)MainOptions.Instance[MainOptions.SoundOption].Value == Options.Switch.On) {
                instance.soundBank.PlayCue( cue );
            }
        }

        public static void PlayTrack( Song song ) {
            if ((Options.Switch)MainOptions.Instance[MainOptions.MusicOption].Value == Options.Switch.On) {
                if (song != null) {
                    // The volume is reset to 0.2 on every play, which undoes any earlier fade.
                    MediaPlayer.Volume = 0.2f;
                    MediaPlayer.Play( song );
                }
            }
        }

        /// <summary>
        /// Each call lowers the volume by 0.0006, so starting from 0.2 it takes about 334 calls to
        /// reach zero and stop; the stop then notifies listeners.
        /// </summary>
        public static void FadeTrack( )
        {
            MediaPlayer.Volume -= .0006f;
            if (MediaPlayer.Volume <= 0f)
            {
                MediaPlayer.Stop();
            }
        }

        public static void StopTrack() {
            MediaPlayer.Stop();
        }

        public static void AddTrackListener(IMediaListener listener) {
            listeners.Add(listener);
        }

        /// <summary>
        /// Listeners cannot be removed one at a time; this drops all of them.
        /// </summary>
        public static void RemoveTrackListeners() {
            listeners.Clear();
        }

        /// <summary>
        /// MediaPlayer raises this on every state change, and only a change to Stopped is passed
        /// on.
        /// </summary>
        private void MediaPlayer_MediaStateChanged( object sender, EventArgs args ) {
            if (MediaPlayer.State == MediaState.Stopped) {
                foreach (IMediaListener listener in listeners) {
                    listener.OnTrackStopped();
                }
            }
        }

        internal static void PauseTrack()
        {
            MediaPlayer.Pause();
        }

        internal static void ContinueTrack()
        {
            MediaPlayer.Resume();
        }

        internal static void RepeatTrack(bool flag)
        {
            MediaPlayer.IsRepeating = flag;
        }
    }
}
