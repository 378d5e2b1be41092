using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Constructor
{
    /// <summary>
    /// This class implements options selection for the Constructor game.
    /// </summary>
    public sealed class OptionsDialog : Dialog
    {
        private Options options;

        private int index;

        private int leftMargin = 45, topMargin = 50;

        /// <summary>
        /// Construct an Options dialog.
        /// </summary>
        /// <param name="options"></param>
        /// <param name="graphics"></param>
        /// <param name="background"></param>
        public OptionsDialog(Options options, GraphicsDeviceManager graphics, string background)
            : base(graphics, background)
        {
            this.options = options;
        }

        /// <summary>
        /// Currently selected item.
        /// </summary>
        public int Selected
        {
            get { return index; }
            set { index = value; }
        }

        /// <summary>
        /// Current options being presented.
        /// </summary>
        public Options Options
        {
            get { return options; }
            set { options = value; }
        }

        /// <summary>
        /// Margin from the LHS.
        /// </summary>
        public int LeftMargin
        {
            get
            {
                return leftMargin;
            }
            set
            {
                leftMargin = value;
            }
        }

        /// <summary>
        /// Margin from the top.
        /// </summary>
        public int TopMargin
        {
            get
            {
                return topMargin;
            }
            set
            {
                topMargin = value;
            }
        }

        /// <summary>
        /// Draw function
        /// </summary>
        public override void Draw()
        {
            if (IsActive)
            {
                base.Draw();

                Color enabled = Color.Gray;
                Color active = Color.White;
                Color disabled = new Color(80, 80, 80);

                spriteBatch.Begin();

                float y = Position.Y;
                float x = Position.X + LeftMargin;

                y += TopMargin;

                int itemIndex = 0;
                foreach (Option option in options.Items)
                {
                    if (option.Visible)
                    {
                        // index counts every item, hidden ones included, so it matches the
                        // options[index] lookups used by selection and FireClosedEvent rather than
                        // the on-screen row.
                        if (itemIndex == index)
                        {
                            // Selected.

                            // Draw indicator arrow
                            spriteBatch.DrawString(font, ">", new Vector2(x, y), option.Enabled ? active : disabled);
                            
                            // Draw text
                            spriteBatch.DrawString(font, option.ToString(), new Vector2(GetOffset(x + 20), y), option.Enabled ? active : disabled);
                        }
                        else
                        {
                            // Draw text only
                            spriteBatch.DrawString(font, option.ToString(), new Vector2(x, y), option.Enabled ? enabled : disabled);
                        }

                        // Only visible items advance the row, so hidden options leave no gap.
                        y += 39;
                    }
                    ++itemIndex;
                }

                spriteBatch.End();
            }
        }

        /// <summary>
        /// Fire the closed event only if the current option is enabled.
        /// </summary>
        /// <param name="action"></param>
        protected override void FireClosedEvent(UserAction action)
        {
            // Closing on a disabled option is swallowed, so a locked item such as Board Size in
            // trial mode cannot dismiss the dialog.
            if (options[Selected].Enabled)
            {
                base.FireClosedEvent(action);
            }
        }

        private float alpha;

        /// <summary>
        /// Update function.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Advances 0.2 radians per update and wraps at 2π, so the phase stays small; GetOffset
            // turns it into a ±1.5 pixel sway.
            alpha = (alpha + 0.2f) % MathHelper.TwoPi;

            // Ensure that we don't always show an Upgrade button
            if (options.Contains("Unlock Full Version"))
            {
                // Forced hidden every frame, so anything setting it visible elsewhere is
                // overridden on the next Update.
                options["Unlock Full Version"].Visible = false;
            }

            // Ensure the board size option is disabled for trial games
            if (options.Contains("Board Size"))
            {
                // Re-evaluated every frame so the option unlocks as soon as trial mode ends,
                // without rebuilding the menu.
                options["Board Size"].Enabled = !Guide.IsTrialMode;
            }
        }

        /// <summary>
        /// Function to get a hover-like offset for an item.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private float GetOffset(float p)
        {
            return (float)(p + 1.5 * Math.Cos(alpha));
        }

        /// <summary>
        /// Decrement the selected index handling wrapping around.
        /// </summary>
        private void DecrementIndex()
        {
            if (--index < 0)
            {
                index = options.Count - 1;
            }

            // Loops forever if no option is visible; at least one item must be Visible. Skips
            // hidden items backwards, wrapping from 0 to Count - 1.
            while (!options[index].Visible)
            {
                if (--index < 0)
                {
                    index = options.Count - 1;
                }
            }

            SoundProxy.PlaySound("select2");
        }

        /// <summary>
        /// Increment an index, handling wrap around
        /// </summary>
        private void IncrementIndex()
        {
            index = (index + 1) % options.Count;

            // Same rule as DecrementIndex: with every option hidden this never ends. Example:
            // Count 4, index 3 wraps to 0 before the Visible check.
            while (!options[index].Visible)
            {
                index = (index + 1) % options.Count;
            }
            
            SoundProxy.PlaySound("select2");
        }

        private KeyboardState previousKeyboardState = Keyboard.GetState();
        /// <summary>
        /// Captured when the dialog is constructed, so a button already held at that moment does
        /// not count as a new press.
        /// </summary>
        private GamePadState previousGamepadState = GamePad.GetState(BaseState.controllingPlayer);

        /// <summary>
        /// Handle PC inputs.
        /// </summary>
        protected override void HandlePCInputs()
        {
            KeyboardState ks = Keyboard.GetState();

            // Edge detection: acting only on a key that was up last frame stops one press from
            // repeating each frame. Enter takes priority over Up and Down in the same frame.
            if (ks.IsKeyDown(Keys.Enter) && previousKeyboardState.IsKeyUp(Keys.Enter))
            {
                options[index].Select(); // Lovely :]
                SoundProxy.PlaySound("select2");
            }
            else if (ks.IsKeyDown(Keys.Up) && previousKeyboardState.IsKeyUp(Keys.Up))
            {
                DecrementIndex();
            }
            else if (ks.IsKeyDown(Keys.Down) && previousKeyboardState.IsKeyUp(Keys.Down))
            {
                IncrementIndex();
            }

            // Stored after every branch so the next frame compares against this one.
            previousKeyboardState = ks;
        }

        /// <summary>
        /// Virtualized XBox input handler.
        /// </summary>
        protected override void HandleXBoxInputs()
        {
            GamePadState gs = GamePad.GetState(BaseState.controllingPlayer);
            if (gs.IsButtonDown(Buttons.A) && previousGamepadState.IsButtonUp(Buttons.A))
            {
                options[index].Select(); // Lovely :]
                SoundProxy.PlaySound("select2");
            }
            else if ((gs.ThumbSticks.Left.Y > 0f && (previousGamepadState.ThumbSticks.Left.Y == 0f || previousGamepadState.ThumbSticks.Left.Y < 0f) || gs.DPad.Up == ButtonState.Pressed && previousGamepadState.DPad.Up == ButtonState.Released))
            {
                DecrementIndex();

            }
            else if ((gs.ThumbSticks.Left.Y < 0f && (previousGamepadState.ThumbSticks.Left.Y == 0f || previousGamepadState.ThumbSticks.Left.Y > 0f) || gs.DPad.Down == ButtonState.Pressed && previousGamepadState.DPad.Down == ButtonState.Released))
            {
                IncrementIndex();
            }
            previousGamepadState = gs;
        }
    }
}
