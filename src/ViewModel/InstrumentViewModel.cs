using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SoundSynthLab.ViewModel
{
    /// <summary>
    /// The instrument's settings, bound to the editor's sliders, and its one voice: a sine at the
    /// pressed note's pitch shaped by a linear attack, decay, sustain and release envelope.
    /// </summary>
    [Windows.UI.Xaml.Data.Bindable]
    public class InstrumentViewModel : INotifyPropertyChanged
    {
        private double volume = 0.8;
        private double attack = 0.01;
        private double decay = 0.2;
        private double sustain = 0.6;
        private double release = 0.3;

        // The voice is read by the audio thread while the keyboard changes it on the UI thread.
        private readonly object voiceLock = new object();
        private double frequency;
        private double phase;
        private bool isHeld;
        private bool isSounding;
        private double secondsSinceOn;
        private double secondsSinceOff;
        private double levelAtOff;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Loudness, 0 to 1.</summary>
        public double Volume { get { return volume; } set { SetProperty(ref volume, value); } }

        /// <summary>Seconds the level takes to rise from silence to full.</summary>
        public double Attack { get { return attack; } set { SetProperty(ref attack, value); } }

        /// <summary>Seconds the level takes to fall from full to Sustain.</summary>
        public double Decay { get { return decay; } set { SetProperty(ref decay, value); } }

        /// <summary>The level, 0 to 1, held while the key stays down.</summary>
        public double Sustain { get { return sustain; } set { SetProperty(ref sustain, value); } }

        /// <summary>Seconds the level takes to fall to silence once the key is released.</summary>
        public double Release { get { return release; } set { SetProperty(ref release, value); } }

        /// <summary>
        /// Starts the note at its equal-tempered pitch; octave 1 note 9 of the keyboard is A at 440
        /// Hz.
        /// </summary>
        public void NoteOn(int octave, int note)
        {
            lock (voiceLock)
            {
                frequency = 440 * Math.Pow(2, ((octave - 1) * 12 + note - 9) / 12.0);
                isHeld = true;
                isSounding = true;
                secondsSinceOn = 0;
            }
        }

        public void NoteOff()
        {
            lock (voiceLock)
            {
                if (!isHeld)
                    return;
                levelAtOff = HeldLevel();
                isHeld = false;
                secondsSinceOff = 0;
            }
        }

        /// <summary>
        /// Writes the voice's next mono samples into the buffer; silence when no note sounds.
        /// </summary>
        public void FillSamples(float[] samples, int sampleRate)
        {
            lock (voiceLock)
            {
                double step = 1.0 / sampleRate;
                for (int i = 0; i < samples.Length; i++)
                {
                    double level = 0;
                    if (isHeld)
                    {
                        level = HeldLevel();
                        secondsSinceOn += step;
                    }
                    else if (isSounding)
                    {
                        if (secondsSinceOff >= release)
                            isSounding = false;
                        else
                            level = levelAtOff * (1 - secondsSinceOff / release);
                        secondsSinceOff += step;
                    }

                    samples[i] = (float)(Math.Sin(phase) * level * volume);
                    phase = (phase + 2 * Math.PI * frequency * step) % (2 * Math.PI);
                }
            }
        }

        private double HeldLevel()
        {
            if (secondsSinceOn < attack)
                return secondsSinceOn / attack;
            if (secondsSinceOn < attack + decay)
                return 1 - (1 - sustain) * (secondsSinceOn - attack) / decay;
            return sustain;
        }

        private void SetProperty(ref double field, double value, [CallerMemberName] string name = null)
        {
            if (field == value)
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
