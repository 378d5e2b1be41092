using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Constructor
{
    /// <summary>
    /// Intro screen, showing the splash screen
    /// </summary>
    public sealed class IntroState : BaseState
    {
        private Texture2D background;
        private Vector2 backgroundOffset;
        private Rectangle backgroundSize;

        private Texture2D splash;
        private Texture2D glow, rays;

        private bool complete;
        private SpriteBatch spriteBatch;
        private Vector2 position;
        private Vector2 position2;
        private Vector2 position3;
        private Vector2 position4;
        private float alpha;
        private SpriteFont font;
        private float glowRotation, glowScale = 1f, inc = 0.0001f, amplitude = 0.1f;

        /// <summary>
        /// Construct an intro state
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="content"></param>
        /// <param name="previous"></param>
        /// <param name="next"></param>
        public IntroState(GraphicsDeviceManager graphics, ContentManager content, IGameState previous, IGameState next)
            : base(graphics, content, previous, next)
        {
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);

            camera.Distance = -250f;
            camera.Reset(graphics);
            camera.Elevation = 30f;
        }

        /// <summary>
        /// Predicate to return whether the introstate is complete (ie a player has been detected).
        /// </summary>
        public override bool IsComplete
        {
            get { return complete; }
        }

        /// <summary>
        /// Common message to show to players.
        /// </summary>
        private static readonly string XBoxContinueString = "Press Start to continue";
        private static readonly string PCContinueString = "Press Enter to continue";

        /// <summary>
        /// Load the content
        /// </summary>
        public override void LoadContent()
        {
            // Load the background
            background = content.Load<Texture2D>("Textures\\background");
            splash = content.Load<Texture2D>("Textures\\splash");

            Rectangle screen = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);
            backgroundSize = screen;
            backgroundOffset = new Vector2((screen.Width - background.Width) / 2, (screen.Height - background.Height) / 2);

            font = content.Load<SpriteFont>("Fonts\\Constructor");

            position2 = new Vector2(screen.Width / 2 - splash.Width / 2, screen.Height / 2 - splash.Height / 2);
            position3.X = screen.Width / 2 - font.MeasureString(XBoxContinueString).X / 2;
            position3.Y = position2.Y + 140;
        }

        /// <summary>
        /// Free up the content
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        /// <summary>
        /// Sensory update.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            if (!IsSuspended)
            {
                IdentifyPlayer();

                if (playerDetected)
                {
                    complete = true;
                }
            }
        }

        /// <summary>
        /// Draw function
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {                
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            spriteBatch.Draw(background, backgroundOffset, Color.White);
            
            spriteBatch.Draw(splash, position2, null, Color.White);
            
            string s = PCContinueString;

#if XBOX
            s = XBoxContinueString;
#endif
            if (DateTime.Now.Second % 2 == 0)
            {
                spriteBatch.DrawString(font, s, position3, Color.White);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Presence mode to report while this state is active
        /// </summary>
        public override GamerPresenceMode PresenceMode
        {
            get { return (GamerPresenceMode)47; }
        }
    }
}
