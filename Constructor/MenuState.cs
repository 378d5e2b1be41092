/*
 * Runs the main menu: LoadContent builds the menu dialog and several secondary dialogs and shows
 * only the menu, and it must run before Update or Draw because it creates every dialog they touch.
 * Each secondary dialog's close handler hides that dialog and shows the menu again, so one dialog
 * is active at a time. Update and Draw pass work to the first active dialog in a fixed order.
 * Choosing a play option sets Next to a substate found by its type and sets complete, which
 * IsComplete reports.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Constructor
{
	public sealed class MenuState : BaseState, SoundProxy.IMediaListener
	{
		private bool complete = false;
		private SpriteBatch spriteBatch;
		/// <summary>
		/// Copied from the menu's selection on every Update and handed back in LoadContent, so the
		/// menu reopens on the entry last highlighted.
		/// </summary>
		private int index;

		private readonly MainOptions options = MainOptions.Instance;
		internal OptionsDialog mainOptionsDlg, gameSavesDlg;
		internal GameSavesOptions gameSaves;
		internal BasicDialog controlsDlg, helpDlg;
		internal ThankYouDialog thankYouDlg;
		internal AwardsDialog awardsDlg;
		internal BasicDialog errorDlg;

		public override bool IsComplete { get { return complete; } }
		public override GamerPresenceMode PresenceMode { get { return GamerPresenceMode.AtMenu; } }

		private Texture2D background;
		private Rectangle dimension;
		private Vector2 backgroundOffset;
		private Rectangle backgroundSize;

		private Song introSong;

		public MenuState(GraphicsDeviceManager graphics, ContentManager content)
			: base(graphics, content, null, null)
		{ }

		public override void LoadContent()
		{
			SoundProxy.RepeatTrack(true);

			dimension = new Rectangle(0, 0,
				graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);

			complete = false;
			spriteBatch = new SpriteBatch(graphics.GraphicsDevice);

			// Menu dialog.
			mainOptionsDlg = new OptionsDialog(options, graphics, "maindlg");
			mainOptionsDlg.Selected = index;
			mainOptionsDlg.Load(content);
			mainOptionsDlg.ClosedEvent += mainOptionsDlg_ClosedEvent;
			mainOptionsDlg.Show();

			// Game saves dialog.
			gameSaves = new GameSavesOptions();
			gameSavesDlg = new OptionsDialog(gameSaves, graphics, "gamesavesdlg");
			gameSavesDlg.LeftMargin = 25;
			gameSavesDlg.Load(content);
			gameSavesDlg.ClosedEvent += gameSavesDlg_ClosedEvent;

			// Controls menu.
			controlsDlg = new BasicDialog(graphics, "controlsdlg");
			controlsDlg.Load(content);
			controlsDlg.ClosedEvent += controlsDlg_ClosedEvent;

			// Help dialog.
			helpDlg = new BasicDialog(graphics, "helpdlg");
			helpDlg.Load(content);
			helpDlg.ClosedEvent += helpDlg_ClosedEvent;

			// Error dialog
			errorDlg = new BasicDialog(graphics, "errordlg");
			errorDlg.Load(content);
			errorDlg.ClosedEvent += errorDlg_ClosedEvent;

			// Base.
			background = content.Load<Texture2D>("Textures\\background");
			thankYouDlg = new ThankYouDialog(graphics);
			thankYouDlg.Load(content);
			thankYouDlg.ClosedEvent += thankYouDlg_ClosedEvent;

			awardsDlg = new AwardsDialog(graphics);
			awardsDlg.Load(content);
			awardsDlg.ClosedEvent += awardsDlg_ClosedEvent;

			// Centres the background in the viewport with integer division, e.g. a 1280 wide
			// viewport and a 1024 wide texture give an X offset of (1280 - 1024) / 2 = 128.
			backgroundOffset = new Vector2((dimension.Width - background.Width) / 2, (dimension.Height - background.Height) / 2);
			backgroundSize = dimension;
		}

		/// <summary>
		/// Each secondary dialog closes the same way, whatever the action: the menu is shown before
		/// the finished dialog is hidden.
		/// </summary>
		private void errorDlg_ClosedEvent(Dialog.UserAction action)
		{
			mainOptionsDlg.Show();
			errorDlg.Hide();
		}

		private void awardsDlg_ClosedEvent(Dialog.UserAction action)
		{
			mainOptionsDlg.Show();
			awardsDlg.Hide();
		}

		private void helpDlg_ClosedEvent(Dialog.UserAction action)
		{
			mainOptionsDlg.Show();
			helpDlg.Hide();
		}

		private void thankYouDlg_ClosedEvent(Dialog.UserAction action)
		{
			mainOptionsDlg.Show();
			thankYouDlg.Hide();
		}

		private void controlsDlg_ClosedEvent(Dialog.UserAction action)
		{
			mainOptionsDlg.Show();
			controlsDlg.Hide();
		}

		#region Dialog events.

		private void mainOptionsDlg_ClosedEvent(Dialog.UserAction action)
		{
			// Only OK acts on the selection; any other action just shows the menu again.
			if (action == Dialog.UserAction.OK) {
				int selectedIndex = mainOptionsDlg.Selected;
				// Options are matched by display name, so an option renamed in MainOptions matches
				// no case here and its selection does nothing.
				string optionSelected = MainOptions.Instance[selectedIndex].Name;

				switch (optionSelected) {
					case "Build Something New":
						{
							Next = GetState(typeof(PlayBuildState));
							complete = true;
						}
						break;

                    case "Resume Last Creation":
						{
							Next = GetState(typeof(PlayBuildState));
							(Next as PlayBuildState).ResumeLast();
							complete = true;
						}
						break;

					case "Play Challenge Mode":
						{
							Next = GetState(typeof(PlayChallengeState));
							complete = true;
						}
						break;

					case "Load":
						{
							mainOptionsDlg.Hide();
							// Replaced in both the field and the dialog, because
							// gameSavesDlg_ClosedEvent looks up the chosen slot in the field using
							// the dialog's index.
							gameSaves = new GameSavesOptions();
							gameSavesDlg.Options = gameSaves;
							gameSavesDlg.Show();
						}
						break;

					case "Controls":
						{
							mainOptionsDlg.Hide();
							controlsDlg.Show();
						}
						break;

					case "Help":
						{
							mainOptionsDlg.Hide();
							helpDlg.Show();
						}
						break;

					case "A Thank-You Note":
						{
							mainOptionsDlg.Hide();
							thankYouDlg.Show();
						}
						break;

					case "Quit":
						{
							MainOptions.Instance["Quit"].Select();
						}
						break;

					case "Awards":
						{
							mainOptionsDlg.Hide();
							awardsDlg.Show();
						}
						break;

					case "Unlock Full Version":
						{
							BuyGame();
						}
						break;

					case "Sound":
					case "Music":
						break;
				}
			}
			else
				mainOptionsDlg.Show();
		}

		/// <summary>
		/// Shows the sign-in guide first when no gamer is signed in for the controlling player,
		/// then the marketplace; if either call throws, the error dialog replaces the menu, and
		/// closing it brings the menu back.
		/// </summary>
		private void BuyGame()
		{
			try {
				var signedInGamer = Gamer.SignedInGamers[controllingPlayer];
				
				if(signedInGamer == null)
					Guide.ShowSignIn(1, true);

				Guide.ShowMarketplace(controllingPlayer);
			}
			catch {
				errorDlg.Show();
				mainOptionsDlg.Hide();
			}
		}

		private void gameSavesDlg_ClosedEvent(Dialog.UserAction action)
		{
			// Any action other than Cancel counts as choosing the highlighted slot: the build
			// state becomes Next, and a resume is requested only when the slot is not empty.
			switch (action) {
				default:
					StorageProxy.Slot selectedSlot = gameSaves[gameSavesDlg.Selected].Value as StorageProxy.Slot;
					PlayBuildState playBuildState = GetState(typeof(PlayBuildState)) as PlayBuildState;

					Next = playBuildState;
					complete = true;

					if (!selectedSlot.IsEmpty)
						playBuildState.Resume(selectedSlot.Number);

					break;

				case Dialog.UserAction.Cancel:
					mainOptionsDlg.Show();
					break;
			}
		}

		#endregion

		#region UnloadContent.

		public override void UnloadContent()
		{
			content.Unload();
			spriteBatch.Dispose();
		}

		#endregion

		#region Draw/Update.

		/// <summary>
		/// The order of checks sets precedence: if more than one dialog were active, only the first
		/// in this list would get input.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			if (mainOptionsDlg.IsActive) {
				mainOptionsDlg.Update(gameTime);
				index = mainOptionsDlg.Selected;
			}
			else if (gameSavesDlg.IsActive) {
				gameSavesDlg.Update(gameTime);
			}
			else if (controlsDlg.IsActive) {
				controlsDlg.Update(gameTime);
			}
			else if (thankYouDlg.IsActive) {
				thankYouDlg.Update(gameTime);
			}
			else if (helpDlg.IsActive) {
				helpDlg.Update(gameTime);
			}
			else if (awardsDlg.IsActive) {
				awardsDlg.Update(gameTime);
			}
			else if (errorDlg.IsActive)
				errorDlg.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			// The background is drawn first, in its own batch, so the active dialog is drawn over
			// it.
			spriteBatch.Begin();
			spriteBatch.Draw(background, backgroundOffset, Color.White);
			spriteBatch.End();

			// Intro dialog.
			if (mainOptionsDlg.IsActive) {
				mainOptionsDlg.Draw();
			}
			else if (gameSavesDlg.IsActive) {
				gameSavesDlg.Draw();
			}
			else if (controlsDlg.IsActive) {
				controlsDlg.Draw();
			}
			else if (thankYouDlg.IsActive) {
				thankYouDlg.Draw();
			}
			else if (helpDlg.IsActive) {
				helpDlg.Draw();
			}
			else if (awardsDlg.IsActive) {
				awardsDlg.Draw();
			}
			else if (errorDlg.IsActive){
				errorDlg.Draw();
			}
		}

		#endregion

		/// <summary>
		/// Compares exact runtime types, so subclasses never match; with duplicates the last match
		/// in substates wins, and the result is null when none matches.
		/// </summary>
		private IGameState GetState(Type type)
		{
			IGameState state = null;

			foreach (IGameState s in substates) {
				if (s.GetType() == type)
					state = s;
			}

			return state;
		}

		#region SoundProxy.IMediaListener Members

		public void OnTrackStopped()
		{
		}

		#endregion
	}
}
