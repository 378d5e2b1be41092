/*
 * Common base for game states. It holds the content manager, graphics device, camera, the
 * previous/next links that chain states together, and a list of substates. The static
 * controllingPlayer is shared by every state and dialog. IdentifyPlayer sets it from the first
 * gamepad pressing Start, and PlayerTagName and PlayerImage read the signed-in gamer at that
 * index. The constructor pushes the derived state's presence mode to that gamer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Constructor
{
    public abstract class BaseState : IGameState
    {
        /// <summary>
        /// Stays at the default PlayerIndex.One until IdentifyPlayer finds a pad with Start held.
        /// </summary>
        internal static volatile PlayerIndex controllingPlayer;

        protected readonly ContentManager content;
        protected IGameState previous;
        protected IGameState next;
        protected readonly GraphicsDeviceManager graphics;
        /// <summary>
        /// Filled through Add; derived states decide how substates are used.
        /// </summary>
        protected readonly List<IGameState> substates = new List<IGameState>();
        protected readonly Camera camera;

        protected static bool playerDetected = false;

        private bool suspended;

        public abstract GamerPresenceMode PresenceMode { get; }
        public abstract bool IsComplete { get; }
        public abstract void LoadContent();
        public abstract void Update(GameTime time);
        public abstract void UnloadContent();
        public abstract void Draw(GameTime gameTime);

        public static string PlayerTagName 
        {
            get
            {
                SignedInGamer player = Gamer.SignedInGamers[controllingPlayer];
                // "Guest" is returned when no gamer is signed in on the controlling pad.
                string result = "Guest";
                if (player != null)
                    result = player.Gamertag;
                return result;
            }
        }

        public static Texture2D PlayerImage
        {
            get
            {
                // Stays null when nobody is signed in; callers supply their own fallback image.
                Texture2D result = null;
                SignedInGamer player = Gamer.SignedInGamers[controllingPlayer];
                if (player != null)
                    result = player.GetProfile().GamerPicture;
                return result;
            }
        }

        public BaseState(GraphicsDeviceManager graphics, ContentManager content, IGameState previous, IGameState next)
        {
            this.content = content;
            this.previous = previous;
            this.next = next;
            this.graphics = graphics;
            camera = new Camera(graphics);
            // This virtual call runs inside the base constructor, so a derived PresenceMode
            // override executes before the derived constructor body. The override must not depend
            // on fields set there.
            SetStatus();
        }

        public virtual bool IsSuspended
        {
            get { return suspended; }
            set { suspended = value; }
        }

        public virtual IGameState Previous
        {
            get { return previous; }
            set { previous = value; }
        }

        public virtual IGameState Next
        {
            get { return next; }
            set { next = value; }
        }

        public void Add(IGameState sub)
        {
            substates.Add(sub);
        }

        protected void IdentifyPlayer()
        {
            // Pads are scanned from One to Four, and the loop stops at the first with Start held,
            // so the lowest index wins when several are pressed.
            for( PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++ )
            {
                GamePadState state = GamePad.GetState( index );
                if( state.Buttons.Start == ButtonState.Pressed )
                {
                    controllingPlayer = index;
                    playerDetected = true;
                    SignIn();
                    break;
                }
            }
        }

        private void SetStatus()
        {
            SignedInGamer player = Gamer.SignedInGamers[controllingPlayer];
            if (player != null)
                player.Presence.PresenceMode = PresenceMode;
        }

        private void SignIn()
        {
            SignedInGamer player = Gamer.SignedInGamers[controllingPlayer];
            if (player == null)
                Guide.ShowSignIn(1, false);
        }
    }
}
