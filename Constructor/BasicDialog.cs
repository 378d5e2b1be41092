/*
 * Shows a dialog built from the named background and closes it on any user action, because
 * ShouldClose returns true for every action; it adds no input handling of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Constructor
{
	public sealed class BasicDialog : Dialog
	{
		private KeyboardState previousKeyboardState = Keyboard.GetState();
		private GamePadState previousGamepadState = GamePad.GetState(BaseState.controllingPlayer);

		public BasicDialog(GraphicsDeviceManager graphics, string background)
			: base(graphics, background)
		{ }

		protected override bool ShouldClose(UserAction action) { return true; }

		protected override void HandlePCInputs()
		{ }

		protected override void HandleXBoxInputs()
		{ }
	}
}
