/*
 * Shows a transparent dialog over the thankyou background, writes the player's tag name and a
 * comma in the large font on top of it, and closes on any user action.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Constructor
{
	public sealed class ThankYouDialog : Dialog
	{
		static string ThankYouNote = "thankyou";

		public ThankYouDialog(GraphicsDeviceManager graphics) : base(graphics, ThankYouNote) { Transparent = true; }

		public override void Load(ContentManager content)
		{
			base.Load(content);

			font = content.Load<SpriteFont>("Fonts\\Large");
			back.Width = 0;
			back.Height = 0;
		}

		public override void Draw()
		{
			base.Draw();

			spriteBatch.Begin();

			spriteBatch.DrawString(font, BaseState.PlayerTagName + ",",
				new Vector2(Position.X + 450 - 237, Position.Y + 58), Color.DarkBlue);

			spriteBatch.End();
		}

		protected override bool ShouldClose(UserAction action) { return true; }

		protected override void HandlePCInputs()
		{ }

		protected override void HandleXBoxInputs()
		{ }
	}
}
