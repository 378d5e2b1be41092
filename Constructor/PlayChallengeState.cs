/*
 * Timed challenge mode: the player watches a target board while the camera circles it, then
 * rebuilds it on an empty tiny board before time runs out. TransitionSubstate advances a substate
 * machine once per Update: Countdown leads to Building, and Building leads back to Countdown for
 * the next board, or to Complete or Failed. On the end screens a new A or B press sets complete.
 * One StopWatch times both phases and is paused while the options dialog is open or the state is
 * suspended. Awards are applied and saved after each cleared board, and input is limited outside
 * the building phase.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Constructor
{
	public sealed class PlayChallengeState : PlayState
	{
		enum Substate { Countdown, Building, Successful, Failed, Complete, FailedEnd, CompleteEnd }

		static readonly string[] WinMessages = {
				"Complete! You've done it!", "Complete! Excellent!", "Complete! Impressive!", "Complete! Unstoppable!"
			};

		static readonly string[] LoseMessages = {
				"Failed. Try again!", "Failed. Out of time!", "Failed. Unfortunately...", "Failed. Time is up!"
			};

		private int currentBoardIndex;
		private BuildingBlock[] boardsToComplete;
		private BuildingBlock boardToCompare;
		private Substate substate;
		private int countdown;
		private int completion;
		private bool countDownPlayed;
		private int lastCountDownSecond;

		private readonly StopWatch stopWatch = new StopWatch();
		/// <summary>
		/// Set once when the object is constructed, so a difficulty changed later is not reflected;
		/// a difficulty whose value casts to 2 gives -2.4 degrees per update.
		/// </summary>
		private float cameraAngleInc = MaxAngleOffset * (int)MainOptions.Instance["Difficulty"].Value;
		private float cameraAngleTotal;

		private const float MaxAngleOffset = -1.2f;

		private SpriteFont hugeFont;
		private string endMessage;

		private Award[] givenAwards = new Award[] { };
		private GamePadState lastGamePadState;
		private Texture2D[] awardImages;

		public override int MaxBlocks
		{
			get
			{
				// Gives 7 blocks on Easy or any unlisted difficulty, 9 on Medium and 11 on Hard.
				int extra = 7;

				switch ((Options.Difficulty)MainOptions.Instance["Difficulty"].Value) {
					case Options.Difficulty.Medium:
						extra += 2;
						break;
					case Options.Difficulty.Hard:
						extra += 2 * 2;
						break;
				}

				return extra;
			}
		}

		public PlayChallengeState(GraphicsDeviceManager graphics, ContentManager content, IGameState previous, IGameState next)
			: base(graphics, content, previous, next)
		{
			gameType = GameType.Challange;
		}

		public override void LoadContent()
		{
			base.LoadContent();

			hugeFont = content.Load<SpriteFont>("Fonts\\Huge");
			cameraAngleTotal = 0;

			awardImages = Awards.LoadImages(content);
			InitChallangeGame();
			StorageProxy.LoadAwards(PlayerTagName);
		}

		protected override void ResetBoard(MainOptions.BoardSize size)
		{
			BuildingBlock.Reset();
			board = BlockFactory.CreateBlock(content, BuildingBlock.Type.SmallBoard, Color.Green);
			ResetSelector();
		}

		private void InitChallangeGame()
		{
			// 10 seconds to study each target and 90 seconds to build it.
			countdown = 10;
			completion = 90;
			camera.Distance = -300;

			boardsToComplete = ChallengeBoardFactory.Create(content, (Options.Difficulty)MainOptions.Instance["Difficulty"].Value);
			currentBoardIndex = 0;
			// During the countdown, board holds the target itself so the player can see it.
			board = boardsToComplete[currentBoardIndex];
			substate = Substate.Countdown;
			stopWatch.Countdown = countdown;
			stopWatch.Start();
			ResetSelector();
		}

		protected override void EnableMenuOptions()
		{
			gameOptions["Save"].Enabled = false;
			gameOptions["Load"].Enabled = false;
			gameOptions["Clear the Board"].Enabled = false;
		}

		#region Update.

		public override void Update(GameTime gameTime)
		{
			// The base update keeps the pad state of this frame, so the last frame's is kept here.
			lastGamePadState = previousGamePadState;
			base.Update(gameTime);

			// Pausing only affects a started watch, so the pause tracks the dialog and suspension
			// frame by frame.
			stopWatch.Pause(gameOptionsDlg.IsActive || IsSuspended);

			TransitionSubstate();

			// The track is faded on every update spent on an end screen.
			if (substate == Substate.Complete || substate == Substate.Failed)
				SoundProxy.FadeTrack();

			// Once set, complete stays true, whether it was set here or by WaitForInput.
			if (!complete)
				complete = substate == Substate.CompleteEnd || substate == Substate.FailedEnd;
		}

		private void TransitionSubstate()
		{
			switch (substate) {
				case Substate.Countdown:

					// The target is moved into boardToCompare and the player gets a fresh tiny
					// board. The Countdown setter stops the watch, which lets the following Start
					// reset it, since Start acts only when stopped.
					if (stopWatch.Countdown == 0) {
						stopWatch.Countdown = completion;
						substate = Substate.Building;
						boardToCompare = board;
						board = BlockFactory.CreateBlock(content, BuildingBlock.Type.TinyBoard, Color.Green);
						BuildingBlock.AllBlocks.Clear();

						camera.Angle = -180;
						cameraAngleTotal = 0;
						SetEditMode();

						stopWatch.Start();
					}
					else if (stopWatch.Countdown < 9 && cameraAngleTotal > -360) {
						camera.Angle += cameraAngleInc;
						cameraAngleTotal += cameraAngleInc;
					}

					break;

				case Substate.Building:

					// The match is checked before the timeout, so a board matched in the final
					// second still counts.
					if (BoardsMatch()) {
						
						if (currentBoardIndex == ChallengeBoardFactory.MaxBoards - 1) {
							substate = Substate.Complete;
							stopWatch.Stop();
							SetSelectMode();

							endMessage = WinMessages[Util.Random.Next(WinMessages.Length)];
							// Apply receives the number of boards cleared, here all of them, and
							// the awards it returns are drawn on the end screen.
							givenAwards = Awards.Instance.Apply((Options.Difficulty)MainOptions.Instance["Difficulty"].Value, currentBoardIndex + 1);
							StorageProxy.SaveAwards(Awards.Instance, PlayerTagName);
						}
						else {
							SoundProxy.PlaySound("success");
							substate = Substate.Countdown;
							// The index is incremented first, so Apply gets the count cleared so
							// far: after board 0 it is called with 1.
							board = boardsToComplete[++currentBoardIndex];
							stopWatch.Countdown = countdown;
							stopWatch.Start();

							Awards.Instance.Apply((Options.Difficulty)MainOptions.Instance["Difficulty"].Value, currentBoardIndex);
							StorageProxy.SaveAwards(Awards.Instance, PlayerTagName);

							SetSelectMode();
						}
					}
					else if (stopWatch.Countdown == 0) {
						SoundProxy.PlaySound("fail");
						substate = Substate.Failed;
						stopWatch.Stop();
						SetSelectMode();

						endMessage = LoseMessages[Util.Random.Next(LoseMessages.Length)];
					}
					else if (stopWatch.Countdown < 6) {
						// The sound plays on the first update of each new second while 5 to 1
						// seconds are left; a change of second clears the flag so the next update
						// plays it again.
						if (!countDownPlayed) {
							lastCountDownSecond = stopWatch.Countdown;
							SoundProxy.PlaySound("countdown");
							countDownPlayed = true;
						}

						if (lastCountDownSecond != stopWatch.Countdown)
							countDownPlayed = false;
					}

					break;

				case Substate.Complete:

					WaitForInput();
					// On the end screens the camera keeps turning at a fifth of the countdown
					// rate.
					camera.Angle += cameraAngleInc / 5;
					break;

				case Substate.Failed:

					WaitForInput();
					camera.Angle += cameraAngleInc / 5;
					break;
			}
		}

		#endregion

		/// <summary>
		/// A new press of A or B ends the state; a button still held from building does not.
		/// </summary>
		private void WaitForInput()
		{
			// Wait for key press.
			var gamepadState = GamePad.GetState(controllingPlayer);

			if (Util.SinglePress(Buttons.A, gamepadState, lastGamePadState) || Util.SinglePress(Buttons.B, gamepadState, lastGamePadState))
				complete = true;
			
			previousGamePadState = gamepadState;
		}

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);

			#region End game messages.

			if (substate == Substate.Failed || substate == Substate.Complete) {

				if (!gameOptionsDlg.IsActive)
					DrawEndGame(endMessage);
			}

			#endregion
		}

		private void DrawEndGame(string msg)
		{
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

			Viewport viewport = graphics.GraphicsDevice.Viewport;

			// The message blinks, drawn only during even wall-clock seconds.
			if (DateTime.Now.Second % 2 == 0) {
				Vector2 strLength = hugeFont.MeasureString(msg);
				// Horizontally centred, with the text's bottom edge at the vertical centre of the
				// screen.
				Vector2 offset = new Vector2(viewport.Width / 2 - strLength.X / 2,
					viewport.Height / 2 - strLength.Y);

				spriteBatch.DrawString(hugeFont, msg, offset, Color.White);
			}

			#region Awards.

			if (givenAwards.Length > 0) {
				int part = 50;
				// Centres a row in which each award takes its image width plus 50, based on the
				// first image's width: viewport 1280, width 100 and 3 awards give 640 - 450 / 2 =
				// 415, so images are drawn at 440, 590 and 740.
				int sum = viewport.Width / 2 - (awardImages[0].Width + part) * givenAwards.Length / 2;

				for (int i = 0; i < givenAwards.Length; i++) {
					Vector2 vec = new Vector2(sum + part / 2, viewport.Height / 3 - awardImages[0].Height);
					int awardIndex = Awards.GetAwardIndex(givenAwards[i]);
					spriteBatch.Draw(awardImages[awardIndex], vec, Color.White);
					sum += part + awardImages[awardIndex].Width;
				}
			}

			#endregion

			spriteBatch.End();
		}

		#region Inputs.

		protected override void ProcessPCInputs()
		{
			switch (substate) {
				case Substate.Building:

					base.ProcessPCInputs();
					break;

				default:

					var keyboardState = Keyboard.GetState();

					// Outside Building, keyboard input reaches the base only on a new Q press or
					// while the options dialog is open.
					if (Util.SinglePress(Keys.Q, keyboardState, previousKeyboardState) || gameOptionsDlg.IsActive)
						base.ProcessPCInputs();

					break;
			}
		}

		protected override void ProcessXBoxInputs()
		{
			switch (substate) {
				case Substate.Countdown:

					// Menu handling back button.
					var gamepadState = GamePad.GetState(controllingPlayer);

					// During the countdown the pad reaches the base only on a new B or Start press
					// or while the dialog is open; in every other substate it passes through.
					if (Util.SinglePress(Buttons.B, gamepadState, previousGamePadState) ||
						Util.SinglePress(Buttons.Start, gamepadState, previousGamePadState) ||
						gameOptionsDlg.IsActive)
						base.ProcessXBoxInputs();

					break;

				default:

					base.ProcessXBoxInputs();
					break;
			}
		}

		#endregion

		protected override void DrawInfoPanel()
		{
			// Hidden on the end screens; the boards count includes the current board, so with
			// index 0 it shows MaxBoards.
			if (substate != Substate.Complete && substate != Substate.Failed) {
				base.DrawInfoPanel();
				Vector2 position = new Vector2(infoPanelPosition.X + 20, infoPanelPosition.Y + 95);
				string title = (substate == Substate.Countdown ? "Starting in" : "To Complete in");

				spriteBatch.Begin();

				spriteBatch.DrawString(font, string.Format("{0}: {1} sec", title, stopWatch.Countdown.ToString("00")), position, Color.WhiteSmoke);
				position.Y += 22;
				spriteBatch.DrawString(font, string.Format("Boards to Clear: {0}", (ChallengeBoardFactory.MaxBoards - currentBoardIndex).ToString()), position, Color.WhiteSmoke);

				spriteBatch.End();
			}
		}

		public override void OnTrackStopped()
		{
			// Once the challenge has ended, the base class gets no track-stopped notification.
			if (substate != Substate.Failed && substate != Substate.Complete)
				base.OnTrackStopped();
		}

		/// <summary>
		/// The player's board is compared with the stored target, not with the target list.
		/// </summary>
		private bool BoardsMatch() { return board.AllEquals(boardToCompare); }
	}
}
