/*
 * Draws a three-octave piano keyboard on a canvas and tracks which keys are held down. Pointer
 * presses are hit-tested against the same key layout used for drawing, then turned into PressNote
 * calls and NotePressed events; releases undo the held key and raise NoteReleased. Held keys are
 * reference counted per octave and note, so several sources can hold one key at once, including
 * the static calls that reach every registered keyboard. Each change to the counts queues a full
 * redraw on the control's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace SoundSynthLab.Controls
{
    public sealed partial class AnimatedKeyboard : UserControl
    {
        /// <summary>
        /// Every loaded keyboard is registered here, so the static press and release calls reach
        /// all of them.
        /// </summary>
        private static List<AnimatedKeyboard> Instances = new List<AnimatedKeyboard>();
        /// <summary>
        /// Maps octave to semitone index (0 to 11) to the number of outstanding presses. A note
        /// whose count drops below one is removed, and an octave whose map becomes empty is removed
        /// as well.
        /// </summary>
        private Dictionary<int,Dictionary<int,int>> PressedNotes;
        /// <summary>
        /// Raised from pointer input with the note as the first argument and the octave as the
        /// second.
        /// </summary>
        public event Action<int, int> NotePressed;
        public event Action NoteReleased;
        public AnimatedKeyboard()
        {
            this.InitializeComponent();
            PressedNotes = new Dictionary<int, Dictionary<int, int>>();
            Instances.Add(this);
            // An unloaded keyboard leaves the list, so its page can be freed; Loaded adds it back.
            Unloaded += (sender, e) => Instances.Remove(this);
        }

        /// <summary>
        /// Lets code that holds no reference to a keyboard light a key on every loaded keyboard at
        /// once.
        /// </summary>
        public static void PressNoteStatic(int octave, int note)
        {
            foreach (var instance in Instances)
            {
                instance.PressNote(octave, note);
            }
        }

        public static void ReleaseNoteStatic(int octave, int note)
        {
            foreach (var instance in Instances)
            {
                instance.ReleaseNote(octave, note);
            }
        }
        /// <summary>
        /// Returns false for an unknown octave or note rather than throwing.
        /// </summary>
        public bool IsNotePressed(int octave, int note)
        {
            lock (this)
            {
                if (PressedNotes.ContainsKey(octave)
                    && PressedNotes[octave].ContainsKey(note)
                    && PressedNotes[octave][note] > 0)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Presses stack: press, press, release leaves a count of 1, so the key stays highlighted
        /// until a second release.
        /// </summary>
        public void PressNote(int octave, int note)
        {
            lock (this)
            {
                if (!PressedNotes.ContainsKey(octave))
                    PressedNotes[octave] = new Dictionary<int, int>();
                if (!PressedNotes[octave].ContainsKey(note))
                    PressedNotes[octave][note] = 0;
                PressedNotes[octave][note]++;
                UpdateGraphic();
            }
        }
        /// <summary>
        /// Releasing a key with no recorded count changes nothing and skips the redraw.
        /// </summary>
        public void ReleaseNote(int octave, int note)
        {
            lock (this)
            {
                if (PressedNotes.ContainsKey(octave))
                {
                    if (PressedNotes[octave].ContainsKey(note))
                    {
                        PressedNotes[octave][note]--;
                        if (PressedNotes[octave][note] < 1)
                            PressedNotes[octave].Remove(note);
                        UpdateGraphic();
                    }
                    if (PressedNotes[octave].Count == 0)
                        PressedNotes.Remove(octave);
                }
            }
        }
        /// <summary>
        /// The caller does not wait for the redraw. The canvas is touched only inside the
        /// dispatcher callback, whichever thread changed the counts.
        /// </summary>
        public async void UpdateGraphic()
        {
            await Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
                () =>
                {
                    UpdateGraphicInternal();
                });
        }
        private void UpdateGraphicInternal()
        {
            // Every key is rebuilt from scratch on each redraw instead of recolouring existing
            // shapes.
            canvaKeyBoard.Children.Clear();
            int noOctaves = 3;
            double octaveWidth = this.ActualWidth / noOctaves;
            double noteWidth = octaveWidth / 7;


            // White keys are listed first when drawing, so black keys are painted on top of them.
            List<int> blackNotes = new List<int> { 1, 3, 6, 8, 10 };
            List<int> whiteNotes = new List<int> { 0, 2, 4, 5, 7, 9, 11 };


            for (int j = 0; j < noOctaves; j++)
            {
                foreach (var note in whiteNotes.Concat(blackNotes))
                {
                    double x1 = 0;
                    double y1 = 0;
                    double w = noteWidth;
                    double h = ActualHeight;

                    Color colour = Color.FromArgb(255, 240, 240, 240);

                    // Semitones 0 to 4 advance one white key per pair, so note 4 gives 4/2 = 2,
                    // the third white key. From 5 on there is an offset of three whites, so note 9
                    // gives 3 + 2 = 5. Black keys land on the white key to their left, so note 1
                    // gives 0 and note 6 gives 3.
                    if (note < 5)
                        x1 = noteWidth * (note / 2);
                    else
                        x1 = noteWidth * 3 + noteWidth * ((note - 5) / 2);

                    if (blackNotes.Any(n => n == note))
                    {
                        // A black key starts at 0.8 of a white width past its left neighbour and
                        // is 0.4 wide, so it spans 0.8 to 1.2 across the shared edge.
                        x1 += noteWidth - noteWidth / 5;
                        w = noteWidth / 2.5;
                        h = ActualHeight * 0.6;

                        colour = Color.FromArgb(255, 60, 60, 60);
                    }

                    if (IsNotePressed(j, note))
                    {
                        colour = Color.FromArgb(255, 250, 128, 20);
                    }

                    // Each octave is seven white keys wide, so octave j starts at j * octaveWidth.
                    x1 += j * octaveWidth;

                    DrawRectangle(x1, y1, w, h, colour);
                }
            }
        }

        private void DrawRectangle(double x1, double y1, double w, double h, Color c)
        {
            // Only dark fills, with red below 100, get a black outline; light and highlighted keys
            // get grey.
            Path myPath = new Path()
            {
                StrokeThickness = 4,
                Stroke = (c.R < 100) ? new SolidColorBrush(Colors.Black) : new SolidColorBrush(Color.FromArgb(255, 128, 128, 128)),
                Fill = new SolidColorBrush(c)
            };
            myPath.Data = new RectangleGeometry()
            {
                Rect = new Rect(x1, y1, w, h)
            };
            canvaKeyBoard.Children.Add(myPath);
        }

        private void canvaKeyBoard_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            // Hit-testing repeats the drawing geometry, so any change to the layout must be made
            // in both places.
            var point = e.GetCurrentPoint(canvaKeyBoard).Position;

            //get number of octaves
            int noOctaves = 3;
            //width of an octave
            double octaveWidth = this.ActualWidth / noOctaves;
            //width of a note within an octave
            double noteWidth = octaveWidth / 7;

            //which keyboard am i hitting?
            int octave = (int)(point.X / octaveWidth);

            List<int> blackNotes = new List<int> { 1, 3, 6, 8, 10 };
            List<int> whiteNotes = new List<int> { 0, 2, 4, 5, 7, 9, 11 };

            // Black keys are tested before white ones because they overlap them. The first key
            // that contains the point wins, and the loop returns.
            foreach (var note in blackNotes.Concat(whiteNotes))
            {
                double minx = 0;
                double miny = 0;
                double w = noteWidth;
                double h = ActualHeight;

                if (note < 5)
                    minx = noteWidth * (note / 2);
                else
                    minx = noteWidth * 3 + noteWidth * ((note - 5) / 2);

                if (blackNotes.Any(n => n == note))
                {
                    minx += noteWidth - noteWidth / 5;
                    w = noteWidth / 2.5;
                    h = ActualHeight * 0.6;
                }

                minx += octave * octaveWidth;

                if (point.X >= minx
                    && point.X <= minx + w
                    && point.Y >= miny
                    && point.Y <= miny + h)
                {
                    // Hitting the key this pointer already holds does nothing, so the press is not
                    // counted twice.
                    if (note != PrevNote || octave != PrevOctave)
                    {
                        if (isPressing)
                        {
                            // The previously held key is released first, keeping the press and
                            // release counts balanced.
                            canvaKeyBoard_PointerReleased(null, null);
                        }
                        // A new key is pressed only when the left button is reported down, or when
                        // isPressing is still set because the release above did not clear it.
                        isPressing = e.GetCurrentPoint(canvaKeyBoard).Properties.IsLeftButtonPressed || isPressing;
                        if (isPressing)
                        {
                            PrevNote = note;
                            PrevOctave = octave;
                            this.PressNote(octave, note);
                            if (NotePressed != null)
                            {
                                this.NotePressed(note, octave);
                            }
                        }
                    }
                    return;
                }
            }
        }

        private bool isPressing = false;

        /// <summary>
        /// A value of -1 means this pointer holds no key.
        /// </summary>
        private int PrevNote = -1;
        private int PrevOctave = -1;

        /// <summary>
        /// Also called from the press handler with null arguments, which this method never reads.
        /// It releases only the key this pointer pressed.
        /// </summary>
        private void canvaKeyBoard_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            if (isPressing)
            {
                if (PrevOctave > -1 && PrevNote > -1)
                {
                    this.ReleaseNote(PrevOctave, PrevNote);
                    if (this.NoteReleased != null)
                        this.NoteReleased();

                    PrevOctave = -1;
                    PrevNote = -1;

                    isPressing = false;
                }
            }
        }

        /// <summary>
        /// Registers the keyboard again after an Unloaded removal, then draws it now that its size
        /// is known.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!Instances.Contains(this))
                Instances.Add(this);
            this.UpdateGraphic();
        }
    }
}
