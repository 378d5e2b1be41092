/*
 * Tests saving and loading boards through StorageProxy, both by direct calls and through the
 * menus. Each session stores its files in its own folder under the temp directory. The direct
 * tests build a structure with BlockFactory and the attach calls, save it to a slot, reset the
 * block registry and compare the load with AllEquals. The menu tests step through the in-game and
 * main menus. They check files named after the Guest profile and the slot number or QuickSave.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Constructor.Tests
{
    /// <summary>
    /// The full version's saves; each test but the last sets the stand-in's trial flag off.
    /// </summary>
    public class SaveTests
    {
        /// <summary>
        /// Like the collision tests' helper, but with the type and colour chosen by the caller.
        /// </summary>
        private static BuildingBlock Brick(BuildingBlock.Type type, float x, int level, float z, Color color)
        {
            BuildingBlock brick = BlockFactory.CreateBlock(null, type, color);
            brick.position = new Vector3(x, level * Constants.SpaceUnit.Y, z);
            return brick;
        }

        [Fact]
        public void ASavedBoardLoadsBackAsTheSameStructure()
        {
            using (Session s = new Session(trial: false))
            {
                // One step lets the game set up storage before StorageProxy is called.
                s.Press("");
                BuildingBlock.Reset();
                BuildingBlock board = BlockFactory.CreateBlock(null, BuildingBlock.Type.SmallBoard, Color.DarkGray);
                BuildingBlock turned = Brick(BuildingBlock.Type.C, 0, 1, 0, Color.Red);
                // A turned red C, a yellow B on it and a gray A hung under the B, so the save must
                // keep orientation, both kinds of attachment and colour.
                turned.Orient = BuildingBlock.Orientation.R;
                board.Attach(turned);
                BuildingBlock top = Brick(BuildingBlock.Type.B, 10, 2, 0, Color.Yellow);
                turned.Attach(top);
                top.AttachUnder(Brick(BuildingBlock.Type.A, 20, 1, 20, Color.Gray));

                // Slot 3 is written as gamesave-3, and the list shows it as entry 4, numbering
                // from 1.
                StorageProxy.SaveBoard(board, "Guest", 3);
                Assert.True(File.Exists(Path.Combine(s.SavedGames, "Guest-gamesave-3.xml")));
                StorageProxy.Slot[] slots = StorageProxy.GetSavedSlots("Guest");
                Assert.Equal(StorageProxy.MaxSlots, slots.Length);
                Assert.Equal("4. Saved on " + DateTime.Now.ToShortDateString(), slots[3].ToString());
                Assert.Equal("1. Empty", slots[0].ToString());

                // Resetting before the load means only loaded blocks are registered.
                BuildingBlock.Reset();
                BuildingBlock loaded = StorageProxy.LoadBoard("Guest", 3);
                Assert.True(loaded.AllEquals(board));
                BuildingBlock loadedTurned = CollisionDetector.GetBlocksForLevel(loaded, 1)[0];
                Assert.Equal(BuildingBlock.Orientation.R, loadedTurned.Orient);
                Assert.Equal(BuildingBlock.Colour.R, loadedTurned.C);
                Assert.Equal(BuildingBlock.Type.C, loadedTurned.T);
                // A slot never written loads as null.
                Assert.Null(StorageProxy.LoadBoard("Guest", 4));
            }
        }

        [Fact]
        public void TheStorageSelectorClosedWithoutAChoiceIsShownAgain()
        {
            using (Session s = new Session(trial: false))
            {
                // Clearing the private device and showed fields makes the proxy ask for a device
                // again on the next step.
                typeof(StorageProxy).GetField("device", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                typeof(StorageProxy).GetField("showed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
                // A selector closed with no device leaves storage uninitialised, and the next step
                // shows it again.
                Guide.ChosenDevice = null;
                s.Press("");
                Assert.False(StorageProxy.Initialized);

                Guide.ChosenDevice = StorageDevice.TheDevice;
                s.Press("");
                Assert.True(StorageProxy.Initialized);
            }
        }

        [Fact]
        public void BuildModeSavesToASlotAndLoadsItBack()
        {
            using (Session s = new Session(trial: false))
            {
                s.ToMainMenu();
                // This leaves one attached white C at (0, 12, 0) and the reserve at 499.
                s.Press("A", "", "A", "", "A", "", "B", "");
                Assert.Contains("Block Reserve: 499", s.Screen);

                // The menu opens on Controls, and Save is the next entry.
                s.Press("Start", "", "DPadDown");
                Assert.Contains("> Save", s.Screen);
                s.Press("A", "");
                Assert.Contains("[Textures\\gamesavesdlg]", s.Screen);
                Assert.Contains("> 1. Empty", s.Screen);
                // B closes the slot list and leaves the menu on Save.
                s.Press("B", "");
                Assert.Contains("> Save", s.Screen);
                // A reopens the list on slot 1, and a second A saves there as gamesave-0.
                s.Press("A", "", "A", "");
                Assert.True(File.Exists(Path.Combine(s.SavedGames, "Guest-gamesave-0.xml")));

                // Five downs from Save reach Clear the Board, which empties the board and refills
                // the reserve.
                s.Press("Start", "", "DPadDown", "DPadDown", "DPadDown", "DPadDown", "DPadDown", "A", "");
                Assert.Contains("Block Reserve: 500", s.Screen);
                // The A that closed the menu reached the board too, which took up a brick.
                s.Press("B", "");

                // The menu keeps Clear the Board selected, and four ups from it reach Load.
                s.Press("Start", "", "DPadUp", "DPadUp", "DPadUp", "DPadUp");
                Assert.Contains("> Load", s.Screen);
                s.Press("A", "");
                // The list opens on slot 1, which now holds the save.
                Assert.Contains("> 1. Saved on", s.Screen);
                // An empty slot leaves the board as it is.
                s.Press("DPadDown", "A", "");
                Assert.Contains("Block Reserve: 500", s.Screen);

                // The menu reopens on Load. In the list, up moves from slot 2, where the last
                // choice was made, back to slot 1, and A loads it.
                s.Press("Start", "", "A", "", "DPadUp", "A", "");
                Assert.Contains("Block Reserve: 499", s.Screen);
                Assert.Contains("Meshes\\block-c (0, 12, 0) White", s.Screen);
            }
        }

        [Fact]
        public void TheMainMenusLoadStartsBuildModeWithTheChosenSlot()
        {
            using (Session s = new Session(trial: false))
            {
                s.Press("");
                BuildingBlock.Reset();
                BuildingBlock board = BlockFactory.CreateBlock(null, BuildingBlock.Type.SmallBoard, Color.DarkGray);
                // Saved straight into slot 1, which the list shows as entry 2.
                board.Attach(Brick(BuildingBlock.Type.B, 30, 1, -30, Color.Blue));
                StorageProxy.SaveBoard(board, "Guest", 1);

                s.ToMainMenu();
                s.Choose("Load");
                Assert.Contains("[Textures\\gamesavesdlg]", s.Screen);
                Assert.Contains("1. Empty", s.Screen);
                s.Press("DPadDown");
                Assert.Contains("> 2. Saved on", s.Screen);
                s.Press("A", "");
                Assert.IsType<PlayBuildState>(s.State);
                Assert.Contains("Meshes\\block-b (30, 12, -30) Blue", s.Screen);
            }
        }

        [Fact]
        public void LeavingBuildModeWritesTheQuickSaveThatResumeLastCreationLoads()
        {
            using (Session s = new Session(trial: false))
            {
                s.ToMainMenu();
                // RightTrigger swaps the held C for a D before A attaches it.
                s.Press("A", "", "A", "", "RightTrigger", "A", "", "B", "");
                // Up from Controls wraps to Exit to Main, and leaving writes the quick save.
                s.Press("Start", "", "DPadUp", "A", "");
                Assert.True(File.Exists(Path.Combine(s.SavedGames, "Guest-QuickSave.xml")));

                // The quick save brings back both the brick and the reserve count.
                s.Choose("Resume Last Creation");
                Assert.IsType<PlayBuildState>(s.State);
                Assert.Contains("Meshes\\block-d (0, 12, 0) White", s.Screen);
                Assert.Contains("Block Reserve: 499", s.Screen);
            }
        }

        [Fact]
        public void TheTrialLeavesLoadSaveAndResumeLocked()
        {
            using (Session s = new Session())
            {
                s.ToMainMenu();
                // In the trial, choosing Resume leaves the main menu with that entry still
                // selected.
                s.Choose("Resume Last Creation");
                Assert.Contains("> Resume Last Creation", s.Screen);
                s.Choose("Load");
                Assert.Contains("> Load", s.Screen);
                Assert.IsType<MenuState>(s.State);

                // Three ups from Load reach Build Something New. Then A enters build mode, takes
                // up a brick and attaches it.
                s.Press("DPadUp", "DPadUp", "DPadUp", "A", "", "A", "", "A", "");
                // Save does nothing here: the menu stays on Save and no slot list opens.
                s.Press("Start", "", "DPadDown", "A", "");
                Assert.Contains("> Save", s.Screen);
                s.Press("DPadDown", "A", "");
                Assert.Contains("> Load", s.Screen);
                Assert.DoesNotContain("gamesavesdlg", s.Screen);

                // Three ups from Load wrap past Controls to Exit to Main.
                s.Press("DPadUp", "DPadUp", "DPadUp", "A", "");
                Assert.IsType<MenuState>(s.State);
                // The trial wrote no file at all, not even a quick save on leaving.
                Assert.False(Directory.Exists(s.SavedGames) && Directory.GetFiles(s.SavedGames).Length > 0);
            }
        }
    }
}
