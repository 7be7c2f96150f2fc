/*
 * Makes a set of elements in a Revit view blink by hiding and unhiding them on a Windows Forms
 * timer. Set View and Ids before calling Start, which refuses an empty set and starts ticking at
 * TwinkleInterval milliseconds. Each tick flips between Hid and UnHid according to the shared
 * state flag, and each runs in its own committed transaction. Stop and Dispose halt the timer and
 * unhide the elements if the last tick left them hidden.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Timer = System.Windows.Forms.Timer;

namespace WELROREN.Utils.JigHelp
{
    public sealed class Twinkle : IDisposable
    {
        private Timer _timer;
        /// <summary>
        /// True while the elements are hidden; Hid acts only when it is false and UnHid only when
        /// it is true, so repeated calls do nothing.
        /// </summary>
        private bool state;
        public int TwinkleInterval { get; set; }
        public View View { get; set; }
        public ICollection<ElementId> Ids { get; set; }

        public void Dispose()
        {
            Stop();
            if (_timer != null)
            {
                _timer.Dispose();
            }
        }

        public Twinkle()
        {
            _timer = null;
            state = false;
            TwinkleInterval = 300;
            _timer = new Timer();
            _timer.Tick += OnTimerTick;
        }

        public bool Start()
        {
            if (Ids == null || Ids.Count == 0)
                return false;
            
            // The interval is copied only here, so changing TwinkleInterval while running takes
            // effect at the next Start.
            _timer.Interval = TwinkleInterval;
            _timer.Start();
            return true;
        }

        public void Stop()
        {
            _timer.Stop();
             UnHid();
        }

        private void OnTimerTick(object s, EventArgs a)
        {
            if (!state)
            {
                Hid();
            }
            else
            {
                 UnHid();
            }
        }

        private void Hid()
        {
            if (Ids == null || Ids.Count == 0 || state)
                return;

            try
            {
                using (var trans = new Transaction(View.Document, "Hid"))
                {
                    trans.Start();
                    View.HideElements(Ids);
                    trans.Commit();
                    // Set only after Commit succeeds; if the transaction throws, state keeps its
                    // value and the next tick tries the same step again.
                    state = true;
                }
            }
            catch
            {
            }
        }

        private void UnHid()
        {
            if (Ids == null || Ids.Count == 0 || !state)
                return;

            try
            {
                using (var trans = new Transaction(View.Document, "Unhid"))
                {
                    trans.Start();
                    View.UnhideElements(Ids);
                    trans.Commit();
                    state = false;
                }
            }
            catch
            {
            }
        }
    }
}
