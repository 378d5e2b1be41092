/*
 * Free-build play mode: adds loading and saving of boards to save slots and a quick-save file on
 * top of PlayState. Resume, ResumeLast and the load dialog only record a slot and set a resume
 * flag; the board itself is loaded at the start of the next Update. While the load or save dialog
 * is open, it takes the input and drawing in place of the base state. On unload the board is
 * quick-saved unless the game runs in trial mode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Constructor
{
	public sealed class PlayBuildState : PlayState
	{
		/// <summary>
		/// Read in Update: a value above -1 is a slot to load, and it becomes -1 once loaded;
		/// otherwise the quick-save file is loaded. Example: Resume(3) loads slot 3 on the next
		/// Update and leaves -1, so a later ResumeLast loads the quick save.
		/// </summary>
		private int slot = -2;
		private bool resume;
		private OptionsDialog gameLoadDlg, gameSaveDlg;

		public override int MaxBlocks { get { return Constants.MaxBlocks; } }

		public PlayBuildState(GraphicsDeviceManager graphics, ContentManager content, IGameState previous, IGameState next)
			: base(graphics, content, previous, next)
		{
			gameType = GameType.Recreational;
		}

		public override void LoadContent()
		{
			base.LoadContent();

			gameLoadDlg = new OptionsDialog(new GameSavesOptions(), graphics, "gamesavesdlg");
			gameLoadDlg.LeftMargin = 15;
			gameLoadDlg.Load(content);
			gameLoadDlg.ClosedEvent += gameLoadDlg_ClosedEvent;

			gameSaveDlg = new OptionsDialog(new GameSavesOptions(), graphics, "gamesavesdlg");
			gameSaveDlg.LeftMargin = 15;
			gameSaveDlg.Load(content);
			gameSaveDlg.ClosedEvent += gameSaveDlg_ClosedEvent;
		}
		
		protected override void EnableMenuOptions()
		{
			// Loading and saving are disabled in trial mode, matching the trial check that skips
			// the quick save in UnloadContent.
			gameOptions["Load"].Enabled = !Guide.IsTrialMode;
            gameOptions["Save"].Enabled = !Guide.IsTrialMode;
			gameOptions["Clear the Board"].Enabled = true;
		}

		#region Dialog events.

		/// <summary>
		/// On any non-Cancel action the dialog is hidden; an empty slot requests no load and no
		/// other dialog is shown, while Cancel returns to the game options dialog.
		/// </summary>
		private void gameLoadDlg_ClosedEvent(Dialog.UserAction action)
		{
			switch (action) {
				default:
					gameLoadDlg.Hide();
					StorageProxy.Slot selectedSlot = gameLoadDlg.Options[gameLoadDlg.Selected].Value as StorageProxy.Slot;
					if (!selectedSlot.IsEmpty) {
						slot = selectedSlot.Number;
						resume = true;
					}
					break;

				case Dialog.UserAction.Cancel:
					gameOptionsDlg.Show();
					break;
			}
		}

		private void gameSaveDlg_ClosedEvent(Dialog.UserAction action)
		{
			switch (action) {
				default:
					gameSaveDlg.Hide();
					StorageProxy.Slot selectedSlot = gameLoadDlg.Options[gameSaveDlg.Selected].Value as StorageProxy.Slot;
					// The board is written to the chosen slot number whether or not that slot was
					// empty.
					StorageProxy.SaveBoard(board, PlayerTagName, selectedSlot.Number);
					break;

				case Dialog.UserAction.Cancel:
					gameOptionsDlg.Show();
					break;
			}
		}

		#endregion

		internal void Resume(int slot)
		{
			this.slot = slot;
			resume = true;
		}

		internal void ResumeLast()
		{
			resume = true;
		}

		/// <summary>
		/// Both overloads first reset the board to the current Board Size, so when the stored board
		/// comes back null the player gets a fresh empty board, and the camera is refitted
		/// afterwards.
		/// </summary>
		private void LoadBoard(string file)
		{
			MainOptions.BoardSize size = (MainOptions.BoardSize)MainOptions.Instance["Board Size"].Value;
			ResetBoard(size);

			BuildingBlock loaded = StorageProxy.LoadBoard(PlayerTagName, file);

			if (loaded != null)
				board = loaded;

			ResetCamera();
		}

		private void LoadBoard(int slot)
		{
			MainOptions.BoardSize size = (MainOptions.BoardSize)MainOptions.Instance["Board Size"].Value;
			ResetBoard(size);

			BuildingBlock loaded = StorageProxy.LoadBoard(PlayerTagName, slot);

			if (loaded != null)
				board = loaded;

			ResetCamera();
		}

		/// <summary>
		/// Small and Medium map to their own board types; any other size keeps the full Board type.
		/// </summary>
		protected override void ResetBoard(MainOptions.BoardSize size)
		{
			BuildingBlock.Reset();
			BuildingBlock.Type boardType = BuildingBlock.Type.Board;

			switch (size) {
				case MainOptions.BoardSize.Small:
					boardType = BuildingBlock.Type.SmallBoard;
					break;
				case MainOptions.BoardSize.Medium:
					boardType = BuildingBlock.Type.MediumBoard;
					break;
			}

			board = BlockFactory.CreateBlock(content, boardType, Color.DarkGray);
			ResetSelector();
			ResetCamera();
		}

		private void ResetCamera()
		{
			// The distance scales with board width in integer arithmetic: Nx 50 gives -700, Nx 25
			// gives -350, and Nx 12 gives -8400 / 50 = -168.
			camera.Distance = -700 * board.Nx / 50;
		}

		protected override void gameOptionsDlg_ClosedEvent(Dialog.UserAction action)
		{
			// The base handler runs first; only OK choices named here get this mode's extra
			// handling.
			base.gameOptionsDlg_ClosedEvent(action);

			if (action == Dialog.UserAction.OK) {
				string optionSelected = gameOptions[gameOptionsDlg.Selected].Name;

				switch (optionSelected) {
					case "Load":
						{
							gameLoadDlg.Options = new GameSavesOptions();
							gameOptionsDlg.Hide();
							gameLoadDlg.Show();
						}
						break;

					case "Save":
						{
							gameSaveDlg.Options = new GameSavesOptions();
							gameOptionsDlg.Hide();
							gameSaveDlg.Show();
						}
						break;

					case "Clear the Board":
						{
							// Clearing rebuilds the board at the currently set size and hides the
							// options dialog.
							ResetBoard((MainOptions.BoardSize)MainOptions.Instance["Board Size"].Value);
							gameOptionsDlg.Hide();
						}
						break;
				}
			}
		}

		#region Draw / Update.

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);

			if (gameLoadDlg.IsActive)
				gameLoadDlg.Draw();
			else if (gameSaveDlg.IsActive)
				gameSaveDlg.Draw();
		}

		public override void Update(GameTime gameTime)
		{
			#region Resume session.

			// Deferred loading runs here, before any dialog or base update in this frame sees the
			// board.
			if (resume) {
				if (slot > -1) {
					LoadBoard(slot);
					slot = -1;
				}
				else
					LoadBoard(QuickSaveFile);

				resume = false;
			}

			#endregion

			// An open load or save dialog takes the whole update, so the base game gets no input
			// while it is shown.
			if (gameLoadDlg.IsActive)
				gameLoadDlg.Update(gameTime);
			else if (gameSaveDlg.IsActive)
				gameSaveDlg.Update(gameTime);
			else
				base.Update(gameTime);
		}

		#endregion

		public override void UnloadContent()
		{
			// Saved before the base unload runs, so the board is written before content is
			// released.
			if (!Guide.IsTrialMode)
				StorageProxy.SaveBoard(board, PlayerTagName, QuickSaveFile);

			base.UnloadContent();
		}
	}
}
