/*
 * Checks challenge mode in three parts: the shipped target boards for each difficulty, the rule
 * that decides whether a built copy matches its target, and a run of ten boards from countdown to
 * the end screen and awards. CopyOnto rebuilds a target on a fresh tiny board by cloning its
 * bricks level by level and attaching each to the block under it. An optional callback gets each
 * brick's running index so one brick can be altered. The session tests skip the timers and build
 * copies without input by writing and reading the play state's private fields stopWatch, board and
 * boardToCompare.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Constructor.Tests
{
    public class ChallengeTests
    {
        /// <summary>
        /// Attaches a clone of every block of the target, level by level, as AttachBlock attaches
        /// the held brick: to the block under it.
        /// </summary>
        private static void CopyOnto(BuildingBlock target, BuildingBlock copy, Func<int, BuildingBlock, BuildingBlock> change = null)
        {
            int index = 0;
            // Lower levels go first, so each brick's support is already in the copy when the brick
            // arrives.
            for (int level = 1; level <= 3; level++)
            {
                foreach (BuildingBlock block in CollisionDetector.GetBlocksForLevel(target, level))
                {
                    BuildingBlock brick = (BuildingBlock)block.Clone();
                    if (change != null)
                        brick = change(index, brick);
                    // The index counts every brick visited, so index i is the i-th brick in level
                    // order, whether or not it gets attached.
                    index++;
                    BuildingBlock under = CollisionDetector.GetBlockUnder(copy, brick);
                    // A brick with nothing under it in the copy is not attached at all.
                    if (under != null)
                        under.Attach(brick);
                }
            }
        }

        /// <summary>
        /// Counts the bricks on levels 1 to 3, leaving out the board at level 0.
        /// </summary>
        private static int Count(BuildingBlock board)
        {
            int count = 0;
            for (int level = 1; level <= 3; level++)
                count += CollisionDetector.GetBlocksForLevel(board, level).Count;
            return count;
        }

        [Fact]
        public void EveryShippedBoardLoadsAndAMatchingCopyIsAccepted()
        {
            // PlayState's private static colour table; every target brick must use one of these
            // colours.
            Color[] playerColors = (Color[])typeof(PlayState).GetField("BlockColors", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Only these brick types may appear on a target.
            BuildingBlock.Type[] bricks = { BuildingBlock.Type.A, BuildingBlock.Type.B, BuildingBlock.Type.C, BuildingBlock.Type.D, BuildingBlock.Type.F };
            ContentManager content = new ContentManager(null, "Content");

            foreach (Options.Difficulty difficulty in new[] { Options.Difficulty.Easy, Options.Difficulty.Medium, Options.Difficulty.Hard })
            {
                // Reset empties the shared block registry before each difficulty's boards are
                // loaded.
                BuildingBlock.Reset();
                BuildingBlock[] boards = ChallengeBoardFactory.Create(content, difficulty);
                Assert.Equal(10, boards.Distinct().Count());
                foreach (BuildingBlock target in boards)
                {
                    Assert.Equal(BuildingBlock.Type.TinyBoard, target.T);
                    Assert.Equal(BuildingBlock.Colour.G, target.C);
                    Assert.Equal(Vector3.Zero, target.position);
                    Assert.Empty(CollisionDetector.GetBlocksForLevel(target, 4));
                    // The upper limit is 5 plus twice the difficulty's numeric value. For example,
                    // a value of 2 allows at most 9 bricks.
                    Assert.InRange(Count(target), 1, 5 + 2 * (int)difficulty);
                    for (int level = 1; level <= 3; level++)
                    {
                        foreach (BuildingBlock block in CollisionDetector.GetBlocksForLevel(target, level))
                        {
                            Assert.Contains(block.T, bricks);
                            Assert.Contains(block.color, playerColors);
                        }
                    }

                    // The copy is a fresh green tiny board like the targets. Rebuilding each
                    // target on it must pass AllEquals.
                    BuildingBlock copy = BlockFactory.CreateBlock(content, BuildingBlock.Type.TinyBoard, Color.Green);
                    CopyOnto(target, copy);
                    Assert.True(copy.AllEquals(target));
                }
            }
        }

        [Fact]
        public void ACopyWithOneBlockOfAnotherColourOrPlaceIsRefused()
        {
            ContentManager content = new ContentManager(null, "Content");
            // The board is loaded by asset name. It needs more than five bricks so that several
            // different bricks get altered.
            BuildingBlock target = content.Load<BuildingBlock>("Boards\\board-hard5");
            int blocks = Count(target);
            Assert.True(blocks > 5);

            // Each pass alters only the brick whose index equals changed, once in colour and once
            // in place, and both copies must fail AllEquals.
            for (int changed = 0; changed < blocks; changed++)
            {
                BuildingBlock recoloured = BlockFactory.CreateBlock(content, BuildingBlock.Type.TinyBoard, Color.Green);
                CopyOnto(target, recoloured, (i, brick) =>
                {
                    if (i == changed)
                        brick.color = brick.color == Color.White ? Color.Gray : Color.White;
                    return brick;
                });
                Assert.False(recoloured.AllEquals(target));

                BuildingBlock moved = BlockFactory.CreateBlock(content, BuildingBlock.Type.TinyBoard, Color.Green);
                CopyOnto(target, moved, (i, brick) =>
                {
                    if (i == changed)
                        brick.position.X += brick.position.X > 0 ? -Constants.SpaceUnit.X : Constants.SpaceUnit.X;
                    return brick;
                });
                Assert.False(moved.AllEquals(target));
            }
        }

        private static PlayChallengeState StartChallenge(Session s)
        {
            s.ToMainMenu();
            s.Choose("Play Challenge Mode");
            return Assert.IsType<PlayChallengeState>(s.State);
        }

        /// <summary>Runs the countdown's clock out; the copy's board comes on the next step.</summary>
        private static void EndCountdown(Session s, PlayChallengeState state)
        {
            // Ten seconds are written straight into the private stopwatch. One empty step then
            // lets the state see the time and show the timed build.
            Session.Field<StopWatch>(state, "stopWatch").Ticks = TimeSpan.FromSeconds(10).Ticks;
            s.Press("");
            Assert.Contains("To Complete in: ", s.Screen);
            Assert.Contains("Meshes\\block-tinyboard (0, 0, 0) Green", s.Screen);
        }

        private static void CompleteTenBoards(Session s, PlayChallengeState state)
        {
            // The counter on screen must drop by one for each accepted board.
            for (int left = 10; left >= 1; left--)
            {
                Assert.Contains("Boards to Clear: " + left, s.Screen);
                EndCountdown(s, state);
                Assert.Contains("Block Reserve: 00", s.Screen);
                // The copy's tiny board is 10 by 10 cells: 100 caps, the first at (-45, 12, -45).
                Assert.Contains("Meshes\\cap-green (-45, 12, -45) White x100", s.Screen);
                // The empty copy does not match, so no success sound plays.
                Assert.DoesNotContain("(sound: success)", s.After(""));
                // The copy is built straight into the state's board from the target it is compared
                // with, without pad input.
                CopyOnto(Session.Field<BuildingBlock>(state, "boardToCompare"), Session.Field<BuildingBlock>(state, "board"));
                // B held as the last copy is accepted does not close the end screen.
                string output = s.After(left > 1 ? "" : "B");
                // Before the last board, acceptance plays success and starts the next countdown.
                if (left > 1)
                {
                    Assert.Contains("(sound: success)", output);
                    Assert.Contains("Starting in: ", s.Screen);
                }
            }
            // The end screen can take several steps to appear, so up to ten are tried.
            for (int i = 0; i < 10 && !s.Screen.Contains("Complete! "); i++)
                s.Press("");
            Assert.Contains("Complete! ", s.Screen);
        }

        [Fact]
        public void ChallengeModeCountsDownAndAcceptsEachMatchingCopyUntilTheTenth()
        {
            using (Session s = new Session())
            {
                PlayChallengeState state = StartChallenge(s);
                Assert.Contains("Starting in: ", s.Screen);
                Assert.Contains("Meshes\\block-tinyboard (0, 0, 0) Green", s.Screen);

                CompleteTenBoards(s, state);
                // The default session is a trial, and no award is drawn.
                Assert.DoesNotContain("[Textures\\award1]", s.Screen);
                s.Press("A", "");
                Assert.IsType<MenuState>(s.State);
            }
        }

        [Fact]
        public void RunningOutOfTimeFailsTheChallenge()
        {
            using (Session s = new Session())
            {
                PlayChallengeState state = StartChallenge(s);
                EndCountdown(s, state);
                // Ninety seconds on the watch runs out the build time.
                Session.Field<StopWatch>(state, "stopWatch").Ticks = TimeSpan.FromSeconds(90).Ticks;
                Assert.Contains("(sound: fail)", s.After(""));
                for (int i = 0; i < 10 && !s.Screen.Contains("Failed. "); i++)
                    s.Press("");
                Assert.Contains("Failed. ", s.Screen);
                s.Press("B", "");
                Assert.IsType<MenuState>(s.State);
            }
        }

        [Fact]
        public void CompletingTheBoardsAwardsTheDifficultyAndEveryEasierOne()
        {
            // Unlike the default session, this one is the full version.
            using (Session s = new Session(trial: false))
            {
                s.ToMainMenu();
                s.Choose("Awards");
                Assert.Contains("[Textures\\awardsdlg]", s.Screen);
                Assert.Contains("No Awards", s.Screen);
                s.Press("B", "");
                // Choosing the difficulty entry moves it from Easy to Medium.
                s.Choose("Difficulty: Easy");
                Assert.Contains("> Difficulty: Medium", s.Screen);

                s.Choose("Play Challenge Mode");
                PlayChallengeState state = Assert.IsType<PlayChallengeState>(s.State);
                CompleteTenBoards(s, state);
                // Finishing Medium shows the first two awards but not the third.
                Assert.Contains("[Textures\\award1]", s.Screen);
                Assert.Contains("[Textures\\award2]", s.Screen);
                Assert.DoesNotContain("[Textures\\award3]", s.Screen);
                Assert.True(File.Exists(Path.Combine(s.SavedGames, "Guest-awards.xml")));

                // A fresh empty Awards object replaces the one the run updated, so what the Awards
                // menu then lists does not come from that object.
                Awards.Instance = new Awards(Awards.MaxAwards);
                s.Press("A", "");
                s.Choose("Awards");
                Assert.Contains("Above the Crowd", s.Screen);
                Assert.Contains("One to Remember", s.Screen);
                Assert.DoesNotContain("Total Recall", s.Screen);
                Assert.DoesNotContain("No Awards", s.Screen);
                // After ten boards, index 1 has stage 10 and index 2 has stage 0.
                Assert.Equal(10, Awards.Instance[1].Stage);
                Assert.Equal(0, Awards.Instance[2].Stage);
            }
        }
    }
}
