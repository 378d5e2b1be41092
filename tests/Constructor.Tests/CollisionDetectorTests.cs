/*
 * Tests CollisionDetector's placement queries and BuildingBlock's attach and detach bookkeeping on
 * a small fixture board. xUnit makes a new instance for each test, so the constructor resets the
 * shared registry and rebuilds the board, brick A and the brick on A every time. Brick makes loose
 * C bricks at a level that stay unattached unless a test attaches them. CanMove, CanRotate and
 * HasColided check a held brick against the structure. GetBlockUnder and GetBlockOver find blocks
 * one level away, and GetBlocksForLevel, DetatchBlock and AllBlocks show how the structure is
 * kept.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Constructor.Tests
{
    /// <summary>
    /// The rules that moving, attaching and deleting rest on, on a 20 by 20 board (cells -100 to
    /// 90) with a 2 by 4 brick A at (0, level 1, 0), covering X -10..0 and Z -20..10, and a brick
    /// on it at (10, level 2, 0).
    /// </summary>
    public class CollisionDetectorTests
    {
        private readonly BuildingBlock board;
        private readonly BuildingBlock a;
        private readonly BuildingBlock onA;

        public CollisionDetectorTests()
        {
            // Resetting empties BuildingBlock.AllBlocks, which some tests count, so each test
            // starts with only A and the brick on A registered.
            BuildingBlock.Reset();
            board = BlockFactory.CreateBlock(null, BuildingBlock.Type.SmallBoard, Color.DarkGray);
            a = Brick(0, 1, 0);
            board.Attach(a);
            onA = Brick(10, 2, 0);
            a.Attach(onA);
        }

        private static BuildingBlock Brick(float x, int level, float z)
        {
            BuildingBlock brick = BlockFactory.CreateBlock(null, BuildingBlock.Type.C, Color.White);
            // Y is the level times the unit height, so level 0 is the board itself.
            brick.position = new Vector3(x, level * Constants.SpaceUnit.Y, z);
            return brick;
        }

        [Fact]
        public void ABrickFallsUntilTheBoardOrABrickIsUnderIt()
        {
            // A rests on the board, and a brick in A's place one level up rests on A.
            Assert.False(CollisionDetector.CanMove(board, a, Direction.Down));
            Assert.False(CollisionDetector.CanMove(board, Brick(0, 2, 0), Direction.Down));
            // At X 30 its cells 20 and 30 have nothing at level 1, so it may fall there.
            Assert.True(CollisionDetector.CanMove(board, Brick(30, 2, 0), Direction.Down));
            Assert.True(CollisionDetector.CanMove(board, Brick(30, 1, 0), Direction.Up));
            // Under the brick that stands on A nothing can rise.
            Assert.False(CollisionDetector.CanMove(board, Brick(20, 1, 0), Direction.Up));
        }

        [Fact]
        public void ABrickInTheWayAtItsLevelStopsAMoveButNotOneLevelHigher()
        {
            BuildingBlock held = Brick(20, 1, 0);
            // Forth lowers X by one unit, to cells 0 and 10, onto A's cell 0. Back, to cells 20
            // and 30, is free.
            Assert.False(CollisionDetector.CanMove(board, held, Direction.Forth));
            Assert.True(CollisionDetector.CanMove(board, held, Direction.Back));
            // At Z 20 its Z cells 0 to 30 overlap A's -20 to 10.
            Assert.True(CollisionDetector.HasColided(board, Brick(0, 1, 20)));
            Assert.False(CollisionDetector.HasColided(board, held));

            // At level 3 it is above the brick on A at level 2, so the same Forth is free.
            held.position.Y = 3 * Constants.SpaceUnit.Y;
            Assert.True(CollisionDetector.CanMove(board, held, Direction.Forth));
        }

        [Fact]
        public void MovesStayOnTheBoardWhileTheBrickMayOverhangItsEdge()
        {
            BuildingBlock held = Brick(0, 1, board.MaxBack - Constants.SpaceUnit.Z);
            // Its cells reach Z 90: the move overhangs the edge, its position stays on the board.
            Assert.True(CollisionDetector.CanMove(board, held, Direction.Right));
            // At MaxBack itself, one more Right would put the position off the board.
            held.position.Z = board.MaxBack;
            Assert.False(CollisionDetector.CanMove(board, held, Direction.Right));

            // Placed one unit past MinLeft and MinFront, the brick may not move further out. Back,
            // which raises X, is allowed.
            held.position = new Vector3(board.MinLeft - Constants.SpaceUnit.X, Constants.SpaceUnit.Y, board.MinFront - Constants.SpaceUnit.Z);
            Assert.False(CollisionDetector.CanMove(board, held, Direction.Forth));
            Assert.False(CollisionDetector.CanMove(board, held, Direction.Left));
            Assert.True(CollisionDetector.CanMove(board, held, Direction.Back));
        }

        [Fact]
        public void ABrickTurnsOnlyWhereItsTurnedCellsAreFree()
        {
            BuildingBlock held = Brick(20, 1, 0);
            // Turned, it covers X 0..30 and Z -10..0, where A is.
            Assert.False(CollisionDetector.CanRotate(board, held));
            // At X 30 the turned cells X 10 to 40 clear A.
            held.position.X = 30;
            Assert.True(CollisionDetector.CanRotate(board, held));

            // Orient is set directly, without CanRotate, and HasColided then reports the overlap
            // with A.
            held.Orient = BuildingBlock.Orientation.R;
            held.position.X = 20;
            Assert.True(CollisionDetector.HasColided(board, held));
        }

        [Fact]
        public void UnderAndOverFindTheBlockOneLevelAwayThatCoversACell()
        {
            // The board counts as the block under a level-1 brick.
            Assert.Same(board, CollisionDetector.GetBlockUnder(board, a));
            Assert.Same(a, CollisionDetector.GetBlockUnder(board, onA));
            Assert.Same(onA, CollisionDetector.GetBlockOver(board, a));
            Assert.Null(CollisionDetector.GetBlockOver(board, onA));
            // At X 40 on level 2 its cells 30 and 40 have nothing at level 1.
            Assert.Null(CollisionDetector.GetBlockUnder(board, Brick(40, 2, 0)));
            // Loose bricks work too: cell 10 of a brick at X 20 lies under the brick on A, which
            // covers cells 0 and 10.
            Assert.Same(onA, CollisionDetector.GetBlockOver(board, Brick(20, 1, 0)));
        }

        [Fact]
        public void LevelsHoldOnlyTheBlocksOfTheBoardsOwnStructure()
        {
            // A second board with its own brick shows that levels are kept per structure.
            BuildingBlock other = BlockFactory.CreateBlock(null, BuildingBlock.Type.TinyBoard, Color.Green);
            other.Attach(Brick(0, 1, 0));

            Assert.Equal(new[] { board }, CollisionDetector.GetBlocksForLevel(board, 0));
            Assert.Equal(new[] { a }, CollisionDetector.GetBlocksForLevel(board, 1));
            Assert.Equal(new[] { onA }, CollisionDetector.GetBlocksForLevel(board, 2));
            // The count is A, the brick on A and the other board's brick, while neither board is
            // counted.
            Assert.Equal(3, BuildingBlock.AllBlocks.Count);
        }

        [Fact]
        public void ABlockOnTopAndOneHungBeneathTheSameBrickAreEachListedOnce()
        {
            // The hung brick's first cell lands on a cell that the top brick holds, not its first.
            BuildingBlock top = Brick(10, 3, 0), hung = Brick(20, 1, 0);
            // top sits on onA at level 3, and hung is fixed beneath onA at level 1, sharing onA's
            // cell 10.
            onA.Attach(top);
            onA.AttachUnder(hung);
            Assert.Equal(new[] { top }, onA.UC);
            Assert.Equal(new[] { hung }, onA.DC);

            // Built the same way but never given the top brick, so it can be compared after top is
            // taken away.
            BuildingBlock copy = BlockFactory.CreateBlock(null, BuildingBlock.Type.SmallBoard, Color.DarkGray);
            BuildingBlock copyA = Brick(0, 1, 0), copyOnA = Brick(10, 2, 0);
            copy.Attach(copyA);
            copyA.Attach(copyOnA);
            copyOnA.AttachUnder(Brick(20, 1, 0));

            // Taking the top brick away leaves the cells as if it had never been there.
            board.DetatchBlock(board, top);
            Assert.Empty(onA.UC);
            Assert.Equal(new[] { hung }, onA.DC);
            Assert.True(copy.AllEquals(board));

            // A top brick attached after the hung one leaves it listed.
            copyOnA.Attach(Brick(10, 3, 0));
            Assert.Single(copyOnA.UC);
            Assert.Single(copyOnA.DC);
        }

        [Fact]
        public void DeletingABlockTakesWhatStandsOnItAndNeverTheBoard()
        {
            BuildingBlock hung = Brick(20, 1, 0);
            onA.AttachUnder(hung);
            // The hung brick counts as level 1, listed after A.
            Assert.Equal(new[] { a, hung }, CollisionDetector.GetBlocksForLevel(board, 1));

            // Removing the hung brick leaves onA where it was.
            board.DetatchBlock(board, hung);
            Assert.Equal(new[] { a }, CollisionDetector.GetBlocksForLevel(board, 1));
            Assert.Equal(new[] { onA }, CollisionDetector.GetBlocksForLevel(board, 2));

            // Deleting the board itself changes nothing.
            board.DetatchBlock(board, board);
            // Deleting A also takes the brick on A, which empties AllBlocks.
            board.DetatchBlock(board, a);
            Assert.Empty(CollisionDetector.GetBlocksForLevel(board, 1));
            Assert.Empty(CollisionDetector.GetBlocksForLevel(board, 2));
            Assert.Empty(BuildingBlock.AllBlocks);
            Assert.Equal(new[] { board }, CollisionDetector.GetBlocksForLevel(board, 0));
        }
    }
}
