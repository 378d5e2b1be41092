/*
 * Entry point. It picks a full-screen video mode, registers gamer services, and chains the states
 * logo → intro → menu. The build and challenge play states are menu substates whose Previous
 * points back to the menu. Each Update first ensures storage is initialised and suspends the
 * current state while the window is inactive. When the current state reports completion, Update
 * unloads it, moves to Next and loads that state. Trial-mode checks then adjust menu options every
 * frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Constructor
{
    public class TheGame : Game
    {
        /// <summary>
        /// Modes are tried in this order, and the first one InitGraphicsMode accepts is used.
        /// </summary>
        private static readonly VideoMode[] Modes = new VideoMode[]
        {
            new VideoMode(1920, 1080 ),
            new VideoMode(1280, 720 )
        };

        sealed class VideoMode
        {
            public int width;
            public int height;

            public VideoMode( int width, int height )
            {
                this.width = width;
                this.height = height;
            }
        }

        GraphicsDeviceManager graphics;
        IGameState gameState;

        private string player = string.Empty;

        public TheGame()
        {
            graphics = new GraphicsDeviceManager(this);

            InitVideo();
            
            graphics.PreferMultiSampling = true;
            
            Content.RootDirectory = "Content";

            Components.Add(new GamerServicesComponent(this));

            StorageProxy.InitializedEvent += new StorageProxy.Intialized(storageProxy_Intialized);
        }

        void InitVideo()
        {
            bool success = false;
            
            int index = 0;
            // Stops at the first accepted mode; the game exits when no listed mode is supported.
            while( !success && index < Modes.Length )
            {
                VideoMode mode = Modes[index++];
                success = InitGraphicsMode( mode.width, mode.height, true );
            }

            if( !success )
                Exit();
        }

        void graphics_PreparingDeviceSettings( object sender, PreparingDeviceSettingsEventArgs e )
        {
           // Every supported mode is checked, so when several 1920x1080 modes exist, the last
           // one's format and refresh rate are kept.
           foreach( DisplayMode mode  in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes )
            {
                if( mode.Width == 1920 && mode.Height == 1080 )
                {
                    e.GraphicsDeviceInformation.PresentationParameters.BackBufferFormat = mode.Format;
                    e.GraphicsDeviceInformation.PresentationParameters.BackBufferHeight = mode.Height;
                    e.GraphicsDeviceInformation.PresentationParameters.BackBufferWidth = mode.Width;
                    e.GraphicsDeviceInformation.PresentationParameters.FullScreenRefreshRateInHz = mode.RefreshRate;
                    e.GraphicsDeviceInformation.PresentationParameters.IsFullScreen = true;
                }                     
            }
        }

        protected override void Initialize()
        {
            // Play states get null Next links; their Previous is set to the menu below.
            IGameState playBuildState = new PlayBuildState( graphics, Content, null, null );
            IGameState playChallengeState = new PlayChallengeState( graphics, Content, null, null );
            IGameState menuState = new MenuState(graphics, Content);
            playBuildState.Previous = menuState;
            playChallengeState.Previous = menuState;
            menuState.Add(playBuildState);
            menuState.Add(playChallengeState);

            IGameState introState = new IntroState(graphics, Content, null, menuState);
            IGameState logoState = new LogoState(graphics, Content, null, introState);
            gameState = logoState;

			// Replaces the Quit option's value with a trigger, so selecting it through
			// Option.Select exits the game.
			MainOptions.Instance["Quit"].Value = new QuitTrigger(this);
            
            base.Initialize();
        }

        private bool InitGraphicsMode(int iWidth, int iHeight, bool bFullScreen)
        {
            // Windowed sizes are accepted if they fit the desktop; full-screen sizes must match a
            // supported mode exactly.
            if (!bFullScreen)
            {
                if ((iWidth <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width)
                    && (iHeight <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height))
                {
                    graphics.PreferredBackBufferWidth = iWidth;
                    graphics.PreferredBackBufferHeight = iHeight;
                    graphics.IsFullScreen = bFullScreen;
                    graphics.ApplyChanges();
                    return true;
                }
            }
            else
            {
                foreach (DisplayMode dm in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                {
                    if ((dm.Width == iWidth) && (dm.Height == iHeight))
                    {
                        graphics.PreferredBackBufferWidth = iWidth;
                        graphics.PreferredBackBufferHeight = iHeight;
                        graphics.IsFullScreen = bFullScreen;
                        graphics.ApplyChanges();
                        return true;
                    }
                }
            }
            return false;
        }

        protected override void LoadContent()
        {
            gameState.LoadContent();
        }

        public void storageProxy_Intialized()
        {
            // Unsuspends the current state when storage finishes initialising.
            gameState.IsSuspended = false;
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            if (!StorageProxy.Initialized)
            {
                // Initialize is called on every update until storage reports it is initialised.
                StorageProxy.Initialize();
            }

            // An inactive window suspends the current state, which freezes, for example, the logo
            // fade.
            gameState.IsSuspended = !IsActive;
            gameState.Update(gameTime);

            if (gameState.IsComplete)
            {
                // The completed state's Next must be set, because LoadContent is called on it
                // directly.
                gameState.UnloadContent();
                gameState = gameState.Next;
                gameState.LoadContent();
            }

            CheckTrial();
            
            base.Update(gameTime);
        }

        private void CheckTrial()
        {
            // In trial mode, Awards and Difficulty are disabled every frame. After leaving trial,
            // a still-disabled Difficulty entry triggers re-enabling both, once.
            if (Guide.IsTrialMode)
            {
                MainOptions.Instance["Awards"].Enabled = false;
                MainOptions.Instance["Difficulty"].Enabled = false;
			}
            else if (!MainOptions.Instance["Difficulty"].Enabled)
            {
				MainOptions.Instance["Awards"].Enabled = true;
				MainOptions.Instance["Difficulty"].Enabled = true;
			}

            // These four flags are set on every frame from the current trial status.
            MainOptions.Instance["A Thank-You Note"].Visible = !Guide.IsTrialMode;
            MainOptions.Instance["Unlock Full Version"].Visible = Guide.IsTrialMode;
            MainOptions.Instance["Resume Last Creation"].Enabled = !Guide.IsTrialMode;
            MainOptions.Instance["Load"].Enabled = !Guide.IsTrialMode;
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            gameState.Draw(gameTime);
            
            base.Draw(gameTime);
        }

        /// <summary>
        /// Lets the Quit option end the game through the IOptionTrigger path in Option.Select.
        /// </summary>
        private sealed class QuitTrigger : IOptionTrigger
        {
            private readonly Game parent;
            public QuitTrigger(Game parent) { this.parent = parent; }
            public void OnSelect() { parent.Exit(); }
        }
    }
}
