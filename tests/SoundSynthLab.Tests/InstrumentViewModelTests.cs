using System;
using System.Linq;
using SoundSynthLab.ViewModel;
using Xunit;

namespace SoundSynthLab.Tests
{
    public class InstrumentViewModelTests
    {
        private const int SampleRate = 44100;

        private static float[] Play(InstrumentViewModel instrument, double seconds)
        {
            var samples = new float[(int)(seconds * SampleRate)];
            instrument.FillSamples(samples, SampleRate);
            return samples;
        }

        private static int RisingZeroCrossings(float[] samples)
        {
            int count = 0;
            for (int i = 1; i < samples.Length; i++)
                if (samples[i - 1] < 0 && samples[i] >= 0)
                    count++;
            return count;
        }

        private static double Peak(float[] samples) => samples.Max(s => Math.Abs(s));

        [Fact]
        public void NoteOn_PlaysEqualTemperedPitch()
        {
            var instrument = new InstrumentViewModel { Attack = 0, Decay = 0, Sustain = 1 };

            instrument.NoteOn(1, 9);
            Assert.InRange(RisingZeroCrossings(Play(instrument, 1)), 439, 441);

            instrument.NoteOn(2, 9);
            Assert.InRange(RisingZeroCrossings(Play(instrument, 1)), 879, 881);

            instrument.NoteOn(1, 0);
            Assert.InRange(RisingZeroCrossings(Play(instrument, 1)), 261, 262);
        }

        [Fact]
        public void Envelope_RisesSettlesAtSustainAndFallsToSilenceAfterRelease()
        {
            var instrument = new InstrumentViewModel { Volume = 0.8, Attack = 0.1, Decay = 0.1, Sustain = 0.5, Release = 0.1 };

            instrument.NoteOn(1, 9);
            Assert.InRange(Peak(Play(instrument, 0.02)), 0.1, 0.2);
            Assert.InRange(Peak(Play(instrument, 0.09)), 0.75, 0.8);
            Play(instrument, 0.09);
            Assert.InRange(Peak(Play(instrument, 0.1)), 0.39, 0.41);

            instrument.NoteOff();
            Assert.InRange(Peak(Play(instrument, 0.02)), 0.3, 0.41);
            Play(instrument, 0.081);
            Assert.Equal(0, Peak(Play(instrument, 0.1)));
        }

        [Fact]
        public void Silent_BeforeAnyNoteAndWhenReleasedDuringAttack()
        {
            var instrument = new InstrumentViewModel { Attack = 0.5, Release = 0.05 };
            Assert.Equal(0, Peak(Play(instrument, 0.1)));

            instrument.NoteOn(1, 9);
            double atRelease = Peak(Play(instrument, 0.1));
            instrument.NoteOff();
            Assert.True(Peak(Play(instrument, 0.051)) <= atRelease);
            Assert.Equal(0, Peak(Play(instrument, 0.1)));
        }
    }
}
