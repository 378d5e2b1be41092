/*
 * Each test drives the game through a Session by feeding it gamepad button names and then checking
 * the rendered screen text and the logged sound and music markers. The tests cover the start-up
 * path from logo to main menu, menu navigation and the sound and music toggles, and the dialogs.
 * They also check how trial and full versions differ, that quitting through Program.Main stops
 * input handling, and that music plays and stops in play states. Each test owns its own Session
 * inside a using block.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Constructor.Tests
{
    public class StartAndMenuTests
    {
        [Fact]
        public void StartGoesFromTheLogoThroughTheTitleToTheMainMenu()
        {
            using (Session s = new Session())
            {
                // Static fields outlive each Session, so this private flag is cleared through
                // reflection to keep the start sequence from inheriting a value set by an earlier
                // test.
                typeof(BaseState).GetField("playerDetected", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
                s.Press("");
                Assert.Contains("(sound: logo)", s.Output);
                Assert.Contains("[Textures\\logo]", s.Screen);
                // Idle steps are fed until the title prompt shows, capped at 30 so a prompt that
                // never appears fails the next assertion instead of hanging the test.
                for (int i = 0; i < 30 && !s.Screen.Contains("Press Start to continue"); i++)
                    s.Press("");
                Assert.Contains("Press Start to continue", s.Screen);
                Assert.True(StorageProxy.Initialized);

                // An empty name is a step with no button held, so each press here is followed by a
                // release.
                s.Press("A", "");
                Assert.Contains("[Textures\\splash]", s.Screen);
                s.Press("Start", "");
                // Pressing Start on the splash is what makes player one the controlling player.
                Assert.Equal(PlayerIndex.One, BaseState.controllingPlayer);
                Assert.Contains("> Build Something New", s.Screen);
                Assert.Contains("Music: On", s.Screen);
            }
        }

        [Fact]
        public void MainMenuSkipsHiddenOptionsAndTogglesSoundAndMusic()
        {
            using (Session s = new Session())
            {
                s.ToMainMenu();
                // Moving up from the first entry wraps round to the last one, Quit.
                s.Press("DPadUp");
                Assert.Contains("> Quit", s.Screen);
                s.Press("DPadUp");
                Assert.Contains("> Unlock Full Version", s.Screen);
                // The Thank-You Note between the two is hidden in the trial.
                s.Press("LeftThumbstickDown");
                Assert.Contains("> Quit", s.Screen);
                Assert.DoesNotContain("Thank-You", s.Screen);

                s.Choose("Sound");
                Assert.Contains("> Sound: Off", s.Screen);
                // With sound off, toggling music must add no sound marker to the output.
                Assert.DoesNotContain("(sound:", s.After("DPadDown", "A", ""));
                Assert.Contains("> Music: Off", s.Screen);
                Assert.Equal(MediaState.Paused, MediaPlayer.State);

                string output = s.After("A", "");
                Assert.Contains("(music: resume)", output);
                Assert.Contains("> Music: On", s.Screen);
                s.Press("DPadUp", "A", "");
                // Sound is switched back on, and moving down then plays select2, showing that
                // sound output resumed.
                Assert.Contains("(sound: select2)", s.After("DPadDown"));
            }
        }

        [Fact]
        public void MainMenuDialogsOpenAndCloseAndTheTrialLocksItsOptions()
        {
            using (Session s = new Session())
            {
                s.ToMainMenu();
                // In the trial, choosing board size or difficulty leaves the value unchanged.
                s.Choose("Board Size: Small");
                Assert.Contains("> Board Size: Small", s.Screen);
                s.Choose("Difficulty: Easy");
                Assert.Contains("> Difficulty: Easy", s.Screen);

                s.Choose("Controls");
                Assert.Contains("[Textures\\controlsdlg]", s.Screen);
                Assert.DoesNotContain("Quit", s.Screen);
                s.Press("B", "");
                Assert.Contains("> Controls", s.Screen);

                // Moving up four entries from Controls reaches Help, which is then opened.
                s.Press("DPadUp", "DPadUp", "DPadUp", "DPadUp", "A", "");
                Assert.Contains("[Textures\\helpdlg]", s.Screen);
                s.Press("A", "");
                Assert.Contains("> Help", s.Screen);

                s.Choose("Unlock Full Version");
                Assert.Contains("[Textures\\errordlg]", s.Screen);
                s.Press("B", "");
                Assert.Contains("> Unlock Full Version", s.Screen);
            }
        }

        [Fact]
        public void FullVersionCyclesBoardSizeAndDifficultyAndShowsTheThankYouNote()
        {
            using (Session s = new Session(trial: false))
            {
                s.ToMainMenu();
                Assert.DoesNotContain("Unlock Full Version", s.Screen);
                s.Choose("Board Size: Small");
                Assert.Contains("> Board Size: Medium", s.Screen);
                s.Choose("Difficulty: Easy");
                // After the choice above, two more activations bring difficulty back to Easy.
                s.Press("A", "", "A", "");
                Assert.Contains("> Difficulty: Easy", s.Screen);

                s.Choose("A Thank-You Note");
                Assert.Contains("[Textures\\thankyou]", s.Screen);
                Assert.Contains("Guest,", s.Screen);
                s.Press("B", "");
                Assert.Contains("> A Thank-You Note", s.Screen);
            }
        }

        [Fact]
        public void QuitEndsTheProgram()
        {
            using (Session s = new Session())
            {
                // The 30 newlines are idle steps for the logo and title, then Start, up to Quit
                // and A. The DPadDown lines after that would play select2 if input were still
                // being handled.
                string steps = new string('\n', 30) + "Start\n\nDPadUp\n\nA\nDPadDown\nDPadDown\n";
                GamePad.Input = new StringReader(steps);
                try
                {
                    // Program.Main is non-public and static, so it is found and invoked through
                    // reflection.
                    MethodInfo main = typeof(TheGame).Assembly.GetType("Constructor.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
                    main.Invoke(null, new object[] { new string[0] });
                }
                finally
                {
                    // Console input is restored so later tests do not read what is left of the
                    // StringReader.
                    GamePad.Input = Console.In;
                }
                // Only the output after the last Quit highlight is checked, since select2 may
                // sound earlier in the run.
                string afterQuit = s.Output.Substring(s.Output.LastIndexOf("> Quit"));
                Assert.DoesNotContain("select2", afterQuit);
            }
        }

        [Fact]
        public void PlayStatesPlayTheShuffledTracksAndStopThemOnLeaving()
        {
            using (Session s = new Session())
            {
                s.ToMainMenu();
                string output = s.After("A", "");
                Assert.Contains("(music: play Audio\\track0", output);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);

                // A track that stops while the state runs is followed by the next one.
                int plays = s.Output.Split("(music: play").Length;
                // Stopping the player from outside must start exactly one new track, adding one
                // more play marker.
                MediaPlayer.Stop();
                Assert.Equal(plays + 1, s.Output.Split("(music: play").Length);

                // Start opens the pause menu, and moving up selects Exit to Main.
                s.Press("Start", "", "DPadUp", "");
                Assert.Contains("> Exit to Main", s.Screen);
                output = s.After("A", "");
                Assert.Contains("(music: stop)", output);
                // Leaving the play state must stop the music without starting another track.
                Assert.DoesNotContain("(music: play", output);
                Assert.Contains("> Build Something New", s.Screen);
            }
        }
    }
}
