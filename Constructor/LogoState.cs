/*
 * Splash state that fades a centred logo in and then out, plays the logo sound once, and reports
 * completion when the fade ends. Alpha starts at 2 and steps by 2 each update. After passing 250
 * the step reverses, and the state completes once alpha falls below 2. While suspended, the fade
 * is frozen and the sound waits.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Constructor
{
    public sealed class LogoState : BaseState
    {
        private byte alpha = 2;
        private int inc = 2;
        private Texture2D logo;
        private bool complete;
        private SpriteBatch spriteBatch;
        private Vector2 position;
        private bool logoPlayed = false;

        public override GamerPresenceMode PresenceMode
        {
            get { return GamerPresenceMode.AtMenu; }
        }

        public LogoState( GraphicsDeviceManager graphics, ContentManager content, IGameState previous, IGameState next )
            : base( graphics, content, previous, next )
        {
            // The sprite batch belongs to this state and is disposed in UnloadContent.
            spriteBatch = new SpriteBatch( graphics.GraphicsDevice );
        }

        public override bool IsComplete
        {
            get { return complete; }
        }

        public override void LoadContent()
        {
            logo = content.Load<Texture2D>( @"Textures\logo" );
            position = new Vector2( 
                (graphics.GraphicsDevice.Viewport.Width/2) - (logo.Width/2), 
                (graphics.GraphicsDevice.Viewport.Height/2) - (logo.Height/2) );
        }

        public override void UnloadContent()
        {
            // Unloading the shared content manager releases every asset loaded through it, not
            // only the logo.
            content.Unload();
            spriteBatch.Dispose();
        }

        private void PlaySound()
        {
            if (!logoPlayed)
            {
                SoundProxy.PlaySound("logo");    
                logoPlayed = true;
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (!IsSuspended)
            {
                PlaySound();

                // Trace: alpha rises 248, 250, 252. At 252 the step turns to -2, and alpha falls
                // back to 0. At 0 this check sets complete, and the game switches to Next in that
                // same update.
                if( alpha < 2 )
                    complete = true;

                if( alpha > 250 )
                    inc = -inc;

                alpha = (byte)(alpha + inc );
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Immediate sorting with SaveState restores the device state after the logo is drawn.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            spriteBatch.Draw( logo, position, null, new Color( 255, 255, 255, alpha ) );
            spriteBatch.End();
        }        
    }
}
