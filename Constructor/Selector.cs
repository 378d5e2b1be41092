using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Constructor
{
    /// <summary>
    /// The cursor that stands on the board while no brick is held. It bobs gently above its
    /// position.
    /// </summary>
    public sealed class Selector : GameObject
    {
        public Vector3 animatedPosition;

        public Selector(Model model)
        {
            this.model = model;
        }

        public void Update(GameTime gameTime)
        {
            float bob = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 4) * Constants.SpaceUnit.Y / 6;
            animatedPosition = new Vector3(position.X, position.Y + bob, position.Z);
        }
    }
}
