using Microsoft.Xna.Framework.Graphics;

namespace Constructor
{
    /// <summary>
    /// A plain game object drawn with a model, or with an instanced model for many copies.
    /// </summary>
    public class DefaultGameObject : GameObject
    {
        public DefaultGameObject()
        {
        }

        public DefaultGameObject(Model model)
        {
            this.model = model;
        }

        public DefaultGameObject(InstancedModel instancedModel)
        {
            this.instancedModel = instancedModel;
        }
    }
}
