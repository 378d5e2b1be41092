using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

namespace Constructor
{
    public sealed class GraphicsProxy
    {
        public static void DrawGameObject(GameObject gameObject, Matrix cameraViewMatrix, Matrix cameraProjectionMatrix) {
            DrawGameObject(gameObject, gameObject.position, cameraViewMatrix, cameraProjectionMatrix);
        }

        /// <summary>
        /// The position argument is not used here; the world matrix always comes from the object's
        /// Transform.
        /// </summary>
        public static void DrawGameObject(GameObject gameObject, Vector3 position, Matrix cameraViewMatrix, Matrix cameraProjectionMatrix) {
            Model model = gameObject.model;

            foreach (ModelMesh mesh in model.Meshes)
            {
                // Every effect is reset on each call because a loaded model's effects are shared,
                // and leftover texture or colour state from the last object drawn would otherwise
                // carry over.
                foreach (BasicEffect effect in mesh.Effects) {
                    effect.EnableDefaultLighting();
                    effect.PreferPerPixelLighting = true;
                    effect.World = gameObject.Transform;
                    effect.Projection = cameraProjectionMatrix;
                    effect.View = cameraViewMatrix;
                    effect.DiffuseColor = gameObject.color.ToVector3();
                    if (gameObject.texture != null) {
                        effect.Texture = gameObject.texture;
                        effect.TextureEnabled = true;
                    }
                    else {
                        effect.TextureEnabled = false;
                        effect.Texture = null;
                    }
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// This overload builds its own world matrix (rotation about Z, then scale, then
        /// translation) and leaves the projection as it is on the effects.
        /// </summary>
        public static void DrawGameObject(GameObject gameObject, Vector3 position, Vector3 scale, Matrix cameraViewMatrix) {

            Model model = gameObject.model;
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.PreferPerPixelLighting = true;
                    effect.View = cameraViewMatrix;
                    // Order matters: rotating before scaling keeps a non-uniform scale on the
                    // model's own axes, and translating last puts the result at the given
                    // position.
                    effect.World =
						Matrix.CreateRotationZ(gameObject.orientation.Z) *
						Matrix.CreateScale(scale) *
						Matrix.CreateTranslation(position);
                    effect.DiffuseColor = gameObject.color.ToVector3();
                }
                mesh.Draw();
            }
        }

    }
}
