/*
 * Tests input bindings and the camera frame by frame. GameKeyTests runs a GameKey through a
 * hand-made game loop. Frame passes the current and previous keyboard and pad states, plus stick
 * and trigger values, and then stores the current states as the previous ones. Each test's
 * sequence of Frame calls is therefore the timeline the key sees. Push, repeatable-push and
 * analogue bindings are checked for press edges, repeat timing and the values read from keys,
 * sticks and triggers. CameraTests checks that Camera rebuilds its view, projection, inverse and
 * frustum on Update, and that an active shaker moves the view until it runs out.
 */
using System;
using Junction.UI.Input;
using Junction.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Junction.Tests.Engine
{
    public class GameKeyTests
    {
        /// <summary>
        /// Starts as a default KeyboardState with no keys held, so the first Frame of a test is
        /// seen as a fresh press rather than a hold.
        /// </summary>
        KeyboardState _OldKeys;
        GamePadState _OldPad = GamePadState.Default;

        /// <summary>
        /// Runs one frame of the given length, as a game loop would, keeping last frame's states.
        /// </summary>
        void Frame(GameKey key, double ms, KeyboardState keys, GamePadState pad, Vector2 left = default(Vector2), Vector2 right = default(Vector2), float triggerLeft = 0, float triggerRight = 0)
        {
            // Only the elapsed time is set and total time stays at zero, so every frame length a
            // test chooses arrives through the elapsed game time.
            GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms));
            key.Update(time, ref keys, ref pad, ref _OldKeys, ref _OldPad, ref left, ref right, ref triggerLeft, ref triggerRight);
            // Copying the states after Update makes this frame the previous one for the next call.
            // Assigning them before Update would pass identical old and new states, and no press
            // edge could be seen.
            _OldKeys = keys;
            _OldPad = pad;
        }

        /// <summary>
        /// Builds a pad state with only the given buttons held and the sticks, triggers and D-pad
        /// at rest.
        /// </summary>
        static GamePadState Pad(Buttons buttons)
        {
            return new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(buttons), new GamePadDPad());
        }

        [Fact]
        public void PushKey_PressesOnceAndRemembersTheLastFrame()
        {
            // The key is bound to Space and pad button A. IsPressed is expected only on the frame
            // the binding goes down, and OldIsDown echoes the previous frame's IsDown.
            GameKey fire = new GameKey(Keys.Space, Buttons.A, GameKey.GameKeyTypeEnum.Push);
            int presses = 0;
            fire.KeyPressedEvent += (s, e) => presses++;

            Frame(fire, 16, new KeyboardState(Keys.Space), GamePadState.Default);
            Assert.True(fire.IsDown && fire.IsPressed && !fire.OldIsDown);
            Frame(fire, 16, new KeyboardState(Keys.Space), GamePadState.Default);
            Assert.True(fire.IsDown && !fire.IsPressed && fire.OldIsDown);
            // Releasing gives IsUp while OldIsDown still remembers the held frame. One more
            // released frame clears it, and the two held frames have raised KeyPressedEvent only
            // once.
            Frame(fire, 16, new KeyboardState(), GamePadState.Default);
            Assert.True(fire.IsUp && fire.OldIsDown);
            Frame(fire, 16, new KeyboardState(), GamePadState.Default);
            Assert.False(fire.OldIsDown);
            Assert.Equal(1, presses);

            // Pad button A alone presses the same key, which raises the second event.
            Frame(fire, 16, new KeyboardState(), Pad(Buttons.A));
            Assert.True(fire.IsPressed);
            Assert.Equal(2, presses);

            // RemoveEvents detaches the counting handler, so the release-then-press that follows
            // leaves the count at 2.
            fire.RemoveEvents();
            Frame(fire, 16, new KeyboardState(), GamePadState.Default);
            Frame(fire, 16, new KeyboardState(Keys.Space), GamePadState.Default);
            Assert.Equal(2, presses);

            // With a null keyboard binding HasKey is false, and holding Space does not put the key
            // down.
            GameKey padOnly = new GameKey(null, Buttons.B, GameKey.GameKeyTypeEnum.Push);
            Assert.False(padOnly.HasKey);
            Frame(padOnly, 16, new KeyboardState(Keys.Space), GamePadState.Default);
            Assert.False(padOnly.IsDown);
        }

        [Fact]
        public void RepeatableKey_RepeatsAfterTheWait()
        {
            GameKey up = new GameKey(Keys.Up, null, GameKey.GameKeyTypeEnum.RepeatablePush);
            int presses = 0;
            up.KeyPressedEvent += (s, e) => presses++;
            // 100 ms frames: the press, then the wait passes on frame 6 and repeats follow every
            // second frame.
            for (int i = 1; i <= 9; i++)
            {
                Frame(up, 100, new KeyboardState(Keys.Up), GamePadState.Default);
                Assert.Equal(i == 1 || i == 7 || i == 9, up.IsPressed);
            }
            Assert.Equal(3, presses);

            // Releasing restarts the wait.
            Frame(up, 100, new KeyboardState(), GamePadState.Default);
            // The released frame restarts the timing, so six held frames give only the initial
            // press. The first repeat would need a seventh frame, and the count rises from 3 to 4.
            for (int i = 1; i <= 6; i++)
            {
                Frame(up, 100, new KeyboardState(Keys.Up), GamePadState.Default);
            }
            Assert.Equal(4, presses);
        }

        [Fact]
        public void RepeatableKey_EachHoldTimesItsRepeatsAlike()
        {
            GameKey up = new GameKey(Keys.Up, null, GameKey.GameKeyTypeEnum.RepeatablePush);
            // A first hold of 6 frames ends before its first repeat; the second repeats on frame 7.
            foreach (int frames in new[] { 6, 7 })
            {
                for (int i = 1; i <= frames; i++)
                {
                    // Both holds are checked against the same frame-7 pattern, so the six frames
                    // of the first hold must not shorten the second hold's wait.
                    Frame(up, 100, new KeyboardState(Keys.Up), GamePadState.Default);
                    Assert.Equal(i == 1 || i == 7, up.IsPressed);
                }
                // The released frame between the two holds is what restarts the wait.
                Frame(up, 100, new KeyboardState(), GamePadState.Default);
            }
        }

        [Fact]
        public void AnalogueKeys_ReadKeysSticksAndTriggers()
        {
            // Two keys and two stick directions make a two-way analogue binding: Up reads +1 and
            // Down reads -1.
            GameKey pitch = new GameKey(Keys.Up, Keys.Down, Buttons.LeftThumbstickUp, Buttons.LeftThumbstickDown);
            Assert.True(pitch.IsAnalogue2D);
            Frame(pitch, 16, new KeyboardState(Keys.Up), GamePadState.Default);
            Assert.Equal(1f, pitch.AnalogueValue);
            Frame(pitch, 16, new KeyboardState(Keys.Down), GamePadState.Default);
            Assert.Equal(-1f, pitch.AnalogueValue);
            // With the left stick at (0.2, -0.6), the up/down binding reads only the Y component,
            // and stick input leaves IsDown false.
            Frame(pitch, 16, new KeyboardState(), GamePadState.Default, new Vector2(0.2f, -0.6f));
            Assert.Equal(-0.6f, pitch.AnalogueValue);
            Assert.False(pitch.IsDown);

            // Pushing away from a Left binding reads negative, as its second key does.
            GameKey yaw = new GameKey(Keys.Left, Keys.Right, Buttons.RightThumbstickLeft, Buttons.RightThumbstickRight);
            Frame(yaw, 16, new KeyboardState(), GamePadState.Default, Vector2.Zero, new Vector2(0.5f, 0));
            Assert.Equal(-0.5f, yaw.AnalogueValue);

            // One key with a trigger makes a one-way analogue binding. The trigger's 0.3 passes
            // straight through, and the key gives the full 1.
            GameKey thrust = new GameKey(Keys.W, Buttons.RightTrigger);
            Assert.True(thrust.IsAnalogue);
            Frame(thrust, 16, new KeyboardState(), GamePadState.Default, triggerRight: 0.3f);
            Assert.Equal(0.3f, thrust.AnalogueValue);
            Frame(thrust, 16, new KeyboardState(Keys.W), GamePadState.Default);
            Assert.Equal(1f, thrust.AnalogueValue);

            // Bound to the downward stick direction, a Y of -0.6 reads as +0.6, so pushing the
            // bound way counts as positive.
            GameKey dive = new GameKey(Keys.S, Buttons.LeftThumbstickDown);
            Frame(dive, 16, new KeyboardState(), GamePadState.Default, new Vector2(0, -0.6f));
            Assert.Equal(0.6f, dive.AnalogueValue);

            // A key-only analogue binding reads 0 on the frame after release rather than keeping
            // the last value.
            GameKey keyOnly = new GameKey(Keys.E, null, GameKey.GameKeyTypeEnum.Analogue);
            Frame(keyOnly, 16, new KeyboardState(Keys.E), GamePadState.Default);
            Frame(keyOnly, 16, new KeyboardState(), GamePadState.Default);
            Assert.Equal(0f, keyOnly.AnalogueValue);
        }
    }

    public class CameraTests
    {
        [Fact]
        public void Update_BuildsViewInverseAndFrustum()
        {
            Camera camera = new Camera(MathHelper.PiOver4, 4f / 3f, 0.1f, 100);
            camera.Position = new Vector3(0, 0, 10);
            camera.LookAt = Vector3.Zero;
            // Setting Position and LookAt leaves View at identity, because the matrices are
            // rebuilt only by Update.
            Assert.Equal(Matrix.Identity, camera.View);
            camera.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)));

            // After Update, View is a look-at with Vector3.Up as its up vector, and
            // ViewProjectionMatrix is View times Projection in that order.
            Assert.Equal(Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up), camera.View);
            Assert.Equal(Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 4f / 3f, 0.1f, 100), camera.Projection);
            Assert.Equal(camera.View * camera.Projection, camera.ViewProjectionMatrix);
            // The inverse view's translation is back at the camera position (0, 0, 10).
            Near.Equal(new Vector3(0, 0, 10), camera.ViewInverse.Translation);
            // The origin is 10 units ahead and inside the frustum, and (0, 0, 20) is behind the
            // camera. The point (0, 0, -95) is 105 units away, beyond the far plane of 100.
            Assert.Equal(ContainmentType.Contains, camera.CameraBoundingFrustrum.Contains(Vector3.Zero));
            Assert.Equal(ContainmentType.Disjoint, camera.CameraBoundingFrustrum.Contains(new Vector3(0, 0, 20)));
            Assert.Equal(ContainmentType.Disjoint, camera.CameraBoundingFrustrum.Contains(new Vector3(0, 0, -95)));

            // SetProjection takes the same four values as the constructor. With the far plane at
            // 200, the point 105 units away falls inside after the next Update, which here takes a
            // TimeController.
            camera.SetProjection(MathHelper.PiOver2, 1, 1, 200);
            camera.Update(new TimeController());
            Assert.Equal(MathHelper.PiOver2, camera.ViewAngle);
            Assert.Equal(1f, camera.AspectRatio);
            Assert.Equal(ContainmentType.Contains, camera.CameraBoundingFrustrum.Contains(new Vector3(0, 0, -95)));
        }

        [Fact]
        public void Shaker_MovesTheViewUntilItEnds()
        {
            Camera camera = new Camera(MathHelper.PiOver4, 1, 0.1f, 100) { Position = new Vector3(0, 0, 10) };
            Matrix still = Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up);
            // Starts a 100 ms shake with magnitude 20, then steps the camera in 10 ms frames.
            camera.Shaker.Reset(100, 20);
            camera.Update(10);
            camera.Update(10);
            // Two frames in, the view differs from the still look-at, yet the inverse's
            // translation still matches Position.
            Assert.NotEqual(still, camera.View);
            Near.Equal(camera.Position, camera.ViewInverse.Translation);
            // Ten more 10 ms frames bring the total to 120 ms, past the 100 ms shake, so the
            // shaker goes inactive.
            for (int i = 0; i < 10; i++)
            {
                camera.Update(10);
            }
            Assert.False(camera.Shaker.IsActive);
            // One more Update after the shake ends gives exactly the still view, with no offset
            // left.
            camera.Update(10);
            Assert.Equal(still, camera.View);
        }
    }
}
