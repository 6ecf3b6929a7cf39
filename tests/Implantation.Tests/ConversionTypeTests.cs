/*
 * Runs the same checks on both RetailImg copies through xUnit theories. Each MemberData source
 * yields one delegate per copy, and the cast to a Func type picks the overload. Inputs are solid
 * red bitmaps, so a pixel's colour tells the image from the background.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Xunit;

namespace Implantation.Tests
{
    /// <summary>
    /// Each part has its own copy of ConversionType; both are checked against their comments.
    /// </summary>
    public class ConversionTypeTests
    {
        public static IEnumerable<object[]> MaxSizeCopies()
        {
            yield return new object[] { (Func<Image, int, Bitmap>)ConsolImplantation.ConversionType.RetailImg };
            yield return new object[] { (Func<Image, int, Bitmap>)implantation.ConversionType.RetailImg };
        }

        public static IEnumerable<object[]> BoxCopies()
        {
            yield return new object[] { (Func<Image, int, int, bool, Color, Bitmap>)ConsolImplantation.ConversionType.RetailImg };
            yield return new object[] { (Func<Image, int, int, bool, Color, Bitmap>)implantation.ConversionType.RetailImg };
        }

        static Bitmap Image(int Width, int Height)
        {
            Bitmap Resultat = new Bitmap(Width, Height);
            using (Graphics Dessin = Graphics.FromImage(Resultat))
                Dessin.Clear(Color.Red);
            return Resultat;
        }

        [Theory]
        [MemberData(nameof(MaxSizeCopies))]
        public void RetailImg_MaxSize_ShrinksTheLongerSide_NeverEnlarges(Func<Image, int, Bitmap> RetailImg)
        {
            // Max-size mode scales by the longer side. Taking 800 wide down to 200 is a factor of
            // 0.25, giving 200x100; taking 800 high down to 400 halves 600 to 300. A smaller
            // image, or a limit of 0, keeps its size.
            Assert.Equal(new Size(200, 100), RetailImg(Image(800, 400), 200).Size);
            Assert.Equal(new Size(300, 400), RetailImg(Image(600, 800), 400).Size);
            Assert.Equal(new Size(100, 50), RetailImg(Image(100, 50), 200).Size);
            Assert.Equal(new Size(800, 400), RetailImg(Image(800, 400), 0).Size);
            // The short side of a thin strip keeps one pixel.
            Assert.Equal(new Size(200, 1), RetailImg(Image(1000, 1), 200).Size);
            Assert.Equal(new Size(1, 200), RetailImg(Image(1, 1000), 200).Size);
            Assert.Null(RetailImg(null, 200));
        }

        [Theory]
        [MemberData(nameof(BoxCopies))]
        public void RetailImg_Box_FitsTheImage_StrictCentresItOnTheBackColor(Func<Image, int, int, bool, Color, Bitmap> RetailImg)
        {
            // Box mode fits within both limits using the smaller ratio, and it may enlarge.
            // Fitting 400x300 into 200x100 takes 100/300, about 0.33, giving 133x100; fitting
            // 40x30 into 200x200 scales by 5, giving 200x150.
            Assert.Equal(new Size(133, 100), RetailImg(Image(400, 300), 200, 100, false, Color.Blue).Size);
            Assert.Equal(new Size(200, 150), RetailImg(Image(40, 30), 200, 200, false, Color.Blue).Size);
            Assert.Equal(new Size(100, 133), RetailImg(Image(300, 400), 100, 200, false, Color.Blue).Size);

            // Strict mode returns the whole 200x200 box with the 200x150 image centred in it. That
            // leaves 25-pixel bands of back colour above and below, so row 10 is blue and the
            // centre is red.
            Bitmap Cadre = RetailImg(Image(400, 300), 200, 200, true, Color.Blue);
            Assert.Equal(new Size(200, 200), Cadre.Size);
            Assert.Equal(Color.Blue.ToArgb(), Cadre.GetPixel(100, 10).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), Cadre.GetPixel(100, 100).ToArgb());
            Assert.Null(RetailImg(Image(400, 300), 0, 200, true, Color.Blue));
        }
    }
}
