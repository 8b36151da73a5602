// Stand-in for SlimDX.Direct3D9's Font and Sprite (D3DX text; SlimDX is not served): text is
// measured for real with System.Drawing and drawn nowhere. Only what SpectrumPC's code calls.
using System;
using System.Drawing;

namespace SlimDX.Direct3D9 {

    /// <summary>
    /// A batch of sprites and text.
    /// </summary>
    public class Sprite : IDisposable {

        public Sprite(Device device) {
            if(device == null) {
                throw new ArgumentNullException("device");
            }
        }

        public Result Begin(SpriteFlags flags) {
            return ResultCode.Success;
        }

        public Result End() {
            return ResultCode.Success;
        }

        public void Dispose() {
        }
    }

    /// <summary>
    /// A font for drawing text on a device.
    /// </summary>
    public class Font : IDisposable {
        private readonly System.Drawing.Font font;

        public Font(Device device, System.Drawing.Font font) {
            if(device == null || font == null) {
                throw new ArgumentNullException();
            }
            this.font = font;
        }

        /// <summary>
        /// Gets the rectangle, at the origin, that the text needs.
        /// </summary>
        public Rectangle MeasureString(Sprite sprite, string text, DrawTextFormat format) {
            using(Bitmap bitmap = new Bitmap(1, 1))
            using(Graphics graphics = Graphics.FromImage(bitmap)) {
                SizeF size = graphics.MeasureString(text, font);
                return new Rectangle(0, 0, (int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
            }
        }

        /// <summary>
        /// Draws nothing, so the height drawn is 0.
        /// </summary>
        public int DrawString(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, int color) {
            return 0;
        }

        public void Dispose() {
        }
    }
}
