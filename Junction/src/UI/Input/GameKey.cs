/*
 * Binds a game action to a keyboard key and a gamepad button and reads it once per frame in one of
 * three ways. Analogue2D keys give a signed axis value, with keyboard keys forcing +1 or -1.
 * Analogue keys give an unsigned magnitude from a stick axis or trigger. Push keys track down and
 * pressed state, where pressed marks the frame the input goes down; repeatable push keys also
 * report pressed at a fixed rate while held. KeyPressedEvent is raised on each pressed frame, for
 * push keys only.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Junction.UI.Input {

    // Keyboard hookup: GameKey Key, GameKey KeyAlt
    // GamePad hookup: Buttons Btn, Buttons BtnAlt


    /// <summary>
    /// A key in the game, to be used for menu functions or adjusting thrust, cam angles etc.
    /// Mix buttons and keys for keyboard/gamepad support.
    /// </summary>
    public class GameKey {

        /// <summary>
        /// A repeatable key must be held for more than 500 ms before it repeats, and then repeats
        /// each time more than 100 ms has built up.
        /// </summary>
        public const float KEYREPEAT_WAIT_TIMEOUT_MS = 500f;
        public const float KEYREPEAT_RATE_TIMEOUT_MS = 100f;

        #region Fields

        /// <summary>
        /// These hold the milliseconds held since the key went down and the milliseconds since the
        /// last repeat; both are zeroed on release.
        /// </summary>
        private float _KeyRepeatWait;
        private float _KeyRepeatRate;

        private bool _IsDown;
        /// <summary>
        /// Holds the previous frame's _IsDown and is only updated on the push path.
        /// </summary>
        private bool _OldIsDown;
        private bool _IsPressed;
        private float _AnalogueValue;

        private GameKeyTypeEnum _GameKeyType;

        /// <summary>
        /// KeyAlt is only set by the Analogue2D constructor, where it is the key that gives -1.
        /// </summary>
        private readonly Keys _Key;
        private readonly Keys _KeyAlt;

        private string _Sprite;
        private string _SpriteAlt;

        private Buttons _Btn;
        private Buttons _BtnAlt;

        /// <summary>
        /// Set from the nullable arguments of the general constructor; the analogue constructors
        /// set both to true.
        /// </summary>
        private bool _HasButton;
        private bool _HasKey;

        #endregion

        #region Events

        public delegate void KeyPressedEventHandler(object sender, EventArgs fe);
        public event KeyPressedEventHandler KeyPressedEvent;
        /// <summary>
        /// Remove any subscribers to PressedEvent.
        /// </summary>
        public void RemoveEvents() {
            // Assigning null drops every handler at once.
            KeyPressedEvent = null;
        }

        #endregion

        #region Properties

        public Keys Key { get { return _Key; } }

        public Buttons Btn { get { return _Btn; } }
        public Buttons BtnAlt { get { return _BtnAlt; } }

        public bool IsRepeatable { get { return _GameKeyType == GameKeyTypeEnum.RepeatablePush; } }
        public bool IsAnalogue2D { get { return _GameKeyType == GameKeyTypeEnum.Analogue2D; } }
        public bool IsAnalogue { get { return _GameKeyType == GameKeyTypeEnum.Analogue; } }
        public bool OldIsDown { get { return _OldIsDown; } }
        public bool IsDown { get { return _IsDown; } }
        public bool IsUp { get { return !_IsDown; } }
        public bool IsPressed { get { return _IsPressed; } }
        public float AnalogueValue { get { return _AnalogueValue; } }
        public string Sprite { get { return _Sprite; } set { _Sprite = value; } }
        public string SpriteAlt { get { return _SpriteAlt; } set { _SpriteAlt = value; } }
        public bool HasButton { get { return _HasButton; } }
        public bool HasKey { get { return _HasKey; } }
        public Keys KeyAlt { get { return _KeyAlt; } }
        #endregion

        #region Key State

        /// <summary>
        /// Without a bound button, the button counts as not down here and as up in IsButtonUp, so a
        /// keyboard-only key is judged by its key alone.
        /// </summary>
        private bool IsButtonDown(ref GamePadState gps) {
            return HasButton ? gps.IsButtonDown(_Btn) : false;
        }
        private bool IsButtonUp(ref GamePadState gps) {
            return HasButton ? gps.IsButtonUp(_Btn) : true;
        }

        private bool IsKeyDown(ref KeyboardState kbs) {
            return HasKey ? kbs.IsKeyDown(_Key) : false;
        }
        private bool IsKeyUp(ref KeyboardState kbs) {
            return HasKey ? kbs.IsKeyUp(_Key) : false;
        }

        /// <summary>
        /// The input is down if either the key or the bound button is down, and up only when both
        /// are up.
        /// </summary>
        private bool IsInputDown(ref KeyboardState kbs, ref GamePadState gps) {
            return kbs.IsKeyDown(_Key) || IsButtonDown(ref gps);
        }

        private bool IsInputUp(ref KeyboardState kbs, ref GamePadState gps) {
            return kbs.IsKeyUp(_Key) && IsButtonUp(ref gps);
        }


        #endregion

        #region Enums

        public enum GameKeyTypeEnum {
            Analogue2D,
            Analogue,
            RepeatablePush,
            Push
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Key of the given type, with an optional keyboard key and an optional button.
        /// </summary>
        public GameKey(Keys? Key, Buttons? Btn, GameKeyTypeEnum GameKeyType) {
            if (Key.HasValue) { _Key = Key.Value; _HasKey = true; } else { _HasKey = false; }
            if (Btn.HasValue) { _Btn = Btn.Value; _HasButton = true; } else { _HasButton = false; }
            _GameKeyType = GameKeyType;
        }
        /// <summary>
        /// Full Anaogue key - axis up and axis down - like a gamepad thumbstick.
        /// </summary>
        public GameKey(Keys KeyUp, Keys KeyDown, Buttons Btn, Buttons BtnAlt) {
            _Key = KeyUp;
            _KeyAlt = KeyDown;
            _Btn = Btn;
            _BtnAlt = BtnAlt;

            _HasButton = true;
            _HasKey = true;


            _GameKeyType = GameKeyTypeEnum.Analogue2D;
        }
        /// <summary>
        /// 1D Analogue key, with value between zero and 1.
        /// </summary>
        public GameKey(Keys KeyUp, Buttons Btn) {
            _Key = KeyUp;
            _Btn = Btn;
            _HasButton = true;
            _HasKey = true;

            _GameKeyType = GameKeyTypeEnum.Analogue;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Update this GameKey once per frame
        /// </summary>
        public void Update(GameTime gameTime, ref KeyboardState kbs, ref GamePadState gps, ref KeyboardState oldkbs, ref GamePadState oldgps, ref Vector2 ThumbstickLeft, ref Vector2 ThumbstickRight, ref float TriggerLeft, ref float TriggerRight) {

            // Analogue keys return early, so IsDown, IsPressed and KeyPressedEvent never change
            // for them. The keyboard wins over the stick, and KeyUp is checked first, so holding
            // both keys gives 1. Releasing both falls through to the stick; for example,
            // LeftThumbstickDown with the stick Y at -0.6 gives 0.6.
            if (IsAnalogue2D) {
                if (kbs.IsKeyDown(Key)) {
                    _AnalogueValue = 1;
                    return;
                } else if (kbs.IsKeyDown(KeyAlt)) {
                    _AnalogueValue = -1;
                    return;
                }
                // Down and Left bindings negate the axis, so pushing toward the binding gives a
                // positive value. A button that is not a stick direction gives 0.
                switch (_Btn) {
                    case Buttons.LeftThumbstickUp:
                        _AnalogueValue = ThumbstickLeft.Y;
                        break;
                    case Buttons.LeftThumbstickDown:
                        _AnalogueValue = -ThumbstickLeft.Y;
                        break;
                    case Buttons.LeftThumbstickLeft:
                        _AnalogueValue = -ThumbstickLeft.X;
                        break;
                    case Buttons.LeftThumbstickRight:
                        _AnalogueValue = ThumbstickLeft.X;
                        break;
                    case Buttons.RightThumbstickUp:
                        _AnalogueValue = ThumbstickRight.Y;
                        break;
                    case Buttons.RightThumbstickDown:
                        _AnalogueValue = -ThumbstickRight.Y;
                        break;
                    case Buttons.RightThumbstickLeft:
                        _AnalogueValue = -ThumbstickRight.X;
                        break;
                    case Buttons.RightThumbstickRight:
                        _AnalogueValue = ThumbstickRight.X;
                        break;
                    default:
                        _AnalogueValue = 0;
                        break;
                }
                return;
            }

            if (IsAnalogue) {
                if (kbs.IsKeyDown(Key)) {
                    _AnalogueValue = 1;
                    return;
                }
                // Both directions of an axis read the same axis, so the binding picks the axis but
                // not the sign.
                switch (_Btn) {
                    case Buttons.LeftThumbstickDown:
                    case Buttons.LeftThumbstickUp:
                        _AnalogueValue = ThumbstickLeft.Y;
                        break;
                    case Buttons.LeftThumbstickLeft:
                    case Buttons.LeftThumbstickRight:
                        _AnalogueValue = ThumbstickLeft.X;
                        break;
                    case Buttons.RightThumbstickDown:
                    case Buttons.RightThumbstickUp:
                        _AnalogueValue = ThumbstickRight.Y;
                        break;
                    case Buttons.RightThumbstickLeft:
                    case Buttons.RightThumbstickRight:
                        _AnalogueValue = ThumbstickRight.X;
                        break;
                    case Buttons.LeftTrigger:
                        _AnalogueValue = TriggerLeft;
                        break;
                    case Buttons.RightTrigger:
                        _AnalogueValue = TriggerRight;
                        break;
                    default:
                        // A key with no stick or trigger reads 0 once released.
                        _AnalogueValue = 0;
                        break;
                }
                // Taking the magnitude keeps the value in 0..1 whichever way the stick is pushed;
                // for example, X at -0.4 gives 0.4.
                _AnalogueValue = Math.Abs(_AnalogueValue);
                return;
            }

            // Normal key states
            _OldIsDown = _IsDown;
            _IsDown = IsInputDown(ref kbs, ref gps);
            // The press edge compares against the previous frame's input states passed in, not
            // against _OldIsDown.
            _IsPressed = _IsDown && !IsInputDown(ref oldkbs, ref oldgps);
            
            // With 16 ms frames, the hold time passes 500 ms on the 32nd frame and the repeat
            // timer starts there. It passes 100 ms on the 38th frame, about 608 ms after the
            // press, and after that a repeat comes every 7 frames.
            if (IsRepeatable) {
                if (_IsDown) {
                    _KeyRepeatWait += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (_KeyRepeatWait > KEYREPEAT_WAIT_TIMEOUT_MS) {
                        _KeyRepeatRate += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                        if (_KeyRepeatRate > KEYREPEAT_RATE_TIMEOUT_MS) {
                            _KeyRepeatRate = 0;
                            _IsPressed = true;
                        }
                    }
                } else {
                    // Release zeroes both timers so that the next hold waits the full delay again.
                    _KeyRepeatWait = 0;
                    _KeyRepeatRate = 0;
                }

                // The event fires on the first press and on every repeat.
                if (IsPressed && KeyPressedEvent != null) {
                    KeyPressedEvent(this, new EventArgs());
                }
            } else {
                // Non-repeatable keys fire only on the frame the input goes down.
                if (IsPressed && KeyPressedEvent != null) {
                    KeyPressedEvent(this, new EventArgs());
                }
            }
        }

        #endregion
    }
}
