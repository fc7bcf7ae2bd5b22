/*
 * Checks the timer and envelope types through their shared members: Update with milliseconds, a
 * GameTime or a TimeController, Fraction, IsActive and the Elapsed event. Each test advances time
 * in fixed steps and then checks the fraction, the active phase or a derived value such as alpha,
 * shake offset, pitch or volume. MultiPartEnvelope reports its fraction within the current part,
 * and Part4Envelope maps wait, fade-in, sustain and fade-out to an alpha. ShakeEnvelope keeps its
 * offset within a bound that shrinks as the shake ends. TimeController is checked separately for
 * time scaling, resets and its ten-second flash cycle.
 */
using System;
using Junction.Audio;
using Junction.Library;
using Junction.Library.Intefaces;
using Junction.Utils;
using Microsoft.Xna.Framework;
using Xunit;

namespace Junction.Tests.Engine
{
    public class EnvelopeTests
    {
        [Fact]
        public void MultiPartEnvelope_StepsThroughItsPartsAndRaisesElapsed()
        {
            // The parts are 100, 50 and 200 ms, so TotalMS and Duration both give the sum, 350.
            ITimer timer = new MultiPartEnvelope(new float[] { 100, 50, 200 });
            int elapsed = 0;
            timer.Elapsed += () => elapsed++;
            Assert.Equal(350f, timer.TotalMS);
            Assert.Equal(350f, timer.Duration);

            timer.Update(50);
            // Fraction is measured within the current part, so 50 of 100 ms is 0.5.
            Assert.Equal(0.5f, timer.Fraction, 4);
            // At 120 ms the envelope is 20 ms into the 50 ms second part, giving 0.4. At 320 ms it
            // is 170 ms into the 200 ms third part, giving 0.85, and Elapsed has not yet fired.
            timer.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(70)));
            Assert.Equal(1, ((MultiPartEnvelope)timer).PartIdx);
            Assert.Equal(0.4f, timer.Fraction, 4);
            timer.Update(200);
            Assert.Equal(0.85f, timer.Fraction, 4);
            Assert.Equal(0, elapsed);

            // At 420 ms the last part is passed: Elapsed fires once, the envelope stops and
            // Fraction stays at 1.
            timer.Update(100);
            Assert.Equal(1, elapsed);
            Assert.False(timer.IsActive);
            Assert.Equal(1f, timer.Fraction);
            // ElapsedMS keeps the 420 ms reached, and a further Update neither adds time nor
            // raises Elapsed again.
            timer.Update(100);
            Assert.Equal(420f, timer.ElapsedMS);
            Assert.Equal(1, elapsed);
        }

        [Fact]
        public void MultiPartEnvelope_LoopsAndStartsInactiveWithNoTime()
        {
            MultiPartEnvelope looped = new MultiPartEnvelope(new float[] { 100 }) { IsLooped = true };
            int elapsed = 0;
            looped.Elapsed += () => elapsed++;
            // A looped single 100 ms part overruns by 50 ms. Elapsed fires once, the envelope
            // stays active, and ElapsedMS restarts at 0 without carrying the extra 50 ms.
            looped.Update(150);
            Assert.Equal(1, elapsed);
            Assert.True(looped.IsActive);
            Assert.Equal(0f, looped.ElapsedMS);
            // A new TimeController has advanced no time, so ElapsedMS stays at 0.
            looped.Update(new TimeController());
            Assert.Equal(0f, looped.ElapsedMS);

            // A timer built with no parts, or with no time, starts inactive.
            Assert.False(new MultiPartEnvelope(new float[0]).IsActive);
            Assert.False(new Timer().IsActive);
            // After Dispose, Update raises no more Elapsed events.
            looped.Dispose();
            looped.Update(150);
            Assert.Equal(1, elapsed);
        }

        [Fact]
        public void Timer_AddExtendsARunningTimerAndCompleteEndsIt()
        {
            Timer timer = new Timer(100);
            bool done = false;
            timer.Elapsed += () => done = true;
            timer.Update(50);
            // Adding 100 ms to a running timer extends its duration to 200, so 150 ms elapsed
            // gives 0.75.
            timer.Add(100);
            Assert.Equal(200f, timer.Duration);
            Assert.Equal(200f, timer.TotalMS);
            timer.Update(100);
            Assert.Equal(0.75f, timer.Fraction, 4);

            // Complete raises Elapsed and stops the timer before its time runs out.
            timer.Complete();
            Assert.True(done);
            Assert.False(timer.IsActive);

            // Add on a stopped timer starts it again with the new time.
            timer.Add(30);
            Assert.True(timer.IsActive);
            Assert.Equal(30f, timer.TotalMS);
            // Reset sets a new duration and clears the elapsed time.
            timer.Reset(80);
            Assert.Equal(80f, timer.Duration);
            Assert.Equal(0f, timer.ElapsedMS);
            // Envelope gives the same kind of fraction: 10 of 40 ms is 0.25.
            Envelope envelope = new Envelope(40);
            envelope.Update(10);
            Assert.Equal(0.25f, envelope.Fraction, 4);
        }

        [Fact]
        public void Complete_EndsTheTimerWhateverTheFloatSum()
        {
            // Neither 1.4 nor 0.3 is exact in float. Whatever time is left over, Complete must
            // still fire Elapsed and stop the timer.
            Timer timer = new Timer(1.4f);
            bool done = false;
            timer.Elapsed += () => done = true;
            timer.Update(0.3f);
            timer.Complete();
            Assert.True(done);
            Assert.False(timer.IsActive);
        }

        [Fact]
        public void Part4Envelope_AlphaFollowsEachPhase()
        {
            // The phases are a 10 ms wait, a 20 ms fade-in, a 30 ms sustain and a 40 ms fade-out.
            // At 5 ms alpha is 0, and at 20 ms it is 10 of 20 ms into the fade-in, giving 0.5. At
            // 40 ms it is sustained at 1, and at 80 ms it is 20 of 40 ms into the fade-out, giving
            // 0.5.
            Part4Envelope env = new Part4Envelope(10, 20, 30, 40);
            env.Update(5);
            Assert.True(env.IsWaiting);
            Assert.Equal(0f, env.FractionAlpha);
            env.Update(15);
            Assert.True(env.IsFadingIn);
            Assert.Equal(0.5f, env.FractionAlpha, 4);
            env.Update(20);
            Assert.True(env.IsSustained);
            Assert.Equal(1f, env.FractionAlpha);
            env.Update(40);
            Assert.True(env.IsFadingOut);
            Assert.Equal(0.5f, env.FractionAlpha, 4);

            // With three durations there is no wait, so 5 ms is already a quarter of the 20 ms
            // fade-in. The four-value Reset brings back a 100 ms wait.
            Part4Envelope noWait = new Part4Envelope(20, 30, 40);
            noWait.Update(5);
            Assert.True(noWait.IsFadingIn);
            Assert.Equal(0.25f, noWait.FractionAlpha, 4);
            noWait.Reset(100, 20, 30, 40);
            noWait.Update(5);
            Assert.True(noWait.IsWaiting);
        }

        [Fact]
        public void Part4Envelope_EndsAtZeroAlpha()
        {
            // Each phase is 10 ms, so 15 ms falls within the sustain at alpha 1. Running past 30
            // ms and calling Complete both leave the envelope inactive at alpha 0.
            Part4Envelope ended = new Part4Envelope(10, 10, 10);
            Part4Envelope completed = new Part4Envelope(10, 10, 10);
            ended.Update(15);
            completed.Update(15);
            Assert.Equal(1f, ended.FractionAlpha);
            ended.Update(100);
            completed.Complete();
            Assert.False(ended.IsActive);
            Assert.Equal(0f, ended.FractionAlpha);
            Assert.Equal(0f, completed.FractionAlpha);
        }

        [Fact]
        public void ShakeEnvelope_ConstructorSetsDurationAndMagnitude()
        {
            // Duration is 800 ms and magnitude is 3, and the constructor starts the shake without
            // a Reset.
            ShakeEnvelope shake = new ShakeEnvelope(800, 3);
            Assert.True(shake.IsActive);
            Assert.Equal(800f, shake.TotalMS);
            float largest = 0;
            // Forty 1 ms steps sample the offset, keeping the longest length seen.
            for (int i = 0; i < 40; i++)
            {
                shake.Update(1);
                largest = Math.Max(largest, shake.ShakeOffset.Length());
            }
            // Magnitude 3 * 0.05 reaches past the longest offset of the 0.02 default.
            Assert.InRange(largest, 0.02f * (float)Math.Sqrt(3), 0.15f * (float)Math.Sqrt(3));
        }

        [Fact]
        public void ShakeEnvelope_OffsetShrinksToZero()
        {
            // A zero duration leaves the shake inactive until Reset starts it.
            ShakeEnvelope shake = new ShakeEnvelope(0, 0);
            Assert.False(shake.IsActive);
            shake.Reset(1000, 2);
            // This is the offset's largest possible length: magnitude 2 times 0.05 on each of
            // three axes, hence the square root of 3.
            float magnitude = 2 * 0.05f * (float)Math.Sqrt(3);
            for (int i = 0; i < 10; i++)
            {
                // The bound uses the fraction from before each step and shrinks as 1 - f squared,
                // so at f = 0.3 it is 0.91 of the full length. The first step must already move
                // the offset off zero.
                float f = shake.Fraction;
                shake.Update(100);
                Assert.True(shake.ShakeOffset.Length() <= (1 - f * f) * magnitude + 1e-6f);
                if (i == 0)
                {
                    Assert.NotEqual(Vector3.Zero, shake.ShakeOffset);
                }
            }
            // After ten 100 ms steps the 1000 ms shake is over and the offset is exactly zero.
            Assert.False(shake.IsActive);
            Assert.Equal(Vector3.Zero, shake.ShakeOffset);

            shake.Reset(100, 1);
            // Add extends the time to 200 ms, and the offset then stays within the bound for
            // magnitude 4.
            shake.Add(100, 4);
            Assert.Equal(200f, shake.TotalMS);
            shake.Update(10);
            Assert.True(shake.ShakeOffset.Length() <= 4 * 0.05f * (float)Math.Sqrt(3));
        }

        [Fact]
        public void SoundEnvelope_MovesPitchAndVolumeTogether()
        {
            // Over 1000 ms, pitch goes from 0 to 1 and volume from 1 to 0, so at 250 ms they are
            // 0.25 and 0.75.
            SoundEnvelope env = new SoundEnvelope(1000, 0, 1, 1, 0);
            env.Update(250);
            Assert.Equal(0.25f, env.PitchCurrent, 4);
            Assert.Equal(0.75f, env.VolumeCurrent, 4);
            // Overrunning stops the envelope and holds the end values exactly.
            env.Update(1000);
            Assert.False(env.IsActive);
            Assert.Equal(1f, env.PitchCurrent);
            Assert.Equal(0f, env.VolumeCurrent);

            // A default sound envelope reports a volume of 0 after an update.
            SoundEnvelope idle = new SoundEnvelope();
            idle.Update(100);
            Assert.Equal(0f, idle.VolumeCurrent);
        }
    }

    public class TimeControllerTests
    {
        /// <summary>
        /// Builds a GameTime whose elapsed time is the given number of milliseconds.
        /// </summary>
        static GameTime Frame(double ms)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms));
        }

        [Fact]
        public void Update_ScalesGameTimeByTimeSpeed()
        {
            TimeController time = new TimeController();
            // At speed 2, a 16 ms frame advances game time by 32 ms while real time advances by 16
            // ms. Two frames total 64 ms of game time and 32 ms of real time.
            time.TimeSpeed.Value = 2;
            time.Update(Frame(16));
            Assert.Equal(32f, time.ElapsedMS, 3);
            Assert.Equal(TimeSpan.FromMilliseconds(32), time.GameTimeElapsed);
            Assert.Equal(TimeSpan.FromMilliseconds(16), time.RealTimeElapsed);
            time.Update(Frame(16));
            Assert.Equal(64f, time.TotalMS, 3);
            Assert.Equal(32f, time.TotalRealMS, 3);

            // Reset clears only the game total; the real and scene totals keep their 32 ms.
            time.Reset();
            Assert.Equal(TimeSpan.Zero, time.GameTimeTotal);
            Assert.Equal(TimeSpan.FromMilliseconds(32), time.RealTimeTotal);
            Assert.Equal(TimeSpan.FromMilliseconds(32), time.SceneTimeTotal);

            // Setting the speed to 50 reads back as 20.
            time.TimeSpeed.Value = 50;
            Assert.Equal(20f, time.TimeSpeed.Value);
        }

        [Fact]
        public void FlashMS_CyclesOverTenSecondsOfGameTime()
        {
            TimeController time = new TimeController();
            // FlashMS is the position within a 10 second cycle of game time. 5000 ms gives 0.5,
            // and a total of 12000 ms gives 2000 / 10000 = 0.2.
            time.Update(Frame(5000));
            Assert.Equal(0.5f, time.FlashMS, 4);
            time.Update(Frame(7000));
            Assert.Equal(0.2f, time.FlashMS, 4);
        }
    }
}
