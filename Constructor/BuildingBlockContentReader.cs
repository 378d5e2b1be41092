/*
 * Rebuilds a BuildingBlock from content data, reading position, type, orientation, colour, then
 * nested blocks above and below, in that fixed order.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Constructor
{
    public class BuildingBlockContentReader : ContentTypeReader<BuildingBlock>
    {
        protected override BuildingBlock Read(ContentReader input, BuildingBlock existingInstance)
        {
            BuildingBlock bl = new BuildingBlock();
            bl.position = input.ReadVector3();
            bl.T = (BuildingBlock.Type)input.ReadInt32();
            bl.Orient = (BuildingBlock.Orientation)input.ReadInt32();
            bl.C = (BuildingBlock.Colour)input.ReadInt32();
            // Position and T must already be set, because assigning UC attaches each nested block
            // onto this grid.
            bl.UC = input.ReadObject<BuildingBlock[]>();
            bl.DC = input.ReadObject<BuildingBlock[]>();

            BlockFactory.GetModelForBlock(bl.T);
            return bl;
        }
    }
}
