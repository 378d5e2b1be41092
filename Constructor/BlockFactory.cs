using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Constructor
{
    /// <summary>
    /// Makes blocks and hands out their meshes, one loaded model per block type.
    /// </summary>
    public sealed class BlockFactory
    {
        private static ContentManager content;
        private static readonly Dictionary<BuildingBlock.Type, Model> models = new Dictionary<BuildingBlock.Type, Model>();

        /// <summary>
        /// The content manager is kept, so that blocks made later (loaded or read from a board)
        /// find their meshes too.
        /// </summary>
        public static BuildingBlock CreateBlock(ContentManager content, BuildingBlock.Type type, Color color)
        {
            BlockFactory.content = content;
            BuildingBlock block = new BuildingBlock(GetModelForBlock(type), type);
            block.color = color;
            return block;
        }

        /// <summary>
        /// Null while no content manager was given, as for BuildingBlock.Dummy.
        /// </summary>
        public static Model GetModelForBlock(BuildingBlock.Type type)
        {
            Model model = null;
            if (content != null && !models.TryGetValue(type, out model))
            {
                model = content.Load<Model>(string.Format("Meshes\\block-{0}", type.ToString().ToLower()));
                models[type] = model;
            }
            return model;
        }

        public static void Unload()
        {
            models.Clear();
        }
    }
}
