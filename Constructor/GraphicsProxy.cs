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
        /// This overload builds its own world matrix (scale, then rotation about Z, then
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
                    // Order matters: scaling before rotating keeps a non-uniform scale on the
                    // model's own axes, and translating last puts the result at the given
                    // position.
                    effect.World =
						Matrix.CreateScale(scale) *
						Matrix.CreateRotationZ(gameObject.orientation.Z) *
						Matrix.CreateTranslation(position);
                    effect.DiffuseColor = gameObject.color.ToVector3();
                    // The effects are shared, so the texture of the last object drawn is cleared
                    // or replaced as in the overload above.
                    effect.Texture = gameObject.texture;
                    effect.TextureEnabled = gameObject.texture != null;
                }
                mesh.Draw();
            }
        }

    }
}
