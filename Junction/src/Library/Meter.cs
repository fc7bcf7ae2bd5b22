using Microsoft.Xna.Framework;
using Junction.Utils;

namespace Junction.Library
{
    /// <summary>
    /// Holds a value kept within Min..Max and caches its Fraction. Every path that changes Value,
    /// Min or Max must refresh that cache.
    /// </summary>
    public class Meter
    {
        float _Value, _Min, _Max, _Fraction;

        /// <summary>
        /// Create a new Meter to represent and visualize a quantity
        /// </summary>
        public Meter(float value, float Min, float Max)
        {
            _Min = Min;
            _Max = Max;
            // Min and Max are set first so the value is clamped against them. It is written
            // directly because the setter does nothing when the value equals the current one,
            // such as the initial 0.
            _Value = MathHelper.Clamp(value, _Min, _Max);
            CalcMeta();
        }

        /// <summary>
        /// Create a new Meter to represent and visualize a quantity
        /// </summary>
        public Meter(float Min, float Max)
        {
            _Min = Min;
            _Max = Max;
            this.Value = Min;

            CalcMeta();
        }

        /// <summary>
        /// Create a new Meter to represent and visulize a quantity
        /// </summary>
        /// <param name="m"></param>
        public Meter(Meter m)
        {
            _Max = m.Max;
            _Min = m.Min;
            this.Value = m._Value;
            CalcMeta();
        }

        public float Value
        {
            get { return _Value; }
            set
            {
                if (value != _Value)
                {
                    _Value = MathHelper.Clamp(value, _Min, _Max);
                    CalcMeta();
                }
            }
        }

        /// <summary>
        /// Writes _Value directly, skipping the setter's clamp and equality check. A Fraction
        /// outside 0..1 is clamped first.
        /// </summary>
        public void SetFraction(float Fraction)
        {
            _Fraction = MathHelper.Clamp(Fraction, 0f, 1f);
            _Value = MyUtils.Lerp(_Min, _Max, _Fraction);
        }

    

        void CalcMeta()
        {
            // A zero or inverted range would divide by zero or flip the sign, so Fraction reads 0
            // then.
            if (_Max - _Min > 0)
                _Fraction = MyUtils.Fraction(_Value, _Min, _Max);
            else
                _Fraction = 0f;
        }

        public float Max
        {
            get { return _Max; }
            set
            {
                // Value is not re-clamped here, so lowering Max below Value leaves Value above Max
                // and Fraction above 1.
                if (value != _Max)
                {
                    _Max = value;
                    CalcMeta();
                }
            }
        }

        public float Min
        {
            get { return _Min; }
        }

        public bool IsLessThan(float factor)
        {
            return _Fraction < factor;
        }

        /// <summary>
        /// This is the complement of IsLessThan, so a Fraction equal to factor counts as greater.
        /// </summary>
        public bool IsGreaterThan(float factor)
        {
            return !IsLessThan(factor);
        }




        /// <summary>
        /// Randomizes the value between the Min and Max.
        /// </summary>
        /// <param name="r"></param>
        public void Randomise(System.Random r)
        {
            Value = MyUtils.Rnd(r, _Min, _Max);
        }

        /// <summary>
        /// Rescales this Meter's Min, Max and Value by the given factor
        /// </summary>
        /// <param name="factor"></param>
        public void Rescale(float factor)
        {
            // Bounds are scaled before Value so the setter clamps against the new range.
            _Min *= factor;
            _Max *= factor;
            this.Value *= factor;
            CalcMeta();
        }

        /// <summary>
        /// Get the fractional representation of the Value between Min and Max: (Value - Min)/(Max-Min)
        /// </summary>
        public float Fraction
        {
            get { return _Fraction; }
        }
    }
}
