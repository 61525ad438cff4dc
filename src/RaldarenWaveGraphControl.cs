/*
 * Plots integer samples as scrolling waveforms over a grid, with a value scale on the left.
 * Callers get a handle from NewWave with a color expression, push samples with SetWaveValue, then
 * call UpdateWaves to shift the vertical grid lines and repaint. When painting, the wave panel
 * draws the grid, then splits the visible sample span into at most ten vertical strips. Each strip
 * is rendered to its own bitmap on the thread pool, and the small countdown class waits for all of
 * them before they are drawn right-aligned. Maximum, Minimum and ZoomScale set the value-to-pixel
 * mapping that both the plotting and the FormatScale labels use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Counts down from a starting count, and the Signal that brings it to exactly zero sets a
    /// manual-reset event so Wait returns.
    /// </summary>
    public class CountdownEvent : IDisposable
    {
        private int initialCount;
        private int currentCount;
        private ManualResetEvent doneEvent = new ManualResetEvent(false);
        private bool disposed;

        public CountdownEvent(int initialCount)
        {
            this.initialCount = initialCount;
            currentCount = initialCount;
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    doneEvent.Close();
                }
                disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Restores the starting count and clears the event so the same instance can wait for
        /// another round.
        /// </summary>
        public void Reset()
        {
            currentCount = initialCount;
            doneEvent.Reset();
        }

        public bool Signal()
        {
            // Interlocked.Decrement gives each concurrent signal its own result, so only the call
            // that reaches zero sets the event.
            bool result = Interlocked.Decrement(ref currentCount) == 0;
            if (result)
            {
                doneEvent.Set();
            }
            return result;
        }

        public void Wait()
        {
            // Because the event is manual-reset, later waits also return at once until Reset is
            // called.
            doneEvent.WaitOne();
        }
    }

    public class RaldarenWaveGraphControl : UserControl
    {
        public int GridSizeWidth = 10;
        public int GridStepSize = 10;
        public const int MaxRecordCount = 4096;
        private int maximum;
        private int minimum;
        private double zoomScale = 1;
        private int scaleStep = 1;
        private Panel panelScale;
        private Panel panelWave;

        private Dictionary<int, CycleArray<int>> waves = new Dictionary<int, CycleArray<int>>();
        private Dictionary<int, ValueExpression> wavesColor = new Dictionary<int, ValueExpression>();

        private Color gridColor = Color.FromArgb(0, 54, 27);
        private float offsetX;

        public RaldarenWaveGraphControl()
        {
            DoubleBuffered = true;

            panelWave = new Panel();
            panelWave.Dock = DockStyle.Fill;
            // SetStyle is protected on Control, so reflection is used to turn on user painting
            // with double buffering for a plain Panel.
            panelWave.GetType()
                .GetMethod("SetStyle", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(panelWave, new object[]
                {
                    ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true
                });

            panelScale = new Panel();
            panelScale.GetType()
                .GetMethod("SetStyle", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(panelScale, new object[]
                {
                    ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true
                });
            panelScale.Dock = DockStyle.Left;
            panelScale.Name = "panelScale";
            panelScale.BackColor = Color.PaleGoldenrod;
            panelScale.Width = (int)(50 * ClassStatic.DpiScaler);
            panelScale.BorderStyle = BorderStyle.None;
            panelScale.Dock = DockStyle.Left;

            Controls.Add(panelScale);
            Controls.Add(panelWave);

            panelScale.Paint += panelScale_Paint;
            panelScale.SizeChanged += (s, e) => { panelScale.Invalidate(); };
            panelWave.Paint += panelWave_Paint;
            panelWave.SizeChanged += (s, e) => { panelWave.Invalidate(); };
        }

        public void DeleteWave(int id)
        {
            waves.Remove(id);
            wavesColor.Remove(id);
        }

        public int NewWave(ValueExpression colorExpr)
        {
            // The new handle is the largest key plus one, or 0 when empty; with keys {0, 2} it is
            // 3, so removing the highest wave frees its number for reuse.
            int handle = waves.Any() ? waves.Keys.Max() + 1 : 0;
            waves.Add(handle, new CycleArray<int>(MaxRecordCount));
            wavesColor.Add(handle, colorExpr);
            return handle;
        }

        public void SetWaveValue(int id, int data)
        {
            // The dictionary indexer throws for an unknown id, and nothing is repainted until
            // UpdateWaves runs.
            waves[id].Add(data);
        }

        public void UpdateWaves()
        {
            // With GridSizeWidth 10 the offset runs 1..9 and then resets to 0, moving the vertical
            // lines left one pixel per update and wrapping every cell.
            offsetX++;
            if (offsetX % GridSizeWidth == 0)
            {
                offsetX = 0;
            }
            panelWave.Invalidate();
        }

        private int GetPositionY(int value)
        {
            // Pixels per value unit are the usable height, minus one grid step so the baseline
            // sits above the bottom, divided by the range and multiplied by the zoom. With height
            // 210, step 10, range 0..100 and zoom 1 that gives 2 px, so value 50 maps to row 210 -
            // 100 - 10 = 100.
            double drawPerStep = ((panelWave.Height - GridStepSize) / (double)(Maximum - Minimum)) * ZoomScale;

            return panelWave.Height - (int)((value - Minimum) * drawPerStep) - GridStepSize;
        }

        /// <summary>
        /// Inverse of GetPositionY for the scale labels, turning a pixel height above the baseline
        /// back into a value. ZoomScale is applied here as well.
        /// </summary>
        private int GetScaleHeight(int height)
        {
            double drawPerStep = ((panelWave.Height - GridStepSize) / (double)(Maximum - Minimum)) * ZoomScale;
            // Same mapping reversed: with 2 px per unit and Minimum 0, a height of 40 gives the
            // value 20.
            return (int)((height + Minimum * drawPerStep) / drawPerStep);
        }

        private void panelWave_Paint(object sender, PaintEventArgs e)
        {
            if (!e.ClipRectangle.IntersectsWith(panelWave.ClientRectangle))
            {
                return;
            }

            int y = panelWave.Height;

            // Horizontal lines run from the bottom edge upward every GridStepSize pixels, Height /
            // GridStepSize + 1 of them.
            for (int i = panelWave.Height / GridStepSize; i >= 0; i--)
            {
                e.Graphics.DrawLine(new Pen(gridColor), 0, y, panelWave.Width, y);
                y -= GridStepSize;
            }

            for (int j = 1; j <= panelWave.Width / GridSizeWidth + 1; j++)
            {
                // Lines shift left by offsetX, and the extra iteration fills the gap that opens at
                // the right edge as they scroll.
                float x = j * GridSizeWidth - offsetX;

                e.Graphics.DrawLine(new Pen(gridColor), x, panelWave.Height, x, 0);
            }

            if (waves.Count > 0)
            {
                DrawWaves(e);
            }
        }

        private void panelScale_Paint(object sender, PaintEventArgs e)
        {
            TextFormatFlags flags = TextFormatFlags.VerticalCenter;
            // The first tick sits on the same baseline where GetPositionY puts Minimum, and the
            // ticks move up by GridStepSize * ScaleStep pixels.
            int pivot = panelWave.Height - GridStepSize;

            for (int i = 0; i < panelWave.Height / (GridStepSize * ScaleStep); i++)
            {
                if (FormatScale != null)
                {
                    // The label is the value at the tick's pixel height above the baseline. With
                    // step 10, ScaleStep 1 and 2 px per unit, tick 2 reads 10.
                    int scaleHeight = GetScaleHeight(i * GridStepSize * ScaleStep);
                    string s = FormatScale(scaleHeight);

                    Size size = TextRenderer.MeasureText(s, Font);
                    TextRenderer.DrawText(e.Graphics, s, Font, new Point(panelScale.Width - 10 - size.Width, pivot),
                        Color.Black, flags);
                }

                e.Graphics.DrawLine(new Pen(Color.Black), panelScale.Width - 10, pivot, panelScale.Width, pivot);
                pivot -= GridStepSize * ScaleStep;
            }
        }

        /// <summary>
        /// Labels are drawn only while a handler is attached, but the tick marks are always drawn.
        /// </summary>
        public event Func<int, string> FormatScale;


        public int Maximum
        {
            get { return maximum; }
            set
            {
                maximum = value;
                panelWave.Invalidate();
            }
        }

        public int Minimum
        {
            get { return minimum; }
            set
            {
                minimum = value;
                panelWave.Invalidate();
            }
        }

        public int ScaleStep
        {
            get { return scaleStep; }
            set
            {
                // A zero step would make the loop bound in panelScale_Paint divide by zero.
                if (value <= 0)
                {
                    throw new ArgumentException();
                }

                scaleStep = value;
                panelScale.Invalidate();
            }
        }

        public double ZoomScale
        {
            get { return zoomScale; }
            set
            {
                zoomScale = value;
                panelScale.Invalidate();
                panelWave.Invalidate();
            }
        }

        private void DrawWaves(PaintEventArgs e)
        {
            // One pixel column per sample: the drawn width is the smaller of the panel width and
            // the longest wave's sample count.
            int maxValue = waves.Max(kv => kv.Value.Count);
            int width = panelWave.Width < maxValue ? panelWave.Width : maxValue;

            if (width > 0)
            {
                int multipleFactor = 10;
                // A width of 95 gives 10-pixel strips and 10 work items, while 25 gives 3-pixel
                // strips and 9 items, the last of them 1 pixel wide.
                int pixelsPerThread = width / multipleFactor + (width % multipleFactor > 0 ? 1 : 0);
                int threadCount = width / pixelsPerThread + (width % pixelsPerThread > 0 ? 1 : 0);

                Bitmap[] bmps = new Bitmap[threadCount];
                CountdownEvent doneEvent = new CountdownEvent(threadCount);

                for (int t = 0; t < threadCount; t++)
                {
                    int gptWidth = width - pixelsPerThread * t;
                    if (gptWidth != 0)
                    {
                        int tWidth = gptWidth < pixelsPerThread ? gptWidth : pixelsPerThread;
                        int index = t == 0 ? 0 : pixelsPerThread * t;
                        // Skips the oldest samples that don't fit: with 4096 samples and width
                        // 800, the first strip starts at sample 3296.
                        index += maxValue - width;

                        // Strip number, start and width go in through the state object so each
                        // work item gets its own values, while bmps and doneEvent are shared.
                        ThreadPool.QueueUserWorkItem(o =>
                        {
                            object[] param = (object[])o;
                            int pos = (int)param[0];

                            bmps[pos] = DrawWaves((int)param[1], (int)param[2]);
                            doneEvent.Signal();
                        }, new object[] { t, index, tWidth });
                    }
                }

                // Blocks the painting thread until every strip has signalled, and only then are
                // the bitmaps drawn in strip order.
                doneEvent.Wait();

                // Right-aligns the trace: 300 samples on an 800-pixel panel start at x 500 and
                // grow leftward as samples arrive.
                int offset = panelWave.Width - width;

                for (int i = 0; i < bmps.Length; i++)
                {
                    Bitmap bmp = bmps[i];
                    e.Graphics.DrawImage(bmp, new Point(offset, 0));
                    offset += bmp.Width;
                    bmp.Dispose();
                }
            }
        }

        /// <summary>
        /// Renders timeline columns index to index + length into a new bitmap that the caller
        /// disposes. Waves are aligned on the longest wave's count, so shorter waves end at the
        /// same newest column.
        /// </summary>
        private Bitmap DrawWaves(int index, int length)
        {
            int maxValue = waves.Max(kv => kv.Value.Count);
            int imageHeight = panelWave.Height;

            Bitmap bmp = new Bitmap(length, imageHeight, PixelFormat.Format32bppArgb);

            foreach (var kv in waves)
            {
                // The color expression is evaluated and cast to Color once per wave for each
                // strip.
                Color color = (Color)wavesColor[kv.Key].Value;
                CycleArray<int> data = kv.Value;

                // Starts at the sample for the strip's rightmost column and walks left. With count
                // 1000 equal to the longest, index 900 and length 100, it starts at i = 999, j =
                // 99. A 500-sample wave starts at i = 499 instead and leaves the left columns
                // blank when i goes below 0.
                for (int i = data.Count - (maxValue - index - length) - 1, j = length - 1; i >= 0 && j >= 0; i--, j--)
                {
                    int y1 = data[i];
                    int y2 = (i != 0 ? data[i - 1] : y1);
                    // The +1 on the newer sample and the fill below form a vertical run joining
                    // each sample to the one before it, so steps draw as connected lines. Rows
                    // above the panel are clamped to 0 and rows below it to the last row.
                    y1 = GetPositionY(y1 + 1);
                    y2 = GetPositionY(y2);
                    y2 = y2 < 0 ? 0 : (y2 >= imageHeight ? imageHeight - 1 : y2);
                    y1 = y1 < 0 ? 0 : (y1 >= imageHeight ? imageHeight - 1 : y1);
                    
                    // A run where both ends sit on the top row, including values clamped there, is
                    // not drawn.
                    if (y1 != 0 || y2 != 0)
                    {
                        int y = y2 > y1 ? y2 : y1;

                        // Fills |y2 - y1| + 1 pixels upward from the lower row; with rows 40 and
                        // 45 it fills rows 40 to 45.
                        for (int k = Math.Abs(y2 - y1); k >= 0; k--)
                        {
                            bmp.SetPixel(j, y - k, color);
                        }
                    }
                }
            }

            return bmp;
        }
    }
}
