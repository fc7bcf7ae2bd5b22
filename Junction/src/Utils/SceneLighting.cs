/*
 * Holds one scene light's position, colour and ambient level together with shine and
 * specular-power settings, plus the ranges and defaults for them. The five-argument constructor
 * clamps its inputs to those ranges. The default constructor uses the defaults directly, and the
 * property setters store whatever they are given.
 */
using Microsoft.Xna.Framework;

namespace Junction.Utils
{
    public class SceneLighting
    {
        public const float MIN_AMBIENT = 0.1f;
        public const float MIN_SHINE = 0.0f;
        public const float MIN_SPECULAR = 0.0f;
        public const float MAX_AMBIENT = 1.0f;
        public const float MAX_SHINE = 1.0f;
        public const float MAX_SPECULAR = 130.0f;
        public const float DEFAULT_AMBIENT = 0.65f;
        public const float DEFAULT_SHINE = 0.5f;
        public const float DEFAULT_SPECULAR = 60.0f;
        private Vector3 _SceneLightPosition;
        private Vector4 _SceneLightColor;
        /// <summary>
        /// Ambient is stored as a grey Vector4: the scalar in all three colour channels and 1 in
        /// alpha.
        /// </summary>
        private Vector4 _SceneLightAmbient;
        public Vector3 SceneLightPosition
        {
            get { return _SceneLightPosition; }
            set { _SceneLightPosition = value; }
        }
        public Vector4 SceneLightColor
        {
            get { return _SceneLightColor; }
            set { _SceneLightColor = value; }
        }
        public Vector4 SceneLightAmbient
        {
            get { return _SceneLightAmbient; }
            set { _SceneLightAmbient = value; }
        }
        public float SpecularPower
        {
            get { return _SpecularPower; }
            // can be between 0 and 130
            set { _SpecularPower = value; }
        }
        public float Shine
        {
            get { return _Shine; }
            set { _Shine = value; }
        }

        private float _SpecularPower = DEFAULT_SPECULAR;
        private float _Shine = DEFAULT_SHINE;

        /// <summary>
        /// Used by the parameterless and three-argument constructors.
        /// </summary>
        private static readonly Vector3 DEFAULT_LIGHT_POS = new Vector3(-150.4427f, 600f, -785.7271f);

        public SceneLighting()
        {
            _SceneLightPosition = DEFAULT_LIGHT_POS;
            _SceneLightColor = new Vector4(1,1,1,1);
            _SceneLightAmbient = new Vector4((DEFAULT_AMBIENT) * Vector3.One, 1f);
            _Shine = DEFAULT_SHINE;
            _SpecularPower = DEFAULT_SPECULAR;
        }

        /// <summary>
        /// Delegates with the default position and white light, so these values are clamped too.
        /// </summary>
        public SceneLighting(float Ambient, float Shine, float Specular)
            : this(DEFAULT_LIGHT_POS, Vector3.One, Ambient, Shine, Specular)
        {
        }


        public SceneLighting(Vector3 Position, Vector3 Color, float Ambient, float Shine, float Specular)
        {
            _SceneLightPosition = Position;
            _SceneLightColor = new Vector4(Color, 1F);
            // Clamping replaces out-of-range values with the nearest bound: Ambient 0.05 becomes
            // 0.1 and is stored as (0.1, 0.1, 0.1, 1), and Specular 200 becomes 130.
            Ambient = MathHelper.Clamp(Ambient, MIN_AMBIENT, MAX_AMBIENT);
            Shine = MathHelper.Clamp(Shine, MIN_SHINE, MAX_SHINE);
            Specular = MathHelper.Clamp(Specular, MIN_SPECULAR, MAX_SPECULAR);
            _SceneLightAmbient = new Vector4((Ambient) * Vector3.One, 1f);
            _Shine = Shine;
            _SpecularPower = Specular;
        }


        public void Update(Vector3 lightDir0, Vector3 lightDir1)
        {
        }
    }
}
