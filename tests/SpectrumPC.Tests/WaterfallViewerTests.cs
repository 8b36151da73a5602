using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;
using VALRADOR.Data.Waterfall;
using VALRADOR.Data.Waterfall.Forms;
using Xunit;

namespace SpectrumPC.Tests
{
    /// <summary>
    /// 005: the spectrogram and the WaterfallViewer (run under Xvfb on Mono).
    /// </summary>
    public class WaterfallViewerTests
    {
        const double Bin = TestFiles.BaseBin;

        /// <summary>Exposes the viewer's mouse handlers so a test can click, drag and wheel.</summary>
        class MouseViewer : WaterfallViewer
        {
            public void Mouse(string what, int x, int y, int delta = 0)
            {
                var e = new MouseEventArgs(MouseButtons.Left, 1, x, y, delta);
                if (what == "down") OnMouseDown(e);
                else if (what == "move") OnMouseMove(e);
                else if (what == "up") OnMouseUp(e);
                else OnMouseWheel(e);
            }
        }

        static int Colour(byte value)
        {
            return ColorKey.Default.GetColor(value * 0.5 - 120).ToArgb();
        }

        /// <summary>Pumps messages until the viewer shows the colour at (x, y), or 10 s pass.</summary>
        static void AssertShows(Control viewer, int x, int y, int argb)
        {
            var watch = Stopwatch.StartNew();
            int shown;
            do
            {
                Application.DoEvents();
                using (var bitmap = new Bitmap(viewer.Width, viewer.Height, PixelFormat.Format32bppArgb))
                {
                    viewer.DrawToBitmap(bitmap, new Rectangle(0, 0, viewer.Width, viewer.Height));
                    shown = bitmap.GetPixel(x, y).ToArgb();
                }
                if (shown != argb) Thread.Sleep(20);
            } while (shown != argb && watch.ElapsedMilliseconds < 10000);
            Assert.Equal(argb.ToString("X8"), shown.ToString("X8"));
        }

        // Job 3: show a recording, zoom, pan, move the trace cursor and the frequency selection.
        [Fact]
        public void Viewer_DrawsRecordingAndFollowsZoomPanCursorAndSelection()
        {
            var data = DataTests.Pattern(80, 64);
            var wfl = TestFiles.WriteRecording(TestFiles.NewFolder(), data, 128, DateTime.Now, TimeSpan.FromSeconds(1));
            double start = 128 * Bin;
            int views = 0, cursors = 0, selections = 0;

            using (var source = WaterfallDataSource.Open(wfl, true))
            using (var form = new Form { ClientSize = new Size(200, 100) })
            {
                var viewer = new MouseViewer { Size = new Size(66, 42) };
                viewer.ViewChanged += (s, e) => views++;
                viewer.SelectedTraceChanged += (s, e) => cursors++;
                viewer.FrequencySelectionChanged += (s, e) => selections++;
                form.Controls.Add(viewer);
                form.Show();
                viewer.Waterfall = source;

                // One pixel per bin and trace inside the 1-pixel border.
                AssertShows(viewer, 1 + 5, 1 + 10, Colour(data[10, 5]));
                AssertShows(viewer, 1 + 63, 1 + 39, Colour(data[39, 63]));

                // Zoom to bins 16..48: two pixels per bin.
                views = 0;
                viewer.SetFrequency(start + 16 * Bin, start + 48 * Bin);
                Assert.Equal(1, views);
                Assert.Equal(start + 16 * Bin, viewer.StartFrequency);
                Assert.Equal(start + 48 * Bin, viewer.StopFrequency);
                AssertShows(viewer, 1 + 21, 1 + 30, Colour(data[30, 16 + 10]));

                // Pan right by 8 pixels (4 bins) and down by 10 traces.
                viewer.Pan(8, 10);
                Assert.Equal(start + 20 * Bin, viewer.StartFrequency);
                Assert.Equal(10, viewer.StartTrace);
                AssertShows(viewer, 1 + 21, 1 + 30, Colour(data[40, 20 + 10]));

                // Click selects the trace under the mouse, the wheel moves it by one, and a trace
                // below the view pans it into view.
                viewer.Mouse("down", 20, 15);
                viewer.Mouse("up", 20, 15);
                Assert.Equal(24, viewer.SelectedTraceIndex);
                viewer.Mouse("wheel", 20, 15, -120);
                Assert.Equal(25, viewer.SelectedTraceIndex);
                viewer.SelectedTraceIndex = 60;
                Assert.Equal(21, viewer.StartTrace); // rows 21..60: the cursor row is the last shown
                Assert.Equal(3, cursors);
                Assert.Throws<ArgumentOutOfRangeException>(() => viewer.SelectedTraceIndex = 80);

                // Back to the full span; drag the selection's centre line from bin 20 to bin 30.
                viewer.SetFrequency(start, start + 64 * Bin);
                viewer.EnableFrequencySelection = true;
                viewer.FrequencySelection = WaterfallViewer.FrequencyRange.FromStartStop(start + 10 * Bin, start + 30 * Bin);
                viewer.Mouse("down", 21, 30);
                viewer.Mouse("move", 31, 30);
                viewer.Mouse("up", 31, 30);
                Assert.Equal(start + 30 * Bin, viewer.FrequencySelection.Center, 3);
                Assert.Equal(20 * Bin, viewer.FrequencySelection.Width, 3);
                Assert.Equal(2, selections);

                // Dragging elsewhere pans: the mouse moves down 10 pixels, the view up 10 traces.
                viewer.Mouse("down", 50, 20);
                viewer.Mouse("move", 50, 30);
                viewer.Mouse("up", 50, 30);
                Assert.Equal(11, viewer.StartTrace);
                AssertShows(viewer, 1 + 50, 1 + 8, Colour(data[19, 50]));
            }
        }

        // Clicks and the wheel before a recording is set leave the viewer as it is.
        [Fact]
        public void Viewer_WithoutRecording_IgnoresClickAndWheel()
        {
            using (var viewer = new MouseViewer { Size = new Size(66, 42) })
            {
                viewer.Mouse("down", 20, 15);
                viewer.Mouse("up", 20, 15);
                viewer.Mouse("wheel", 20, 15, -120);
                Assert.Equal(0, viewer.SelectedTraceIndex);
            }
        }

        // Each display column shows the strongest data column it covers; outside the data the
        // spectrogram stays transparent.
        [Fact]
        public void Spectrogram_DrawsColourKeyOfStrongestBinAndNothingBeyondTheData()
        {
            var data = DataTests.Pattern(40, 64);
            var wfl = TestFiles.WriteRecording(TestFiles.NewFolder(), data, 128, DateTime.Now, TimeSpan.FromSeconds(1), null, new[] { 1, 4 });
            using (var source = WaterfallDataSource.Open(wfl, true))
            using (var spectrogram = new Spectrogram(source))
            using (var updated = new ManualResetEvent(false))
            using (var bitmap = new Bitmap(40, 45, PixelFormat.Format32bppArgb))
            {
                spectrogram.ViewUpdated += (s, e) => updated.Set();
                spectrogram.Resolution = 2 * Bin;
                spectrogram.ChangeView(0, 0, 40, 45);
                Assert.True(updated.WaitOne(10000));
                Assert.Equal(Bin, source.SelectedResolution);

                using (var g = Graphics.FromImage(bitmap))
                {
                    spectrogram.DrawTo(g, Point.Empty);
                }
                for (int r = 0; r < 40; r += 13)
                    for (int c = 0; c < 32; c += 7)
                        Assert.Equal(Colour(Math.Max(data[r, 2 * c], data[r, 2 * c + 1])), bitmap.GetPixel(c, r).ToArgb());
                Assert.Equal(0, bitmap.GetPixel(35, 5).A);
                Assert.Equal(0, bitmap.GetPixel(5, 42).A);
            }
        }

        [Fact]
        public void ImageBlockCache_ReplacesTheOldPixels()
        {
            using (var cache = new ImageBlockCache(1, 4, 4, PixelFormat.Format32bppArgb))
            using (var red = new Bitmap(4, 4, PixelFormat.Format32bppArgb))
            using (var clear = new Bitmap(4, 4, PixelFormat.Format32bppArgb))
            {
                for (int i = 0; i < 16; i++) red.SetPixel(i % 4, i / 4, Color.Red);
                var coord = new BlockCoordinate(0, 0);
                cache.CacheBlock(coord, red);
                cache.CacheBlock(coord, clear);
                Image cached;
                Assert.True(cache.TryGetBlock(coord, out cached));
                Assert.Equal(0, ((Bitmap)cached).GetPixel(2, 2).A);
            }
        }
    }
}
