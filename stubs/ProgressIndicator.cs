// Stand-in for the ProgressControls.ProgressIndicator control, which no package registry serves:
// a small control that turns a ring of dots while it is started.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProgressControls
{
    public class ProgressIndicator : Control
    {
        private const int DOTS = 8;
        private readonly Timer timer = new Timer();
        private int position;

        public ProgressIndicator()
        {
            DoubleBuffered = true;
            timer.Interval = 100;
            timer.Tick += delegate
            {
                position = (position + 1) % DOTS;
                Invalidate();
            };
        }

        public void Start()
        {
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            float dot = Math.Max(2, Math.Min(Width, Height) / 4);
            float radius = (Math.Min(Width, Height) - dot) / 2;
            for (int i = 0; i < DOTS; i++)
            {
                double angle = 2 * Math.PI * i / DOTS;
                float x = Width / 2f + radius * (float)Math.Cos(angle) - dot / 2;
                float y = Height / 2f + radius * (float)Math.Sin(angle) - dot / 2;
                using (Brush brush = new SolidBrush(i == position ? ForeColor : SystemColors.ControlDark))
                {
                    e.Graphics.FillEllipse(brush, x, y, dot, dot);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
