// Stands in for the maker's knob control (RaltaLia.Windows.Forms.LVKnobBtn), written from its callers:
// a potentiometer-like knob whose pointer sweeps from MinAngle to MaxAngle (degrees measured clockwise from
// the bottom, so 30..330 leaves a gap at the bottom), dragged with the mouse, stepped with two arrow buttons,
// with a value readout below it.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RaltaLia.Windows.Forms
{
    /// <summary>How a mouse drag turns the knob.</summary>
    public enum DragType
    {
        /// <summary>Moving the mouse up increases the value, down decreases it.</summary>
        UpDown
    }

    public delegate void KnobButtonChanged(KnobButtonEventArgs e);

    public class KnobButtonEventArgs : EventArgs
    {
        public KnobButtonEventArgs(float value) { Value = value; }

        /// <summary>The knob's new value.</summary>
        public float Value { get; private set; }
    }

    public class LVKnobBtn : UserControl
    {
        // Pixels of vertical drag that sweep the whole range.
        private const float DragPixelsPerRange = 200f;
        private const int ArrowWidth = 18;

        private DragType dragType = DragType.UpDown;
        private float fineStep = 1f, minAngle = 30f, maxAngle = 330f, minValue = 0f, maxValue = 100f;
        private float radius = 50f, thickMarkDegre = 30f, value = 0f;
        private bool invert, showArrows = true, thickMarkVisible = true;
        private string minText = "0", maxText = "100";
        private Font textFont;
        private bool dragging;
        private Point dragStart;
        private float dragStartValue;

        public LVKnobBtn()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw, true);
            Size = new Size(95, 136);
        }

        /// <summary>Raised when the value changes through Value or a user move, never by SetValueNoEvent.</summary>
        public event KnobButtonChanged ValueChanged;

        public DragType DragType { get { return dragType; } set { dragType = value; Invalidate(); } }
        public float FineStep { get { return fineStep; } set { fineStep = Math.Abs(value); Invalidate(); } }
        public bool Invert { get { return invert; } set { invert = value; Invalidate(); } }
        public float MinAngle { get { return minAngle; } set { minAngle = value; Invalidate(); } }
        public float MaxAngle { get { return maxAngle; } set { maxAngle = value; Invalidate(); } }
        public string MinText { get { return minText; } set { minText = value; Invalidate(); } }
        public string MaxText { get { return maxText; } set { maxText = value; Invalidate(); } }
        public float Radius { get { return radius; } set { radius = value; Invalidate(); } }
        public bool ShowArrows { get { return showArrows; } set { showArrows = value; Invalidate(); } }
        public Font TextFont { get { return textFont ?? Font; } set { textFont = value; Invalidate(); } }
        public float ThickMarkDegre { get { return thickMarkDegre; } set { thickMarkDegre = value; Invalidate(); } }
        public bool ThickMarkVisible { get { return thickMarkVisible; } set { thickMarkVisible = value; Invalidate(); } }

        /// <summary>Lower end of the range; the value is clamped to it silently.</summary>
        public float MinValue { get { return minValue; } set { minValue = value; this.value = Clamp(this.value); Invalidate(); } }

        /// <summary>Upper end of the range; the value is clamped to it silently.</summary>
        public float MaxValue { get { return maxValue; } set { maxValue = value; this.value = Clamp(this.value); Invalidate(); } }

        /// <summary>The value, kept within MinValue..MaxValue; setting it raises ValueChanged when it changes.</summary>
        public float Value { get { return value; } set { SetValue(value, true); } }

        /// <summary>Sets the value (clamped) without raising ValueChanged.</summary>
        public void SetValueNoEvent(float newValue) { SetValue(newValue, false); }

        protected virtual void OnValueChanged(KnobButtonEventArgs e)
        {
            KnobButtonChanged handler = ValueChanged;
            if (handler != null) handler(e);
        }

        private void SetValue(float newValue, bool raise)
        {
            newValue = Clamp(newValue);
            if (newValue == value) return;
            value = newValue;
            Invalidate();
            if (raise) OnValueChanged(new KnobButtonEventArgs(value));
        }

        // Min wins if the range is momentarily reversed while a caller sets MinValue before MaxValue.
        private float Clamp(float v) { return Math.Max(minValue, Math.Min(maxValue, v)); }

        private void Step(int steps) { SetValue(value + steps * fineStep, true); }

        // Rounds a dragged value onto the FineStep grid counted from MinValue.
        private float Snap(float v)
        {
            if (fineStep <= 0) return v;
            double steps = Math.Round(((double)v - minValue) / fineStep);
            return (float)Math.Round(minValue + steps * fineStep, StepDecimals);
        }

        // Decimals of FineStep (up to 4), used for snapping and for the readout.
        private int StepDecimals
        {
            get
            {
                int decimals = 0;
                for (double s = fineStep; decimals < 4 && s > 0 && Math.Abs(s - Math.Round(s)) > 1e-4; s *= 10) decimals++;
                return decimals;
            }
        }

        // ---- layout ----

        private int TextHeight { get { return TextFont.Height; } }
        private int RowHeight { get { return Math.Max(TextHeight + 4, 18); } }
        private Rectangle RowRect { get { return new Rectangle(0, Height - RowHeight - 1, Width - 1, RowHeight); } }
        private Rectangle LeftArrowRect { get { Rectangle r = RowRect; return new Rectangle(r.Left, r.Top, ArrowWidth, r.Height); } }
        private Rectangle RightArrowRect { get { Rectangle r = RowRect; return new Rectangle(r.Right - ArrowWidth, r.Top, ArrowWidth, r.Height); } }

        private float OuterRadius
        {
            get { return Math.Max(8f, Math.Min(radius, Math.Min(Width / 2f - 2, (Height - RowHeight - TextHeight) / 2f - 2))); }
        }

        private PointF Center { get { return new PointF(Width / 2f, OuterRadius + 2); } }

        // Angle in degrees clockwise from the bottom; 0 = 6 o'clock, 90 = 9 o'clock, 180 = 12 o'clock.
        private PointF PointAt(float angle, float r)
        {
            double a = angle * Math.PI / 180.0;
            PointF c = Center;
            return new PointF(c.X - (float)(r * Math.Sin(a)), c.Y + (float)(r * Math.Cos(a)));
        }

        private float AngleOf(float v)
        {
            float f = maxValue > minValue ? (v - minValue) / (maxValue - minValue) : 0f;
            return invert ? maxAngle - f * (maxAngle - minAngle) : minAngle + f * (maxAngle - minAngle);
        }

        private string ValueText { get { return value.ToString("F" + StepDecimals); } }

        // ---- painting ----

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            PointF c = Center;
            float r = OuterRadius, body = Math.Max(4f, r - 9);
            Color ink = Enabled ? SystemColors.ControlText : SystemColors.GrayText;

            using (Pen tick = new Pen(SystemColors.ControlDarkDark, 1f))
                if (thickMarkVisible && thickMarkDegre > 0)
                    for (float a = minAngle; a <= maxAngle + 0.01f; a += thickMarkDegre)
                        g.DrawLine(tick, PointAt(a, r - 6), PointAt(a, r));

            // The part of the scale between the minimum end and the pointer.
            float from = AngleOf(minValue), to = AngleOf(value);
            if (to != from)
                using (Pen arc = new Pen(Enabled ? SystemColors.Highlight : SystemColors.GrayText, 3f))
                    g.DrawArc(arc, c.X - r + 1.5f, c.Y - r + 1.5f, 2 * r - 3, 2 * r - 3, 90 + Math.Min(from, to), Math.Abs(to - from));

            RectangleF bodyRect = new RectangleF(c.X - body, c.Y - body, 2 * body, 2 * body);
            using (LinearGradientBrush fill = new LinearGradientBrush(bodyRect, SystemColors.ControlLightLight, SystemColors.ControlDark, 60f))
                g.FillEllipse(fill, bodyRect);
            using (Pen rim = new Pen(SystemColors.ControlDarkDark, 1f))
                g.DrawEllipse(rim, bodyRect);
            using (Pen pointer = new Pen(Enabled ? Color.FromArgb(200, 40, 30) : SystemColors.GrayText, 3f))
            {
                pointer.StartCap = pointer.EndCap = LineCap.Round;
                g.DrawLine(pointer, PointAt(to, body * 0.3f), PointAt(to, body - 4));
            }

            // End texts just under the ends of the scale, kept inside the control.
            using (Brush brush = new SolidBrush(ink))
            {
                DrawEndText(g, brush, minText, invert ? maxAngle : minAngle, r);
                DrawEndText(g, brush, maxText, invert ? minAngle : maxAngle, r);

                Rectangle row = RowRect;
                Rectangle box = showArrows ? Rectangle.FromLTRB(row.Left + ArrowWidth + 2, row.Top, row.Right - ArrowWidth - 2, row.Bottom) : row;
                g.FillRectangle(SystemBrushes.Window, box);
                ControlPaint.DrawBorder3D(g, box, Border3DStyle.SunkenOuter);
                using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                using (Brush windowText = new SolidBrush(Enabled ? SystemColors.WindowText : SystemColors.GrayText))
                    g.DrawString(ValueText, TextFont, windowText, box, sf);
            }
            if (showArrows)
            {
                ControlPaint.DrawScrollButton(g, LeftArrowRect, ScrollButton.Left, Enabled ? ButtonState.Normal : ButtonState.Inactive);
                ControlPaint.DrawScrollButton(g, RightArrowRect, ScrollButton.Right, Enabled ? ButtonState.Normal : ButtonState.Inactive);
            }
        }

        private void DrawEndText(Graphics g, Brush brush, string text, float angle, float r)
        {
            if (string.IsNullOrEmpty(text)) return;
            SizeF size = g.MeasureString(text, TextFont);
            PointF end = PointAt(angle, r);
            float x = Math.Max(0, Math.Min(Width - size.Width, end.X - size.Width / 2));
            float y = Math.Min(RowRect.Top - size.Height, Math.Max(end.Y, Center.Y + r - size.Height / 2));
            g.DrawString(text, TextFont, brush, x, y);
        }

        // ---- user input ----

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left || !Enabled) return;
            if (showArrows && LeftArrowRect.Contains(e.Location)) { Step(-1); return; }
            if (showArrows && RightArrowRect.Contains(e.Location)) { Step(1); return; }
            dragging = true;
            dragStart = e.Location;
            dragStartValue = value;
            Capture = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging) DragTo(e.Location);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!dragging) return;
            DragTo(e.Location);
            dragging = false;
            Capture = false;
        }

        private void DragTo(Point p)
        {
            SetValue(Snap(dragStartValue + (dragStart.Y - p.Y) * (maxValue - minValue) / DragPixelsPerRange), true);
        }
    }
}
