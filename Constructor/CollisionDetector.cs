using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Constructor
{
    /// <summary>
    /// Tells which blocks of a structure are in the way of another. A block's cells are the points
    /// that BuildingBlock.Attach visits for it, and a block covers a point when it has a link
    /// there; the board, at level 0, covers every cell of the board.
    /// </summary>
    public sealed class CollisionDetector
    {
        /// <summary>
        /// Every block of the structure that hangs from the board, the board included, found
        /// through the links above and below, whose level is the one asked for.
        /// </summary>
        public static List<BuildingBlock> GetBlocksForLevel(BuildingBlock board, int level)
        {
            List<BuildingBlock> blocks = new List<BuildingBlock>();
            Collect(board, level, blocks);
            return blocks;
        }

        private static void Collect(BuildingBlock block, int level, List<BuildingBlock> blocks)
        {
            if (block.Level == level)
            {
                blocks.Add(block);
            }
            foreach (BuildingBlock b in block.UC)
            {
                Collect(b, level, blocks);
            }
            foreach (BuildingBlock b in block.DC)
            {
                Collect(b, level, blocks);
            }
        }

        public static bool HasColided(BuildingBlock board, BuildingBlock block)
        {
            return GetCovering(board, block, block.Level, GetCells(block, block.position, block.Orient)) != null;
        }

        /// <summary>
        /// Up and Down look one level above or below. The other directions move one cell, and are
        /// allowed while the moved position stays on the board, even when the brick overhangs its
        /// edge, and nothing at the same level is in the way.
        /// </summary>
        public static bool CanMove(BuildingBlock board, BuildingBlock block, Direction direction)
        {
            List<Vector2> cells = GetCells(block, block.position, block.Orient);
            Vector3 moved = block.position;

            switch (direction)
            {
                case Direction.Up:
                    return GetCovering(board, block, block.Level + 1, cells) == null;
                case Direction.Down:
                    return GetCovering(board, block, block.Level - 1, cells) == null;
                case Direction.Left:
                    moved.Z -= Constants.SpaceUnit.Z;
                    break;
                case Direction.Right:
                    moved.Z += Constants.SpaceUnit.Z;
                    break;
                case Direction.Forth:
                    moved.X -= Constants.SpaceUnit.X;
                    break;
                case Direction.Back:
                    moved.X += Constants.SpaceUnit.X;
                    break;
            }

            return board.GetLink(moved.X, moved.Z) != null &&
                GetCovering(board, block, block.Level, GetCells(block, moved, block.Orient)) == null;
        }

        public static bool CanRotate(BuildingBlock board, BuildingBlock block)
        {
            BuildingBlock.Orientation turned = block.Orient == BuildingBlock.Orientation.D ?
                BuildingBlock.Orientation.R : BuildingBlock.Orientation.D;
            return GetCovering(board, block, block.Level, GetCells(block, block.position, turned)) == null;
        }

        public static BuildingBlock GetBlockUnder(BuildingBlock board, BuildingBlock block)
        {
            return GetCovering(board, block, block.Level - 1, GetCells(block, block.position, block.Orient));
        }

        public static BuildingBlock GetBlockOver(BuildingBlock board, BuildingBlock block)
        {
            return GetCovering(board, block, block.Level + 1, GetCells(block, block.position, block.Orient));
        }

        /// <summary>
        /// The first block of that level, other than the block itself, that covers one of the
        /// cells; null when none does.
        /// </summary>
        private static BuildingBlock GetCovering(BuildingBlock board, BuildingBlock block, int level, List<Vector2> cells)
        {
            foreach (BuildingBlock other in GetBlocksForLevel(board, level))
            {
                if (other == block)
                {
                    continue;
                }
                foreach (Vector2 cell in cells)
                {
                    if (other.GetLink(cell.X, cell.Y) != null)
                    {
                        return other;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The cells as Attach walks them: Down runs nx along X and nz along Z, Right swaps the
        /// two, starting half the extent before the position.
        /// </summary>
        private static List<Vector2> GetCells(BuildingBlock block, Vector3 position, BuildingBlock.Orientation orient)
        {
            int alongX = orient == BuildingBlock.Orientation.D ? block.Nx : block.Nz;
            int alongZ = orient == BuildingBlock.Orientation.D ? block.Nz : block.Nx;
            float leftX = position.X - (alongX / 2) * Constants.SpaceUnit.X;
            float frontZ = position.Z - (alongZ / 2) * Constants.SpaceUnit.Z;

            List<Vector2> cells = new List<Vector2>();
            for (int i = 0; i < alongX; i++)
            {
                for (int j = 0; j < alongZ; j++)
                {
                    cells.Add(new Vector2(leftX + Constants.SpaceUnit.X * i, frontZ + Constants.SpaceUnit.Z * j));
                }
            }
            return cells;
        }
    }
}
