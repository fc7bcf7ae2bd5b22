/*
 * Holds a perspective camera's position, target and up vector and turns them into view,
 * projection, combined view-projection, inverse view and a bounding frustum. SetProjection
 * rebuilds the projection immediately. The view-dependent matrices are rebuilt only by Update, so
 * setting Position, LookAt or Up takes effect at the next Update. While its Shaker is active,
 * Update offsets the look-at target by the shaker's current offset and steps the shaker forward.
 */
using Microsoft.Xna.Framework;

namespace Junction.Utils
{
	public class Camera
	{
        public Matrix ViewProjectionMatrix
        {
            get
            {
                return _ViewProjectionMatrix;
            }
        }

        public Matrix ViewInverse
        {
            get
            {
                return _ViewInverse;
            }
        }

        public Matrix Projection
        {
            get
            {
                return _ProjectionMatrix;
            }
        }

        public Matrix View
        {
            get
            {
                return _ViewMatrix;
            }
        }

        public Vector3 Position
        {
            get
            {
                return _Position;
            }
            set
            {
                _Position = value;
            }
        }

        public Vector3 LookAt
        {
            get
            {
                return _LookAt;
            }
            set
            {
                _LookAt = value;
            }
        }

        public Vector3 Up
        {
            get
            {
                return _Up;
            }
            set
            {
                _Up = value;
            }
        }

        public BoundingFrustum CameraBoundingFrustrum
        {
            get
            {
                return _CameraBoundingFrustrum;
            }
        }


        private ShakeEnvelope _Shaker = new ShakeEnvelope(0f, 0f);
        private float _NearPlane = 0.001f;
        private float _FarPlane = 10000f;
        private float _ViewAngle = MathHelper.PiOver4;
        private float _AspectRatio = MathHelper.PiOver4;
        private Matrix _ViewProjectionMatrix = Matrix.Identity;
        private Matrix _ViewInverse = Matrix.Identity;
        private Matrix _ProjectionMatrix = Matrix.Identity;
        private Matrix _ViewMatrix = Matrix.Identity;
        private Vector3 _Position = Vector3.Zero;
        private Vector3 _LookAtShake = Vector3.Zero;
        private Vector3 _LookAt = Vector3.Zero;
        private Vector3 _Up = Vector3.Up;
        /// <summary>
        /// Reassigning its Matrix in Update recomputes the frustum planes, so this one object stays
        /// current for culling.
        /// </summary>
        private BoundingFrustum _CameraBoundingFrustrum = new BoundingFrustum(Matrix.Identity);

        public Camera(float ViewAngle, float AspectRatio, float NearPlane, float FarPlane)
        {
            this.SetProjection(ViewAngle, AspectRatio, NearPlane, FarPlane);
        }
        
        /// <summary>
        /// ViewAngle is in radians; XNA's CreatePerspectiveFieldOfView throws unless it lies
        /// between 0 and π and 0 &lt; NearPlane &lt; FarPlane.
        /// </summary>
        public void SetProjection(float ViewAngle, float AspectRatio, float NearPlane, float FarPlane)
        {

            _ViewAngle = ViewAngle; _AspectRatio = AspectRatio; _NearPlane = NearPlane; _FarPlane = FarPlane;

            _ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                ViewAngle,
                AspectRatio,
                _NearPlane,
                _FarPlane);
                
        }

        public void Update(GameTime gameTime)
        {
            Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);
        }
        public void Update(TimeController MyGameTime)
        {
            Update(MyGameTime.ElapsedMS);
        }
        public virtual void Update(float ElapsedMS)
        {
            // Shaker is read on every Update, so it must not be set to null.
            if (this.Shaker.IsActive)
            {
                this._LookAtShake = this._LookAt + this.Shaker.ShakeOffset;
                // The view is built before the shaker steps, so each frame uses the offset left by
                // the previous frame's step.
                Matrix.CreateLookAt(ref this._Position, ref this._LookAtShake, ref this._Up, out this._ViewMatrix);
                this.Shaker.Update(ElapsedMS);
            }
            else
            {
                Matrix.CreateLookAt(ref this._Position, ref this._LookAt, ref this._Up, out this._ViewMatrix);
            }
            // XNA uses row vectors, so view comes before projection in the product.
            this._ViewProjectionMatrix = this._ViewMatrix * this._ProjectionMatrix;
            // The inverse view is the camera's world transform, and its translation row is the
            // camera position.
            Matrix.Invert(ref this._ViewMatrix, out this._ViewInverse);
            this._CameraBoundingFrustrum.Matrix = this._ViewProjectionMatrix;
        }

        public ShakeEnvelope Shaker
        {
            get { return _Shaker; }
            set { _Shaker = value; }
        }

        /// <summary>
        /// Camera Angle, radians
        /// </summary>
        public float ViewAngle
        {
            get { return _ViewAngle; }
        }

        public float AspectRatio
        {
            get { return _AspectRatio; }
        }

    }
}
