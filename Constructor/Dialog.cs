/*
 * Base for modal overlays. Load reads a named background texture, centres it in the viewport, and
 * sets up a translucent fill rectangle drawn behind it. Show marks the dialog active and snapshots
 * input, so a button already held is not read as a new press. Update reads IsClosing, which looks
 * for a fresh A or B press, asks ShouldClose whether the dialog stays active, and raises
 * ClosedEvent. Derived HandleXBoxInputs runs only on frames without such a press. Width and Height
 * come from the background texture, so they need Load to have run first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Constructor
{
	public abstract class Dialog
	{
		/// <summary>
		/// A static field shared by every dialog. Each constructor sets its alpha to 150, which
		/// tints the fill of all dialogs.
		/// </summary>
		public static Color Color = Color.White;

		public enum UserAction
		{
			OK,
			Cancel
		}

		public delegate void Closed(UserAction action);
		public event Closed ClosedEvent;

        public bool DrawFrame { get; set; }
        public bool Transparent { get; set; }
        public bool IsActive { get; set; }
        public Vector2 Position { get; set;  }
        public int Width { get { return background.Width; } }
        public int Height { get { return background.Height; } }

        protected readonly SpriteBatch spriteBatch;
		private readonly string resource;
		private Texture2D background;
        private Texture2D fill;
		protected Rectangle back;
        protected SpriteFont font;
		private GraphicsDeviceManager graphics;
        private KeyboardState previousKeyboardState = Keyboard.GetState();
        /// <summary>
        /// These initialisers read input at construction time; Show takes a fresh snapshot.
        /// </summary>
        private GamePadState previousGamepadState = GamePad.GetState(BaseState.controllingPlayer);

        public Dialog(GraphicsDeviceManager graphics, string background)
		{
			this.graphics = graphics;
			spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
			this.resource = background;
			DrawFrame = true;
		    Color.A = 150;
        }

		public virtual void Show()
		{
			IsActive = true;
            previousKeyboardState = Keyboard.GetState();
            previousGamepadState = GamePad.GetState(BaseState.controllingPlayer);
		}

		public virtual void Hide()
		{
			IsActive = false;
		}

		public virtual void Load( ContentManager content )
		{
			background = content.Load<Texture2D>(string.Format("Textures\\{0}", resource));
            fill = content.Load<Texture2D>("Textures\\blank");
            Rectangle applicationSize = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);
			// Centres the background: a 600x400 background in a 1280x720 viewport lands at (340,
			// 160).
			Position = new Vector2((applicationSize.Width - background.Width)/2, (applicationSize.Height - background.Height)/2);
            // The fill starts 22 pixels below the top and is 45 pixels shorter than the
            // background; for a 400-high background it covers rows 22 to 377.
            back = new Rectangle((int)Position.X, (int)Position.Y + 22, background.Width, background.Height - 45);
            font = content.Load<SpriteFont>( @"Fonts\Default" );
		}

		public virtual void Draw()
		{
			if (IsActive && DrawFrame)
			{
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
			    // The translucent fill is drawn first, so the opaque background frame covers it.
			    spriteBatch.Draw( fill, back, Color );
				spriteBatch.Draw(background, Position, Color.White);
				spriteBatch.End();
			}
		}

		protected virtual void FireClosedEvent(UserAction action)
		{
			// The confirmation sound plays only when a handler is attached.
			if (ClosedEvent != null)
			{
				ClosedEvent(action);
                SoundProxy.PlaySound("enter");
			}
		}

		public virtual void Update(GameTime gameTime)
		{
			if (IsActive && !IsClosing)
			{
				HandleXBoxInputs();
			}
		}

        /// <summary>
        /// Reading this property has side effects. It overwrites previousGamepadState, may change
        /// IsActive, and may fire ClosedEvent. Reading it twice in one frame would consume the
        /// press.
        /// </summary>
        protected bool IsClosing 
        {
            get
            {
                bool result = false;
                UserAction action = UserAction.Cancel;                

                // support gamepad inputs
                GamePadState gamepadState = GamePad.GetState(BaseState.controllingPlayer);
                // B is tested first, so pressing A and B on the same frame counts as Cancel.
                if (gamepadState.IsButtonDown(Buttons.B) && !(previousGamepadState.IsButtonDown(Buttons.B)))
                {
                    result = true;
                }
                else if (gamepadState.IsButtonDown(Buttons.A) && !(previousGamepadState.IsButtonDown(Buttons.A)))
                {
                    result = true;
                    action = UserAction.OK;
                }

                // update states
                previousGamepadState = gamepadState;

                if (result)
                {
                    // IsActive is updated before the event fires, so handlers see the dialog's new
                    // state.
                    IsActive = !ShouldClose(action);
                    FireClosedEvent(action);
                }

                return result;
            }
        }

        protected virtual bool ShouldClose(UserAction action)
        {
            // By default only Cancel closes the dialog; OK still raises ClosedEvent but leaves the
            // dialog active.
            bool result = false;
            if (action == UserAction.Cancel)
                result = true;
            return result;
        }

        protected abstract void HandlePCInputs();
		protected abstract void HandleXBoxInputs();
	}
}
