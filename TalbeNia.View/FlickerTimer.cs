/*
 * Produces a shared blink signal: a Windows Forms timer ticks every 700 ms, and each tick flips
 * one static flag and raises FlickerToggled with the new value and a null sender.
 */
using System;
using System.Windows.Forms;
using TalbeNia.Shared;

namespace TalbeNia.View
{
    public static class FlickerTimer
    {
        static Timer _timer = new Timer();
        static private bool _isHightLight = false;

        static public event EventHandler<BoolEventArgs> FlickerToggled = null;

        static public void Start()
        {
            _timer.Interval = 700;
            _timer.Tick += new EventHandler(_timer_Tick);
            _timer.Start();
        }

        static public void Stop()
        {
            _timer.Stop();
            _timer.Tick -= new EventHandler(_timer_Tick);
            // Reset so that the first tick after the next Start reports true.
            _isHightLight = false;
        }


        private static void _timer_Tick(object sender, EventArgs e)
        {
            _isHightLight = !_isHightLight;
            if (FlickerToggled != null)
            {
                FlickerToggled(null, new BoolEventArgs(_isHightLight));
            }
        }
    }
}
