/*
 * Stores a float reduced modulo a maximum set at construction, so repeated increments cycle back
 * toward zero.
 */
namespace Junction.Library.Library
{
    /// <summary>
    /// Nice for performing one-way cycles
    /// </summary>
    public struct WrappedFloat
    {
        private float _Max;
        private float _Value;
        public float Value
        {
            get
            {
                return _Value;
            }
            set
            {
                if (_Value == value)
                {
                    return;
                }
                // C# float % keeps the dividend's sign: with Max 360, setting 370 stores 10 and
                // setting 360 stores 0, but setting -10 stores -10, so only values counting upward
                // wrap into [0, Max).
                _Value = value % _Max;
            }
        }
        public WrappedFloat(float Max)
        {
            _Max = Max;
            _Value = 0f;
        }
    }
}
