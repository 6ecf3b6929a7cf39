/*
 * Scales images into new 32-bit ARGB bitmaps while keeping the source aspect ratio. The first
 * overload only shrinks: it caps the longer side at a maximum and leaves smaller images at their
 * own size. The second overload fits the image inside a width by height box, returning just the
 * fitted size in loose mode or the whole box, filled with a background color and the image
 * centered, in strict mode. Both draw with high-quality bicubic settings, and neither disposes the
 * source image.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace implantation
{
    public class ConversionType
    {
        /// <summary>
        /// Returns null for a null image or zero height, which would otherwise divide by zero. A
        /// MaxSize of zero or less skips scaling and gives a same-size copy.
        /// </summary>
        public static Bitmap RetailImg(Image Img, int MaxSize)
        {
            if (Img == null || Img.Height < 1) return null;

            int vHeigth = Img.Height;
            int vWidth = Img.Width;
            if (MaxSize > 0)
            {
                double vRatio = (double)Img.Width / Img.Height;
                // A square image, ratio exactly 1, takes the else branch, where the height test
                // gives the same result because both sides are equal.
                if (vRatio > 1)
                {
                    // Image trop large
                    if (Img.Width > MaxSize)
                    {
                        vWidth = MaxSize;
                        // Example: 800x600 with MaxSize 400 gives a ratio of 1.333, so the result
                        // is 400x300. The cast rounds the short side down, to one pixel at least.
                        vHeigth = System.Math.Max(1, (int)(MaxSize / vRatio));
                    }
                }
                else
                {
                    // Image trop haute
                    if (Img.Height > MaxSize)
                    {
                        vHeigth = MaxSize;
                        // Example: 600x800 with MaxSize 400 gives a ratio of 0.75, so the result
                        // is 300x400.
                        vWidth = System.Math.Max(1, (int)(MaxSize * vRatio));
                    }
                }
            }

            Bitmap vRetailBitmap = new Bitmap(vWidth, vHeigth, PixelFormat.Format32bppArgb);
            Graphics vGraphics = Graphics.FromImage(vRetailBitmap);
            vGraphics.CompositingQuality = CompositingQuality.HighQuality;
            vGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            vGraphics.SmoothingMode = SmoothingMode.HighQuality;

            //  Tracer l'image dans la bonne taille
            Rectangle vRect = new System.Drawing.Rectangle(0, 0, vWidth, vHeigth);
            // The whole source is stretched into the rectangle, so the aspect ratio is kept up to
            // the rounding above.
            vGraphics.DrawImage(Img, vRect);
            vGraphics.Dispose();
            return vRetailBitmap;
        }

        /// <summary>
        /// Returns null if any size is below 1. Unlike the first overload, this one also enlarges
        /// small images to fit the box.
        /// </summary>
        public static Bitmap RetailImg(Image Img, int Width, int Height, bool Strict, Color Backcolor)
        {
            if (Img == null || Img.Height < 1 || Img.Width < 1 || Width < 1 || Height < 1) return null;
            double vRatioSource = (double)Img.Width / Img.Height;
            double vRatioDest = (double)Width / Height;

            int vIntermidiateWidth = 0, vIntermidiateHeight = 0;
            // A wide or square box first tries to fill its width, then falls back to its height.
            // Example: an 800x600 source in a 200x100 box gives 200x150, which is too tall, so it
            // becomes 133x100.
            if (vRatioDest >= 1)
            {
                vIntermidiateWidth = Width;
                vIntermidiateHeight = System.Math.Max(1, (int)(vIntermidiateWidth / vRatioSource));
                if (vIntermidiateHeight > Height)
                {
                    vIntermidiateHeight = Height;
                    vIntermidiateWidth = System.Math.Max(1, (int)(vIntermidiateHeight * vRatioSource));
                }
            }
            else
            {
                // A tall box first fills its height. Example: a 600x800 source in a 100x200 box
                // gives 150x200, which is too wide, so it becomes 100x133.
                vIntermidiateHeight = Height;
                vIntermidiateWidth = System.Math.Max(1, (int)(vIntermidiateHeight * vRatioSource));
                if (vIntermidiateWidth > Width)
                {
                    vIntermidiateWidth = Width;
                    vIntermidiateHeight = System.Math.Max(1, (int)(vIntermidiateWidth / vRatioSource));
                }
            }

            // In loose mode one side equals the box and the other may be smaller.
            if (!Strict)
            {
                Bitmap vRetailBitmap = new Bitmap(vIntermidiateWidth, vIntermidiateHeight, PixelFormat.Format32bppArgb);
                Graphics vGraphics = Graphics.FromImage(vRetailBitmap);
                vGraphics.CompositingQuality = CompositingQuality.HighQuality;
                vGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                vGraphics.SmoothingMode = SmoothingMode.HighQuality;

                //  Tracer l'image dans la bonne taille
                Rectangle vRect = new System.Drawing.Rectangle(0, 0, vIntermidiateWidth, vIntermidiateHeight);
                vGraphics.DrawImage(Img, vRect);
                vGraphics.Dispose();
                return vRetailBitmap;
            }
            else
            {
                Bitmap vRetailBitmap = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);
                Graphics vGraphics = Graphics.FromImage(vRetailBitmap);
                vGraphics.CompositingQuality = CompositingQuality.HighQuality;
                vGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                vGraphics.SmoothingMode = SmoothingMode.HighQuality;

                //  Tracer l'image dans la bonne taille
                vGraphics.Clear(Backcolor);
                // Integer division centers the image, and any odd leftover pixel goes to the right
                // or bottom. Example: 133 wide in a 200 box gives vX = 33, leaving 33 columns on
                // the left and 34 on the right.
                int vX = (Width - vIntermidiateWidth) / 2;
                int vY = (Height - vIntermidiateHeight) / 2;

                Rectangle vRect = new System.Drawing.Rectangle(vX, vY, vIntermidiateWidth, vIntermidiateHeight);
                vGraphics.DrawImage(Img, vRect);
                vGraphics.Dispose();
                return vRetailBitmap;
            }
        }
    }
}
