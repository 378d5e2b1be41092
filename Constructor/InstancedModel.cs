using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Constructor
{
    /// <summary>
    /// A model drawn at many places at once, as the stud caps are. It draws its model once for
    /// every instance (the NoInstancing technique).
    /// </summary>
    public sealed class InstancedModel
    {
        private readonly Model model;

        public InstancedModel(Model model)
        {
            this.model = model;
        }

        public void DrawInstances(Matrix[] instanceTransforms, Matrix view, Matrix projection)
        {
            foreach (Matrix world in instanceTransforms)
            {
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = world;
                        effect.View = view;
                        effect.Projection = projection;
                    }
                    mesh.Draw();
                }
            }
        }
    }

    /// <summary>
    /// Reads an instanced model from its content file: the model it draws.
    /// </summary>
    public sealed class InstancedModelReader : ContentTypeReader<InstancedModel>
    {
        protected override InstancedModel Read(ContentReader input, InstancedModel existingInstance)
        {
            return new InstancedModel(input.ReadObject<Model>());
        }
    }
}
