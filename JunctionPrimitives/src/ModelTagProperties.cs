/*
 * Plain data holders with get/set properties and no logic. ModelTagPropertyExhaust pairs an
 * emitter position with one of three colour types, and ModelTagProperties groups a face count, a
 * bounding box and sphere, size and scale values, a CollisionBVHOOBB tree, exhaust emitters and a
 * plume size.
 */
using Microsoft.Xna.Framework;

namespace Junction.Primitives
{
    public class ModelTagPropertyExhaust
    {
        #region 'constructors'
        public enum ExhaustColorType
        {
            Yellow, Blue, Green
        }
        /// <summary>
        /// Leaves Emitter at Vector3.Zero and ColorType at Yellow, the enum's zero value.
        /// </summary>
        public ModelTagPropertyExhaust()
        {
        }
        public ModelTagPropertyExhaust(Vector3 Emitter, ExhaustColorType ColorType)
        {
            _Emitter = Emitter;
            _ColorType = ColorType;
        }
        #endregion

        #region 'fields'
        private Vector3 _Emitter;
        public Vector3 Emitter
        {
            get { return _Emitter; }
            set { _Emitter = value; }
        }

        private ExhaustColorType _ColorType;
        public ExhaustColorType ColorType
        {
            get { return _ColorType; }
            set { _ColorType = value; }
        }
        #endregion
    }

	public class ModelTagProperties
	{
		#region 'constructors'
		/// <summary>
		/// Every field keeps its default: numbers are zero, the box and sphere are empty, and CNd
		/// and ExhaustEmitters are null until set.
		/// </summary>
		public ModelTagProperties()
		{
		}
		#endregion

		#region 'fields'
		private int _Faces;
		public int Faces
		{
			get { return _Faces; }
			set { _Faces = value; }
		}
		private BoundingBox _BoundingBox;
		public BoundingBox BoundingBox
		{
			get { return _BoundingBox; }
			set { _BoundingBox = value; }
		}
		private BoundingSphere _BoundingSphere;
		public BoundingSphere BoundingSphere
		{
			get { return _BoundingSphere; }
			set { _BoundingSphere = value; }
		}
		private float _AbsTargetSize;
		public float AbsTargetSize
		{
			get { return _AbsTargetSize; }
			set { _AbsTargetSize = value; }
		}
		private float _ScaleFactor;
		public float ScaleFactor
		{
			get { return _ScaleFactor; }
			set { _ScaleFactor = value; }
		}
		/// <summary>
		/// The tree is stored as given; nothing here transforms or copies it.
		/// </summary>
		private CollisionBVHOOBB _CNd;
		public CollisionBVHOOBB CNd
		{
			get { return _CNd; }
			set { _CNd = value; }
		}
        private ModelTagPropertyExhaust[] _ExhaustEmitters;
        public ModelTagPropertyExhaust[] ExhaustEmitters
        {
            get { return _ExhaustEmitters; }
            set { _ExhaustEmitters = value; }
        }
        private float _ExhaustPlumeSize;
        public float ExhaustPlumeSize
        {
            get { return _ExhaustPlumeSize; }
            set { _ExhaustPlumeSize = value; }
        }
		#endregion
	}
}
