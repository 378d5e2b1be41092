using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Constructor
{
    /// <summary>
    /// Anything placed in the world: where it stands, how it is turned and scaled, and what it is
    /// drawn with. The engine objects are left out when a block is saved.
    /// </summary>
    public abstract class GameObject
    {
        public Vector3 position;

        /// <summary>
        /// Angles in radians about X, Y and Z.
        /// </summary>
        public Vector3 orientation;

        public Matrix rotation = Matrix.Identity;
        public Color color = Color.White;
        public float scale = 1f;

        [XmlIgnore]
        public Texture2D texture;

        [XmlIgnore]
        public Model model;

        [XmlIgnore]
        public InstancedModel instancedModel;

        /// <summary>
        /// The world matrix: scaled, turned about X, then Y, then Z, and moved to the position.
        /// </summary>
        public Matrix Transform
        {
            get
            {
                return Matrix.CreateScale(scale) *
                    Matrix.CreateRotationX(orientation.X) *
                    Matrix.CreateRotationY(orientation.Y) *
                    Matrix.CreateRotationZ(orientation.Z) *
                    Matrix.CreateTranslation(position);
            }
        }
    }
}
