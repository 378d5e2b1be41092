/*
 * Drives the game through Session one pad step at a time and checks build mode by what the last
 * frame drew and which sounds were printed. Each step is a button name, and "" is a step with no
 * button. The tests follow the drawn mesh positions to trace the held brick and the selector. They
 * read the camera from the play state's private field.
 */
using System;
using Xunit;

namespace Constructor.Tests
{
    public class BuildModeTests
    {
        [Fact]
        public void BuildSomethingNewShowsASmallBoardWithItsStudsAndTheSelector()
        {
            using (Session s = new Session())
            {
                s.ToMainMenu();
                // A on the main menu's selected first entry, Build Something New, enters build
                // mode.
                s.Press("A", "");
                Assert.IsType<PlayBuildState>(s.State);
                Assert.Contains("Meshes\\block-smallboard (0, 0, 0) DarkGray", s.Screen);
                // The studs are one cap mesh drawn 400 times, a 20 by 20 grid of 10-unit cells.
                // The first cap is at the centre of cell (-100, -100), one level up at Y 12.
                Assert.Contains("Meshes\\cap-lightgray (-95, 12, -95) White x400", s.Screen);
                Assert.Contains("Meshes\\selector (0, 12, 0)", s.Screen);
                // The reserve starts at 500, and each attached brick takes one.
                Assert.Contains("Block Reserve: 500", s.Screen);
                Assert.Contains("Camera: Front", s.Screen);
            }
        }

        [Fact]
        public void BuildingAttachesMovesClimbsFallsAndDeletesBricks()
        {
            using (Session s = new Session())
            {
                s.ToMainMenu();
                // The second A takes up a white C brick where the selector stood, at (0, 12, 0).
                s.Press("A", "", "A", "");
                Assert.Contains("Meshes\\block-c (0, 12, 0) White", s.Screen);

                // Attaching leaves a copy at (0, 12, 0) and lifts the held brick to level 2, Y 24,
                // on top of it.
                Assert.Contains("(sound: click)", s.After("A", ""));
                Assert.Contains("Block Reserve: 499", s.Screen);
                Assert.Contains("Meshes\\block-c (0, 24, 0) White", s.Screen);

                // Off the attached brick the held one falls; moving back it climbs over it.
                s.Press("LeftThumbstickRight", "LeftThumbstickRight");
                // A C brick covers X cells x-10 and x. At X 10 its cells 0 and 10 still overlap
                // the attached brick's cell 0, so it stays at level 2. At X 20, with cells 10 and
                // 20, nothing is under it and it falls to level 1.
                Assert.Contains("Meshes\\block-c (20, 12, 0) White", s.Screen);
                s.Press("LeftThumbstickLeft");
                // Back at X 10, cell 0 at level 1 is taken, so the held brick climbs to level 2
                // rather than collide.
                Assert.Contains("Meshes\\block-c (10, 24, 0) White", s.Screen);
                // LeftShoulder raises the held brick one level, and RightShoulder lowers it one
                // level.
                s.Press("LeftShoulder", "");
                Assert.Contains("Meshes\\block-c (10, 36, 0) White", s.Screen);
                s.Press("RightShoulder", "");
                Assert.Contains("Meshes\\block-c (10, 24, 0) White", s.Screen);

                // RightTrigger swaps the held C for the next type, D, at the same place and
                // colour.
                Assert.Contains("(sound: next)", s.After("RightTrigger", ""));
                Assert.Contains("Meshes\\block-d (10, 24, 0) White", s.Screen);
                // X changes the colour from White to Blue.
                Assert.Contains("(sound: color)", s.After("X", ""));
                Assert.Contains("Meshes\\block-d (10, 24, 0) Blue", s.Screen);
                Assert.Contains("(sound: rotate)", s.After("LeftTrigger", ""));

                // Back to the selector, on top of the attached brick, which pulses.
                s.Press("B", "", "LeftThumbstickLeft", "");
                Assert.Contains("Meshes\\selector (0, 24, 0)", s.Screen);
                Assert.DoesNotContain("Meshes\\block-c (0, 12, 0) White", s.Screen);

                // The camera object is read once, and its properties are read live after the
                // steps.
                Camera camera = Session.Field<Camera>(s.State, "camera");
                float angle = camera.Angle, distance = camera.Distance;
                // Right thumbstick right turns the camera, and DPadUp moves it out.
                s.Press("RightThumbstickRight", "DPadUp");
                Assert.True(camera.Angle > angle);
                Assert.True(camera.Distance > distance);
                // An angle set straight to 370 reads as the Back location.
                camera.Angle = 370;
                Assert.Equal(Camera.CameraLocation.Back, camera.Location);

                // B on the selector deletes the brick under it. Its unit goes back to the reserve,
                // and the selector drops to the board's level.
                Assert.Contains("(sound: delete)", s.After("B", ""));
                Assert.Contains("Block Reserve: 500", s.Screen);
                Assert.DoesNotContain("block-c", s.Screen);
                Assert.Contains("Meshes\\selector (0, 12, 0)", s.Screen);

                // The board itself is never deleted.
                Assert.DoesNotContain("(sound: delete)", s.After("B", ""));
                Assert.Contains("block-smallboard", s.Screen);
            }
        }

        [Fact]
        public void InGameMenuResumesShowsControlsClearsTheBoardAndExitsToMain()
        {
            using (Session s = new Session())
            {
                s.ToMainMenu();
                s.Press("A", "", "A", "", "A", "", "B", "");
                Assert.Contains("Block Reserve: 499", s.Screen);

                s.Press("Start", "");
                Assert.Contains("[Textures\\gamemenudlg]", s.Screen);
                Assert.Contains("> Controls", s.Screen);
                Assert.Contains("Clear the Board", s.Screen);
                s.Press("A", "");
                Assert.Contains("[Textures\\controlsdlg]", s.Screen);
                s.Press("B", "");
                Assert.Contains("> Controls", s.Screen);

                s.Press("DPadDown", "DPadDown", "DPadDown");
                Assert.Contains("> Resume", s.Screen);
                s.Press("A", "");
                Assert.DoesNotContain("gamemenudlg", s.Screen);

                // The menu keeps its selection.
                s.Press("Start", "", "DPadDown", "DPadDown", "DPadDown");
                Assert.Contains("> Clear the Board", s.Screen);
                s.Press("A", "");
                Assert.Contains("Block Reserve: 500", s.Screen);

                s.Press("Start", "", "DPadDown");
                Assert.Contains("> Exit to Main", s.Screen);
                s.Press("A", "");
                Assert.IsType<MenuState>(s.State);
                Assert.Contains("> Build Something New", s.Screen);
            }
        }
    }
}
