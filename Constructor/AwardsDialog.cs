/*
 * Shows the awards screen as a dialog with three parts: the player's picture and tag at the top, a
 * row of award images with names for awarded entries, and one progress row per award made of
 * fading bars capped by a star. Load fetches the fonts and textures once. Show re-reads the award
 * record for the current player tag from storage, and Update refreshes the player picture every
 * frame. Draw layers the base frame, the user header, the awards and the progress rows, each
 * inside its own sprite batch Begin/End pair. A fresh A or B press closes the dialog, because
 * ShouldClose returns true for either action.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Constructor
{
    public class AwardsDialog : Dialog
    {
        private static readonly string AwardsResource = "awardsdlg";
        private static readonly string Empty = "No Awards";

        private SpriteFont hugeFont;
        private SpriteFont tinyFont;
        private Texture2D[] awardImages;
        private Texture2D guestImage;
        private Texture2D playerImage;
        private Texture2D starImage;
        private Texture2D progressImage;

        /// <summary>
        /// Holds the shared instance until Show replaces it with the record loaded for the
        /// signed-in tag.
        /// </summary>
        private Awards awards = Awards.Instance;

        public AwardsDialog(GraphicsDeviceManager graphics)
            : base(graphics, AwardsResource)
        {
        }

        public override void Load(ContentManager content)
        {
            base.Load(content);
            awardImages = Awards.LoadImages(content);
            hugeFont = content.Load<SpriteFont>(@"Fonts\Huge");
            tinyFont = content.Load<SpriteFont>(@"Fonts\SuperTiny");
            starImage = content.Load<Texture2D>(@"Textures\star");
            progressImage = content.Load<Texture2D>(@"Textures\bar");
            guestImage = content.Load<Texture2D>(@"Textures\guest");
            // Seeded with the guest picture so DrawUser has a texture even before the first Update
            // runs.
            playerImage = guestImage;
        }

        public override void Show()
        {
            base.Show();
            // Loading here rather than in Load means each opening reads the awards of whoever is
            // signed in at that moment, or of "Guest" when no gamer is signed in on the
            // controlling pad.
            awards = StorageProxy.LoadAwards(BaseState.PlayerTagName);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // PlayerImage is null when no gamer is signed in, so the guest picture stands in.
            playerImage = BaseState.PlayerImage;
            if (playerImage == null)
                playerImage = guestImage;
        }

        public override void Draw()
        {
            base.Draw();
            DrawUser();
            DrawAwards();
            DrawProgress();
        }

        private void DrawProgress()
        {
            // Rows start 365 pixels below the dialog top and move down 30 per award.
            float y = Position.Y + 365;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);            
            for (int i = 0; i < Awards.MaxAwards; i++)
            {
                float x = Position.X + 90;

                for (int j = 0; j < awards[i].Stage; j++)
                {
                    // x advances before drawing, so the first bar sits at Position.X + 90 + bar
                    // width + 12.
                    x += (12.0f + progressImage.Width);
                    Color c = Color.White;
                    // Later bars are more opaque: a stage of 3 draws bars with alpha 20, 40 and
                    // 60.
                    c.A = (byte)(20 * (j + 1));
                    spriteBatch.Draw(progressImage, new Vector2(x, y - progressImage.Height / 2), c);
                }
                // The star is placed relative to the x of the last bar drawn, so it appears only
                // for awards with at least one stage.
                if (awards[i].Stage > 0)
                {
                    spriteBatch.Draw(starImage, new Vector2(x + (progressImage.Width - starImage.Width/2) - 3  , y - starImage.Height / 2 - 2), Color.White);
                }
                y += 30;
            }
            
            spriteBatch.End();
        }

        private void DrawAwards()
        {
            // Whether the first award is awarded decides between the centred "No Awards" text and
            // the grid of award images.
            if( !awards[0].Awarded )
            {
                Vector2 size = hugeFont.MeasureString( Empty );
                Vector2 position = new Vector2(Position.X + (Width / 2) - size.X / 2, Position.Y + 200);
                spriteBatch.Begin( SpriteBlendMode.AlphaBlend );
                spriteBatch.DrawString(hugeFont, Empty, position, new Color( 128, 128, 128, 120 ));
                spriteBatch.End();
            }
            else
            {
				// The width is split into three columns, and award i is centred at halfIncrement +
				// i × increments. For a 600-wide dialog this gives centres at 100, 300 and 500.
				int increments = Width / 3;
                int halfIncrement = increments / 2;
	            
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                for (int index = 0; index < Awards.MaxAwards; index++)
                {
                    if (awards[index].Awarded)
                    {
						spriteBatch.Draw( awardImages[ index ], new Vector2( Position.X + halfIncrement - awardImages[ index ].Width / 2, Position.Y + 200 ), Color.White );
                        spriteBatch.DrawString(tinyFont, awards[index].Name, new Vector2(Position.X + halfIncrement - tinyFont.MeasureString(awards[index].Name).X / 2, Position.Y + 300), Color.DarkOrange);
                    }

                    // halfIncrement advances even for unawarded entries, so each award keeps a
                    // fixed column by index.
                    halfIncrement += increments;
                }
                spriteBatch.End();
            }            
        }

        private void DrawUser()
        {
            // The default Begin is used here, unlike the AlphaBlend batches used elsewhere in this
            // class.
            spriteBatch.Begin();
            spriteBatch.Draw(playerImage, new Vector2(Position.X + (Width / 2) - (playerImage.Width / 2), Position.Y + 60), Color.White);
            spriteBatch.DrawString(font, BaseState.PlayerTagName, new Vector2(
                Position.X + (Width/2) - (font.MeasureString(BaseState.PlayerTagName).X / 2), Position.Y + 130), Color.WhiteSmoke);
            spriteBatch.End();
        }

        /// <summary>
        /// Returning true makes both OK and Cancel mark the dialog inactive in Dialog.IsClosing.
        /// </summary>
        protected override bool ShouldClose(UserAction action)
        {
            return true;
        }

        /// <summary>
        /// Left empty because closing is handled entirely by Dialog.IsClosing.
        /// </summary>
        protected override void HandlePCInputs()
        {
        }

        protected override void HandleXBoxInputs()
        {
        }
    }
}
