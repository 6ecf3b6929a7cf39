/*
 * Resizes an image into a new 32-bit ARGB bitmap drawn with high-quality bicubic settings, keeping
 * its width-to-height ratio. The first overload caps the longer side at a maximum. The second fits
 * the image inside a target box, then either returns the fitted bitmap or centres it on a
 * box-sized canvas cleared to a background colour. Both return null on unusable input and only
 * read the source image.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace ConsolImplantation
{
    public class ConversionType
    {
        /// <summary>
        /// MaxSize of zero or less keeps the original size; otherwise the longer side is brought
        /// down to MaxSize, and images already smaller are never enlarged. Example: 800x400 with
        /// MaxSize 200 gives dr 2, so 200x100; 300x600 gives dr 0.5, so 100x200.
        /// </summary>
        public static Bitmap RetailImg(Image Img, int MaxSize)
        {
            if (Img == null || Img.Height < 1) return null;
            int iW = Img.Width;
            int iH = Img.Height;
            double dr;
            if (MaxSize > 0)
            {
                dr = (double)Img.Width / Img.Height;
                if (dr > 1.0)
                {
                    if (Img.Width > MaxSize)
                    {
                        iW = MaxSize;
                        // The short side keeps one pixel at least, for very wide images.
                        iH = System.Math.Max(1, (int)(MaxSize / dr));
                    }
                }
                else
                {
                    if (Img.Height > MaxSize)
                    {
                        iH = MaxSize;
                        iW = System.Math.Max(1, (int)(iH * dr));
                    }
                }
            }
            Bitmap RetailImage = new Bitmap(iW, iH, PixelFormat.Format32bppArgb);
            Graphics Gh = Graphics.FromImage(RetailImage);
            Gh.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            Gh.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            Gh.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            Rectangle DestRect = new Rectangle(0, 0, iW, iH);
            Gh.DrawImage(Img, DestRect);
            Gh.Dispose();
            return RetailImage;

        }
        /// <summary>
        /// Unlike the first overload, this one also enlarges, scaling until one side meets the box.
        /// Example: 400x100 into 200x100 gives dr 4 and drCible 2, so 200x50; 50x50 into the same
        /// box first gives 200x200, which is too tall, so it is redone as 100x100.
        /// </summary>
        public static Bitmap RetailImg(Image Img, int Width, int Height, bool Strict, Color Backcolor)
        {
            if (Img == null || Img.Height < 1 || Img.Width < 1 || Width < 1 || Height < 1) return null;
            double dr = (double)Img.Width / Img.Height;
            double drCible = (double)Width / Height;
            int iW = 0;
            int iH = 0;
            // The box's longer side is tried first and the other side is derived from the image
            // ratio; if that side overflows the box, the fit is redone from the other side.
            if (drCible >= 1.0)
            {
                iW = Width;
                iH = System.Math.Max(1, (int)(iW / dr));
                if (iH > Height)
                {
                    iH = Height;
                    iW = System.Math.Max(1, (int)(iH * dr));
                }
            }
            else
            {
                iH = Height;
                iW = System.Math.Max(1, (int)(iH * dr));
                if (iW > Width)
                {
                    iW = Width;
                    iH = System.Math.Max(1, (int)(iW / dr));
                }
            }
            if (!Strict)
            {
                //Non strict on recopie l'image en gardant ses proportions
                Bitmap OnlyImage = new Bitmap(iW, iH, PixelFormat.Format32bppArgb);
                Graphics g = Graphics.FromImage(OnlyImage);
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                Rectangle DestRect = new Rectangle(0, 0, iW, iH);
                g.DrawImage(Img, DestRect);
                g.Dispose();
                return OnlyImage;
            }
            else
            {
                //on charge le cadre, écrit sur un fond en couleur et on recopie l'image en gardant ses proportions
                Bitmap RetailImage = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);
                Graphics Gh = Graphics.FromImage(RetailImage);
                Gh.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                Gh.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                Gh.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                Gh.Clear(Backcolor);
                // Integer halving centres the image: 200x50 inside 200x100 lands at (0, 25), and
                // an odd leftover pixel goes to the right or bottom margin.
                int X = (Width - iW) / 2;
                int Y = (Height - iH) / 2;
                Rectangle DestRect = new Rectangle(X, Y, iW, iH);
                Gh.DrawImage(Img, DestRect);
                Gh.Dispose();
                return RetailImage;
            }
        }
    }
}
