/*
 * Runs an orbiting camera around a look-at point, placed by yaw (Angle), pitch (Elevation, clamped
 * to 10..80 degrees) and a signed distance. Each setter stores its value and then rebuilds the
 * position and the view matrix from all three. Reset builds the projection from the device
 * viewport's aspect ratio, and it also restores the default angles and the origin look-at.
 * Project, Measure and Unproject pass points between world and screen through the same view and
 * projection matrices. Location reports which of four sides the yaw puts the camera on.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Constructor {
    public sealed class Camera {
        public static readonly float MaxCameraXAngle = 80f;
        public static readonly float MinCameraXAngle = 10;

        private static readonly float DefaultDistance = 120f;

        public enum CameraLocation {
            Front, Back, Left, Right
        };

        /// <summary>
        /// These starting values are overwritten by Reset, which the constructor always calls.
        /// </summary>
        private Vector3 cameraPosition = new Vector3( 0, 0, DefaultDistance );
        private Vector3 cameraLookAt = new Vector3( 0, 0, 0 );
        private Matrix cameraViewMatrix = Matrix.Identity;
        private Matrix cameraProjectionMatrix = Matrix.Identity;

        private readonly string name;

		private GraphicsDeviceManager graphics;

        /// <summary>
        /// The distance is negative by default. At yaw 180 and pitch 10, the offset (0, 0, -120) is
        /// tilted to about (0, 20.8, -118.2) and then turned to about (0, 20.8, 118.2), which puts
        /// the camera above the origin on the +Z side.
        /// </summary>
        private float cameraDistance = -(DefaultDistance);
        private float cameraYAngle = 180;
        private float cameraXAngle = 10;
        public string Name {
            get {
                return name;
            }
        }

        /// <summary>
        /// Unproject also scales by this value, so changing it changes what screen points map to as
        /// well as where the camera sits.
        /// </summary>
        public float Distance {
            get {
                return cameraDistance;
            }
            set {
                cameraDistance = value;
                RecalculateCameraPosition();
            }
        }

        public Matrix ViewMatrix {
            get {
                return cameraViewMatrix;
            }
        }

        public Matrix ProjectionMatrix {
            get {
                return cameraProjectionMatrix;
            }
        }

        public float Angle {
            get {
                return cameraYAngle;
            }
            set {
                cameraYAngle = value;
                // Negative angles are wrapped by adding 360 once, and values of 360 or more by
                // taking 360 away once.
                NormalizeCameraAngle();
                RecalculateCameraPosition();
            }
        }

        public float Elevation {
            get {
                return cameraXAngle;
            }
            set {
                cameraXAngle = value;
                // Values outside 10..80 are clamped rather than rejected, so 95 becomes 80 before
                // the position is rebuilt.
                if (cameraXAngle > MaxCameraXAngle) {
                    cameraXAngle = MaxCameraXAngle;
                }
                if (cameraXAngle < MinCameraXAngle) {
                    cameraXAngle = MinCameraXAngle;
                }
                RecalculateCameraPosition();
            }

        }

        /// <summary>
        /// Yaw is split into 90-degree sectors centred on 0, 90, 180 and 270: for example 200 gives
        /// Front and 300 gives Right. The boundary values 45 and 135 are matched only by the Left
        /// test at the end; Angle keeps the yaw within 0..360.
        /// </summary>
        public CameraLocation Location {
            get {
                CameraLocation location = CameraLocation.Front;
                // This test runs first, so the boundary values 225 and 315 both count as Right.
                if (cameraYAngle >= 45f * 5f && cameraYAngle <= 45f * 7f) {
                    location = CameraLocation.Right;
                }
                else if ((cameraYAngle >= 0f && cameraYAngle < 45f) ||
                    (cameraYAngle > 45f * 7f && cameraYAngle < 45f * 8f)) {
                    location = CameraLocation.Back;
                }
                else if (cameraYAngle > 45f * 3f && cameraYAngle < 45f * 5f) {
                    location = CameraLocation.Front;
                }
                else if (cameraYAngle >= 45f && cameraYAngle <= 3f * 45f) {
                    location = CameraLocation.Left;
                }

                return location;
            }
        }

        /// <summary>
        /// GetCameraPosition adds LookAt as its last translation, so moving the look-at carries the
        /// camera along with it and keeps the distance and angles.
        /// </summary>
        public Vector3 LookAt {
            set {
                Vector3 translationVector = cameraLookAt - value;
                cameraLookAt = value;
                cameraPosition += translationVector;
                RecalculateCameraPosition();
            }
            get {
                return cameraLookAt;
            }
        }

        /// <summary>
        /// The distance must be stored before Reset, because Reset builds the initial position from
        /// it. The device must already exist, because Reset reads its viewport.
        /// </summary>
        public Camera( GraphicsDeviceManager graphics, string name, float distance ) {
            this.cameraDistance = distance;
            Reset(graphics);
            this.name = name;
        }

        public Camera( GraphicsDeviceManager graphics )
            : this( graphics, "DefaultCamera", -DefaultDistance ) {
        }

        private void RecalculateCameraPosition() {
            cameraPosition = GetCameraPosition( cameraDistance, cameraYAngle, cameraXAngle );
            cameraViewMatrix = Matrix.CreateLookAt( cameraPosition, cameraLookAt, Vector3.Up );
        }

        /// <summary>
        /// XNA multiplies row vectors, so the offset is pitched about X first, then turned about Y,
        /// then moved to the look-at point.
        /// </summary>
        public Vector3 GetCameraPosition( float distance, float angleY, float angleX ) {
            return Vector3.Transform( new Vector3( 0, 0, distance ),
                                      Matrix.CreateRotationX( MathHelper.ToRadians( angleX ) ) * Matrix.CreateRotationY( MathHelper.ToRadians( angleY ) ) * Matrix.CreateTranslation( LookAt ) );
        }

        private void NormalizeCameraAngle() {
            if( cameraYAngle < 0f ) {
                cameraYAngle = 360 + cameraYAngle;
            }
            if( cameraYAngle >= 360f ) {
                cameraYAngle = cameraYAngle - 360;
            }
        }

        /// <summary>
        /// The distance is kept, while the yaw, the pitch and the look-at return to their defaults.
        /// The projection uses a 45 degree field of view and near and far planes of 1 and 10000, so
        /// call this again after the viewport changes to pick up the new aspect ratio.
        /// </summary>
        internal void Reset(GraphicsDeviceManager graphics) {
            this.graphics = graphics;
            cameraPosition = new Vector3( 0, 0, cameraDistance );
            cameraLookAt = new Vector3( 0, 0, 0 );
            cameraViewMatrix = Matrix.Identity;
            cameraYAngle = 180;
            cameraXAngle = 10;

            cameraProjectionMatrix = Matrix.CreatePerspectiveFieldOfView( MathHelper.ToRadians( 45.0f ), graphics.GraphicsDevice.Viewport.AspectRatio, 1.0f, 10000.0f );

            RecalculateCameraPosition();
        }

        public Vector2 Project( Vector3 point ) {
            // An identity world matrix means the point is taken as already in world coordinates.
            Vector3 screen = graphics.GraphicsDevice.Viewport.Project(point, cameraProjectionMatrix, cameraViewMatrix, Matrix.Identity);
            return new Vector2(screen.X, screen.Y);
        }

        /// <summary>
        /// Gives the on-screen size of a width by height rectangle lying in the z = 0 plane, by
        /// projecting its far corner and the origin. The absolute value keeps the size positive
        /// whichever way the view flips the axes.
        /// </summary>
        public Vector2 Measure(float width, float height) {
            Vector2 measurement = new Vector2();
            Vector3 projectionA = new Vector3(width, height, 0f);
            Vector2 screenA = Project(projectionA);
            Vector3 projectionB = new Vector3(0f, 0f, 0f);
            measurement = screenA - Project(projectionB);
            measurement.X = Math.Abs(measurement.X);
            measurement.Y = Math.Abs(measurement.Y);
            return measurement;
        }

        /// <summary>
        /// The point is unprojected at depth 0, the near plane, and only X and Y are then
        /// multiplied by the negated distance (120 by default); Z is left unchanged.
        /// </summary>
        public Vector3 Unproject(Vector2 point) {
            Viewport viewport = graphics.GraphicsDevice.Viewport;
            Vector3 projection = viewport.Unproject(new Vector3(point, 0f), cameraProjectionMatrix, cameraViewMatrix, Matrix.Identity);
            projection.X *= -cameraDistance;
            projection.Y *= -cameraDistance;
            return projection;
        }
    }
}
