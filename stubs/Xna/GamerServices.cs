// Stand-in for XNA Game Studio 3.1: sign-in and billing (Guide, Gamer, SignedInGamer, presence,
// GamerServicesComponent). Nobody is signed in and the game is an unpaid trial.
using System;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPresenceMode { None, AtMenu, DifficultyEasy, DifficultyMedium, DifficultyHard }

    public sealed class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }

        /// <summary>The player answers what the Guide showed during the frame: its callback is called here.</summary>
        public override void Update(GameTime gameTime) { Guide.Answer(); }
    }

    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection signedIn = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers { get { return signedIn; } }
        public string Gamertag { get; internal set; }
    }

    /// <summary>Nobody is signed in: every pad's gamer is null.</summary>
    public sealed class SignedInGamerCollection
    {
        internal SignedInGamerCollection() { }
        public SignedInGamer this[PlayerIndex index] { get { return null; } }
    }

    public sealed class SignedInGamer : Gamer
    {
        internal SignedInGamer() { Presence = new GamerPresence(); }
        public GamerPresence Presence { get; private set; }
        public GamerProfile GetProfile() { return new GamerProfile(); }
    }

    public sealed class GamerPresence
    {
        internal GamerPresence() { }
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public sealed class GamerProfile
    {
        internal GamerProfile() { }
        public Texture2D GamerPicture { get { return null; } }
    }

    public static class Guide
    {
        static Guide() { IsTrialMode = true; }

        /// <summary>An unpaid trial; only a test's own call changes it.</summary>
        public static bool IsTrialMode { get; internal set; }

        public static bool IsVisible { get { return false; } }

        public static void ShowSignIn(int paneCount, bool onlineOnly) { }

        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new InvalidOperationException("No gamer is signed in on controller " + player + ".");
        }

        private static Action answer;

        /// <summary>Completes when the GamerServicesComponent next updates, after this returns.</summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            IAsyncResult result = new CompletedResult(state);
            if (callback != null) answer = () => callback(result);
            return result;
        }

        internal static void Answer()
        {
            Action pending = answer;
            answer = null;
            if (pending != null) pending();
        }

        /// <summary>What the player picks in the selector; null when it is closed without a choice. Only a test's own call changes it.</summary>
        internal static StorageDevice ChosenDevice = StorageDevice.TheDevice;

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result) { return ChosenDevice; }

        private sealed class CompletedResult : IAsyncResult
        {
            public CompletedResult(object state) { AsyncState = state; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return false; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
