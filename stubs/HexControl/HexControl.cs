// Stand-in for the HexControl library, written for this program from its callers: a scrollable hex
// dump (offset, hex and ASCII columns) of the bytes appended to it, with ranges of bytes that can be
// highlighted.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace HexControl
{
    /// <summary>
    /// A run of bytes in the dump. An enabled range, or one with a BackGround, is painted on its
    /// BackGround, or where none is set in SelectionColor on SelectionBackground.
    /// </summary>
    public interface IRange
    {
        int Start { get; }
        int Length { get; set; }
        bool Enabled { get; set; }
        Brush BackGround { get; set; }
    }

    public class HexControl : ScrollableControl
    {
        private class Range : IRange
        {
            private HexControl owner_;
            private int start_;
            private int length_;
            private bool enabled_;
            private Brush background_;

            public Range(HexControl owner, int start, int length)
            {
                owner_ = owner;
                start_ = start;
                length_ = length;
            }

            public int Start { get { return start_; } }
            public int Length { get { return length_; } set { length_ = value; owner_.Invalidate(); } }
            public bool Enabled { get { return enabled_; } set { enabled_ = value; owner_.Invalidate(); } }
            public Brush BackGround { get { return background_; } set { background_ = value; owner_.Invalidate(); } }
        }

        private List<byte> data_ = new List<byte>();
        private List<Range> ranges_ = new List<Range>();
        private int columns_ = 16;
        private Color selectionColor_ = SystemColors.HighlightText;
        private Color selectionBackground_ = SystemColors.Highlight;

        public HexControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// Bytes shown on each row.
        /// </summary>
        public int Columns
        {
            get { return columns_; }
            set { columns_ = Math.Max(1, value); UpdateScrollSize(); }
        }

        public Color SelectionColor
        {
            get { return selectionColor_; }
            set { selectionColor_ = value; Invalidate(); }
        }

        public Color SelectionBackground
        {
            get { return selectionBackground_; }
            set { selectionBackground_ = value; Invalidate(); }
        }

        /// <summary>
        /// Appends bytes to the dump and scrolls them into view.
        /// </summary>
        public void Append(byte[] data)
        {
            data_.AddRange(data);
            UpdateScrollSize();
            AutoScrollPosition = new Point(0, AutoScrollMinSize.Height);
            Invalidate();
        }

        /// <summary>
        /// Adds a range of bytes, not yet enabled.
        /// </summary>
        public IRange AddRange(int start, int length)
        {
            Range range = new Range(this, start, length);
            ranges_.Add(range);
            return range;
        }

        /// <summary>
        /// Removes all bytes and ranges.
        /// </summary>
        public void Clear()
        {
            data_.Clear();
            ranges_.Clear();
            UpdateScrollSize();
            Invalidate();
        }

        private SizeF CharSize
        {
            get { return new SizeF(TextRenderer.MeasureText("0000000000", Font).Width / 10f, Font.Height); }
        }

        private void UpdateScrollSize()
        {
            SizeF size = CharSize;
            int rows = (data_.Count + columns_ - 1) / columns_;
            AutoScrollMinSize = new Size((int)(size.Width * (11 + 4 * columns_)), (int)(size.Height * rows) + 4);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateScrollSize();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            SizeF size = CharSize;
            Point origin = AutoScrollPosition;
            float ascii = size.Width * (11 + 3 * columns_);

            using (Brush fore = new SolidBrush(ForeColor))
            using (Brush selectionFore = new SolidBrush(selectionColor_))
            using (Brush selectionBack = new SolidBrush(selectionBackground_))
            {
                for (int i = 0; i < data_.Count; i += columns_)
                {
                    float y = origin.Y + 2 + size.Height * (i / columns_);
                    if (y + size.Height < 0 || y > ClientSize.Height)
                    {
                        continue;
                    }
                    e.Graphics.DrawString(i.ToString("X8"), Font, fore, origin.X, y);

                    for (int j = i; j < i + columns_ && j < data_.Count; j++)
                    {
                        float hex = origin.X + size.Width * (10 + 3 * (j - i));
                        float chr = origin.X + ascii + size.Width * (j - i);
                        Brush text = fore;
                        Range range = RangeAt(j);
                        if (range != null)
                        {
                            Brush back = range.BackGround ?? selectionBack;
                            e.Graphics.FillRectangle(back, hex, y, size.Width * 3, size.Height);
                            e.Graphics.FillRectangle(back, chr, y, size.Width, size.Height);
                            text = range.Enabled ? selectionFore : fore;
                        }
                        char c = (char)data_[j];
                        e.Graphics.DrawString(data_[j].ToString("X2"), Font, text, hex, y);
                        e.Graphics.DrawString(c >= ' ' && c < 127 ? c.ToString() : ".", Font, text, chr, y);
                    }
                }
            }
        }

        /// <summary>
        /// The last added enabled range holding the byte, else the last one with a BackGround.
        /// </summary>
        private Range RangeAt(int index)
        {
            Range found = null;
            for (int i = ranges_.Count - 1; i >= 0; i--)
            {
                Range range = ranges_[i];
                if (index >= range.Start && index < range.Start + range.Length)
                {
                    if (range.Enabled)
                    {
                        return range;
                    }
                    if (found == null && range.BackGround != null)
                    {
                        found = range;
                    }
                }
            }
            return found;
        }
    }
}
