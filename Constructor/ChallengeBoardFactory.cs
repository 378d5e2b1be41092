/*
 * Builds the set of challenge boards for one difficulty. It loads MaxBoards content assets,
 * recolours the blocks on each level, and shuffles the order in which the boards are played.
 * Awards treats reaching stage MaxBoards as finishing the challenge.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Constructor
{
    public sealed class ChallengeBoardFactory
    {
        public static readonly int MaxBoards = 10;
        private static readonly int MaxLevel = 3;
        

        public static BuildingBlock[] Create(ContentManager content, Options.Difficulty difficulty) {
            BuildingBlock[] boards = new BuildingBlock[MaxBoards];

            for (int i = 0; i < MaxBoards; i++) {
                boards[i] = content.Load<BuildingBlock>(
                    string.Format("Boards\\board-{0}{1}", difficulty.ToString().ToLower(), (i + 1).ToString()));
                RandomizeColours(boards[i], difficulty);
            }

            Util.Shuffle(boards);

            return boards;
        }


        /// <summary>
        /// Colours are handed out in a repeating cycle over a shuffled palette. The index goes back
        /// to 0 once it passes the difficulty's numeric value, so a difficulty with value 2 cycles
        /// through the first three shuffled colours. The cycle carries on across levels 1 to 3
        /// rather than restarting.
        /// </summary>
        private static void RandomizeColours(BuildingBlock board, Options.Difficulty difficulty) {
            Enum[] colors = new Enum[] {BuildingBlock.Colour.R, BuildingBlock.Colour.DG,
                BuildingBlock.Colour.Y, BuildingBlock.Colour.B, BuildingBlock.Colour.O };
            Util.Shuffle( colors );
            int index = 0;
            for (int i = 1; i <= MaxLevel; i++)
            {
                List<BuildingBlock> blocks = CollisionDetector.GetBlocksForLevel(board, i);
                foreach (BuildingBlock block in blocks) {
                    block.C = (BuildingBlock.Colour)colors[index];
                    
                    // based on difficulty randomize the colors of the blocks.
                    index++;
                    if (index > (int)difficulty) {
                        index = 0;
                    }

                }
            }
        }
        
    }
}
