/*
 * Converts images between GDI+ bitmaps, WPF bitmap sources, byte arrays and files, and also
 * resizes, merges, packs images to one bit per pixel and builds colours and brushes. Most
 * conversions go through a MemoryStream: one side encodes into it and the other decodes from it.
 * Several then copy the decoded bitmap with new Bitmap(...) so the result does not depend on the
 * stream. ConvertIconToImageSource builds on ConvertBitmapToBitmapImage, and CreateBrushFromARGB
 * builds on CreateColorFromARGB; the other methods stand alone. The only shared state is
 * ProgramPath, set once by the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Reflection;

namespace TalsaTix.Classes
{
    public static class ImageProcessing
    {
        /// <summary>
        /// ConvertBitmapToCompressedByteArray compares each pixel's Color.Name with this string, so
        /// only a pixel whose name matches it exactly sets a bit; any other colour, however dark,
        /// leaves the bit clear.
        /// </summary>
        private const String BLACK_COLOR_NAME = "ff000000";

        //A futó program mappája
        public static string ProgramPath;

        static ImageProcessing()
        {
            // Location is the full path of the loaded assembly file, so GetDirectoryName yields
            // the folder that holds it, without a trailing separator.
            ProgramPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            InitLogger();
        }

        private static void InitLogger()
        {
        }


        /// <summary>
        /// Draws the source onto a new bitmap of the same size and returns that copy; new
        /// Bitmap(width, height) creates 32-bit ARGB, whatever the source's pixel format was.
        /// </summary>
        public static Bitmap CopyBitmap(Bitmap bitmap)
        {
            var CopyMap = new Bitmap(bitmap.Width, bitmap.Height);
            using (Graphics gr = Graphics.FromImage(CopyMap))
            {
                gr.DrawImage(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            }

            // The source is disposed here, so the caller hands over ownership and must not use the
            // bitmap it passed in after this call.
            bitmap.Dispose();

            return CopyMap;
        }

        /// <summary>
        /// ImageConverter turns the image into its encoded bytes; unlike
        /// ConvertBitmapToByteArrayWithStream, the caller does not choose the format.
        /// </summary>
        public static byte[] ConvertBitmapToByteArray(Bitmap bitmap)
        {
            var converter = new ImageConverter();

            return (byte[])converter.ConvertTo(bitmap, typeof(byte[]));
        }

        /// <summary>
        /// Encodes the bitmap in iFormat into a memory stream and returns the bytes taken from that
        /// stream with GetBuffer.
        /// </summary>
        public static byte[] ConvertBitmapToByteArrayWithStream(Bitmap bitmap, ImageFormat iFormat)
        {
            var ms = new MemoryStream();
            bitmap.Save(ms, iFormat);
            byte[] imageByteArray = ms.GetBuffer();
            ms.Close();
            return imageByteArray;
        }

        /// <summary>
        /// Packs the image at one bit per pixel, row by row, with the leftmost pixel of each group
        /// of eight in the highest bit (0x80). Every row starts on a new byte, and a partial last
        /// byte is flushed at the row end with its unused low bits zero. Example: a width of 10
        /// gives two bytes per row, with pixels 0 to 7 in the first byte and pixels 8 and 9 in bits
        /// 0x80 and 0x40 of the second; a 10 by 3 image gives six bytes. A zero width or height
        /// gives an empty array.
        /// </summary>
        public static byte[] ConvertBitmapToCompressedByteArray(Bitmap bitmap)
        {
            List<byte> bytes = new List<byte>();
            byte mask;
            byte buffer = 0x00;
            int index = 0;

            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    if (bitmap.GetPixel(x, y).Name == BLACK_COLOR_NAME)
                    {
                        // Shifting 0x80 right by the pixel's position in the current byte picks
                        // its bit: index 0 sets 0x80, index 3 sets 0x10 and index 7 sets 0x01.
                        mask = 0x80;
                        mask >>= index;
                        buffer |= mask;
                    }

                    ++index;
                    // The byte is stored when it holds eight pixels or when the row ends, and
                    // index then resets, so no bits from one row spill into the next.
                    if (index == 8 || (x == (bitmap.Width - 1)))
                    {
                        index = 0;
                        bytes.Add(buffer);
                        buffer = 0x00;
                    }
                }
            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Decodes encoded image bytes into a bitmap; an empty array yields a blank 1 by 1 bitmap
        /// instead of an exception.
        /// </summary>
        public static Bitmap ConvertByteArrayToBitmap(byte[] bytes)
        {
            Bitmap bitmap = new Bitmap(1, 1);

            if (bytes.Length == 0) return bitmap;

            using (var ms = new MemoryStream(bytes))
            using (var loaded = new Bitmap(ms))
            {
                // GDI+ needs the stream to stay open for as long as a bitmap loaded from it is
                // used. Copying the decoded image removes that need, so both the stream and the
                // loaded bitmap can be disposed when the using blocks end.
                bitmap = new Bitmap(loaded);
            }
            
            return bitmap;
        }

        /// <summary>
        /// Returns a view of the image converted to the two-colour BlackWhite pixel format; the
        /// properties are set between BeginInit and EndInit as ISupportInitialize requires.
        /// </summary>
        public static BitmapSource CreateBlackWhiteFromBitmapImage(BitmapImage alledex)
        {
            var convertedBitmap = new FormatConvertedBitmap();
            convertedBitmap.BeginInit();
            convertedBitmap.Source = alledex;
            convertedBitmap.DestinationFormat = System.Windows.Media.PixelFormats.BlackWhite;
            convertedBitmap.EndInit();
            return convertedBitmap;
        }

        /// <summary>
        /// Encodes the WPF image as BMP into memory, loads that into a GDI+ bitmap, copies it and
        /// saves the copy in iFormat. Any exception along the way is caught and the initial empty
        /// array is returned, so an empty result means the conversion failed.
        /// </summary>
        public static byte[] ConvertBitmapSourceToByteArray(BitmapSource bi, ImageFormat iFormat)
        {
            byte[] result = new byte[0];

            try
            {
                var ms = new MemoryStream();
                var encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bi));
                encoder.Save(ms);
                var btmmap = new Bitmap(ms);
                // The copy detaches the image from ms, which is closed on the next line.
                var bitmap = new Bitmap(btmmap);
                ms.Close();

                var mrgMS = new MemoryStream();
                bitmap.Save(mrgMS, iFormat);
                result = mrgMS.GetBuffer();
                mrgMS.Close();
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Takes the same steps as ConvertBitmapSourceToByteArray, except that the intermediate
        /// encoding is PNG rather than BMP; failures likewise give an empty array.
        /// </summary>
        public static byte[] ConvertPngBitmapSourceToByteArray(BitmapSource bi, ImageFormat iFormat)
        {
            byte[] result = new byte[0];

            try
            {
                var ms = new MemoryStream();
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bi));
                encoder.Save(ms);
                var btmmap = new Bitmap(ms);
                var bitmap = new Bitmap(btmmap);
                ms.Close();

                var mrgMS = new MemoryStream();
                bitmap.Save(mrgMS, iFormat);
                result = mrgMS.GetBuffer();
                mrgMS.Close();
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Converts through an in-memory BMP like ConvertBitmapSourceToByteArray, but there is no
        /// try block, so encoding or decoding errors reach the caller; the returned bitmap is the
        /// copy made from bmp.
        /// </summary>
        public static Bitmap ConvertBitmapSourceToBitmap(BitmapSource bi)
        {
            Bitmap result;
            var ms = new MemoryStream();
            var encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bi));
            encoder.Save(ms);

            var bmp = new Bitmap(ms);
            result = new Bitmap(bmp);

            return result;
        }

        /// <summary>
        /// Encodes the bitmap in iFormat into a memory stream and attaches that stream to a new
        /// BitmapImage as its StreamSource; the stream is left open here.
        /// </summary>
        public static BitmapImage ConvertBitmapToBitmapImage(Bitmap b, ImageFormat iFormat)
        {
            var result = new BitmapImage();
            result.BeginInit();
            var ms = new MemoryStream();
            b.Save(ms, iFormat);
            // Save leaves the position at the end of the written data; rewinding lets the
            // BitmapImage read the image from its first byte.
            ms.Seek(0, SeekOrigin.Begin);
            result.StreamSource = ms;
            result.EndInit();

            return result;
        }

        /// <summary>
        /// Decodes encoded image bytes into a WPF image that still works after the stream is
        /// disposed when the method returns.
        /// </summary>
        public static BitmapImage ConvertByteArrayToBitmapImage(byte[] array)
        {
            using (var ms = new System.IO.MemoryStream(array))
            {
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad makes EndInit read the whole image into memory, which is what lets the
                // using block dispose the stream before the image is used.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                return image;
            }
        }

        /// <summary>
        /// Resamples to newWidth by newHeight with bilinear interpolation, blending the four
        /// nearest source pixels for each channel, alpha included. A target dimension below 1
        /// returns null instead of a bitmap. Every target pixel is read with GetPixel and written
        /// with SetPixel.
        /// </summary>
        public static Bitmap ResizeBitmap(Bitmap bitmap, int newWidth, int newHeight)
        {
            if (newWidth < 1 || newHeight < 1) return null;
            var result = new Bitmap(newWidth, newHeight);

            // These ratios map a target coordinate to a source coordinate by multiplication.
            // Example: a source width of 4 and a new width of 3 give 1.333, so target column 1
            // samples source position 1.333.
            var widthProp = (double)bitmap.Width / (double)newWidth;
            var heightProp = (double)bitmap.Height / (double)newHeight;

            double fractionX, fractionY, oneMinusX, oneMinusY;
            int floorX, floorY;
            int x2, y2;
            Color c1 = new Color(), c2 = new Color(), c3 = new Color(), c4 = new Color();

            byte red, green, blue, alpha;
            byte redTop, redBottom, greenTop, greenBottom, blueTop, blueBottom, alphaTop, alphaBottom;

            for (int i = 0; i < result.Width; ++i)
            {
                for (int j = 0; j < result.Height; ++j)
                {
                    floorX = (int)Math.Floor(i * widthProp);
                    floorY = (int)Math.Floor(j * heightProp);

                    x2 = floorX + 1;
                    // At the last source column or row the neighbour is clamped to the pixel
                    // itself, so the blend uses that edge pixel twice and never reads past the
                    // bitmap.
                    if (x2 >= bitmap.Width) x2 = floorX;

                    y2 = floorY + 1;
                    if (y2 >= bitmap.Height) y2 = floorY;

                    // Continuing the example, 1.333 floors to column 1, x2 is column 2 and
                    // fractionX is 0.333, so the top blend is 0.667 of column 1 plus 0.333 of
                    // column 2.
                    fractionX = (i * widthProp) - floorX;
                    fractionY = (j * heightProp) - floorY;

                    oneMinusX = 1.0 - fractionX;
                    oneMinusY = 1.0 - fractionY;

                    c1 = bitmap.GetPixel(floorX, floorY);
                    c2 = bitmap.GetPixel(x2, floorY);
                    c3 = bitmap.GetPixel(floorX, y2);
                    c4 = bitmap.GetPixel(x2, y2);

                    // Each channel is blended horizontally along the top and bottom source rows,
                    // then vertically between those two results. Every cast to Byte truncates, so
                    // the intermediate values lose their fraction before the vertical blend.
                    alphaTop = (Byte)(oneMinusX * c1.A + fractionX * c2.A);
                    alphaBottom = (Byte)(oneMinusX * c3.A + fractionX * c4.A);
                    alpha = (Byte)(oneMinusY * alphaTop + fractionY * alphaBottom);

                    blueTop = (Byte)(oneMinusX * c1.B + fractionX * c2.B);
                    blueBottom = (Byte)(oneMinusX * c3.B + fractionX * c4.B);
                    blue = (Byte)(oneMinusY * blueTop + fractionY * blueBottom);

                    greenTop = (Byte)(oneMinusX * c1.G + fractionX * c2.G);
                    greenBottom = (Byte)(oneMinusX * c3.G + fractionX * c4.G);
                    green = (Byte)(oneMinusY * greenTop + fractionY * greenBottom);

                    redTop = (Byte)(oneMinusX * c1.R + fractionX * c2.R);
                    redBottom = (Byte)(oneMinusX * c3.R + fractionX * c4.R);
                    red = (Byte)(oneMinusY * redTop + fractionY * redBottom);

                    result.SetPixel(i, j, Color.FromArgb(alpha, red, green, blue));

                }
            }

            return result;
        }

        /// <summary>
        /// Builds a file-dialog filter string with one "Description (patterns)|patterns" pair for
        /// each installed GDI+ image encoder, with the pairs joined by '|'.
        /// </summary>
        public static string GetImageFormatsToFilter()
        {
            ImageCodecInfo[] imageExtensions = ImageCodecInfo.GetImageEncoders();
            String separator = String.Empty, result = String.Empty;

            foreach (var ext in imageExtensions)
            {
                // Drops the first eight characters of the codec name and turns "Codec" into
                // "Files"; the built-in encoder named "Built-in BMP Codec" gives "BMP Files". A
                // codec name shorter than eight characters makes Substring throw.
                string filterName = ext.CodecName.Substring(8).Replace("Codec", "Files").Trim();
                // The pattern appears twice, once in the label and once as the filter, for example
                // "BMP Files (*.BMP;*.DIB;*.RLE)|*.BMP;*.DIB;*.RLE". separator is empty for the
                // first pair and "|" afterwards, so the string has no leading '|'.
                result = String.Format("{0}{1}{2} ({3})|{3}", result, separator, filterName, ext.FilenameExtension);
                separator = "|";
            }
            return result;
        }

        /// <summary>
        /// Returns a new bitmap of width x and height y, filled entirely with white; x and y are
        /// sizes, not a position.
        /// </summary>
        public static Bitmap DrawFilledRectangle(int x, int y)
        {
            Bitmap bmp = new Bitmap(x, y);
            using (Graphics graph = Graphics.FromImage(bmp))
            {
                Rectangle ImageSize = new Rectangle(0, 0, x, y);
                graph.FillRectangle(System.Drawing.Brushes.White, ImageSize);
            }
            return bmp;
        }


        /// <summary>
        /// Writes the rendered WPF bitmap to filename as a single-frame PNG; File.Create overwrites
        /// an existing file, and the using block closes it even if encoding throws.
        /// </summary>
        public static void SaveRTBAsPNG(System.Windows.Media.Imaging.RenderTargetBitmap bmp, string filename)
        {


            using (FileStream stream = File.Create(filename))
            {
                System.Windows.Media.Imaging.PngBitmapEncoder encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bmp));
                encoder.Save(stream);
            }
        }


        /// <summary>
        /// Stacks the two images vertically in a new 32-bit ARGB bitmap, the first at the top and
        /// the second below it, both left-aligned and drawn at their own pixel size. A null
        /// argument throws ArgumentNullException before anything is created.
        /// </summary>
        public static Bitmap MergeTwoImages(Image firstImage, Image secondImage)
        {
            if (firstImage == null)
            {
                throw new ArgumentNullException("firstImage");
            }

            if (secondImage == null)
            {
                throw new ArgumentNullException("secondImage");
            }

            int outputImageWidth = firstImage.Width > secondImage.Width ? firstImage.Width : secondImage.Width;

            // The extra 1 leaves an undrawn one-pixel row between the images. Example: 100 by 20
            // over 80 by 30 gives a 100 by 51 result with the second image starting at y = 21; the
            // columns to the right of the narrower image stay undrawn.
            int outputImageHeight = firstImage.Height + secondImage.Height + 1;

            Bitmap outputImage = new Bitmap(outputImageWidth, outputImageHeight, PixelFormat.Format32bppArgb);

            using (Graphics graphics = Graphics.FromImage(outputImage))
            {
                // Giving a destination rectangle and a source rectangle that are both the image's
                // own size in pixels draws it one to one, without scaling by the image's
                // resolution.
                graphics.DrawImage(firstImage, new Rectangle(new Point(), firstImage.Size),
                    new Rectangle(new Point(), firstImage.Size), GraphicsUnit.Pixel);

                graphics.DrawImage(secondImage, new Rectangle(new Point(0, firstImage.Height + 1), secondImage.Size),
                    new Rectangle(new Point(), secondImage.Size), GraphicsUnit.Pixel);
            }

            return outputImage;
        }

        /// <summary>
        /// The PNG round trip keeps the bitmap's alpha channel, so the icon's transparent areas
        /// stay transparent in the BitmapImage.
        /// </summary>
        public static BitmapImage ConvertIconToImageSource(System.Drawing.Icon icon)
        {
            Bitmap b = icon.ToBitmap();

            return ImageProcessing.ConvertBitmapToBitmapImage(b, System.Drawing.Imaging.ImageFormat.Png);
        }


        /// <summary>
        /// Re-encodes the bitmap in imageFormat and decodes it again, so the result keeps only what
        /// that format preserves; the returned copy stays valid after the memory stream is
        /// disposed.
        /// </summary>
        public static Bitmap ConvertBitmapToBitmap(Bitmap bm, ImageFormat imageFormat)
        {
            using (MemoryStream iMS = new MemoryStream())
            {
                bm.Save(iMS, imageFormat);
                using (var loaded = new Bitmap(iMS))
                {
                    return new Bitmap(loaded);
                }
            }
        }

        /// <summary>
        /// Returns the predefined WPF brushes in alphabetical order, from AliceBlue to YellowGreen
        /// and including Transparent. The list is built anew on each call, so a caller can change
        /// it without affecting other callers.
        /// </summary>
        public static List<System.Windows.Media.SolidColorBrush> GetAllBrush()
        {
            List<System.Windows.Media.SolidColorBrush> szinek = new List<System.Windows.Media.SolidColorBrush>();
            szinek.Add(System.Windows.Media.Brushes.AliceBlue);
            szinek.Add(System.Windows.Media.Brushes.AntiqueWhite);
            szinek.Add(System.Windows.Media.Brushes.Aqua);
            szinek.Add(System.Windows.Media.Brushes.Aquamarine);
            szinek.Add(System.Windows.Media.Brushes.Azure);
            szinek.Add(System.Windows.Media.Brushes.Beige);
            szinek.Add(System.Windows.Media.Brushes.Bisque);
            szinek.Add(System.Windows.Media.Brushes.Black);
            szinek.Add(System.Windows.Media.Brushes.BlanchedAlmond);
            szinek.Add(System.Windows.Media.Brushes.Blue);
            szinek.Add(System.Windows.Media.Brushes.BlueViolet);
            szinek.Add(System.Windows.Media.Brushes.Brown);
            szinek.Add(System.Windows.Media.Brushes.BurlyWood);
            szinek.Add(System.Windows.Media.Brushes.CadetBlue);
            szinek.Add(System.Windows.Media.Brushes.Chartreuse);
            szinek.Add(System.Windows.Media.Brushes.Chocolate);
            szinek.Add(System.Windows.Media.Brushes.Coral);
            szinek.Add(System.Windows.Media.Brushes.CornflowerBlue);
            szinek.Add(System.Windows.Media.Brushes.Cornsilk);
            szinek.Add(System.Windows.Media.Brushes.Crimson);
            szinek.Add(System.Windows.Media.Brushes.Cyan);
            szinek.Add(System.Windows.Media.Brushes.DarkBlue);
            szinek.Add(System.Windows.Media.Brushes.DarkCyan);
            szinek.Add(System.Windows.Media.Brushes.DarkGoldenrod);
            szinek.Add(System.Windows.Media.Brushes.DarkGray);
            szinek.Add(System.Windows.Media.Brushes.DarkGreen);
            szinek.Add(System.Windows.Media.Brushes.DarkKhaki);
            szinek.Add(System.Windows.Media.Brushes.DarkMagenta);
            szinek.Add(System.Windows.Media.Brushes.DarkOliveGreen);
            szinek.Add(System.Windows.Media.Brushes.DarkOrange);
            szinek.Add(System.Windows.Media.Brushes.DarkOrchid);
            szinek.Add(System.Windows.Media.Brushes.DarkRed);
            szinek.Add(System.Windows.Media.Brushes.DarkSalmon);
            szinek.Add(System.Windows.Media.Brushes.DarkSeaGreen);
            szinek.Add(System.Windows.Media.Brushes.DarkSlateBlue);
            szinek.Add(System.Windows.Media.Brushes.DarkSlateGray);
            szinek.Add(System.Windows.Media.Brushes.DarkTurquoise);
            szinek.Add(System.Windows.Media.Brushes.DarkViolet);
            szinek.Add(System.Windows.Media.Brushes.DeepPink);
            szinek.Add(System.Windows.Media.Brushes.DeepSkyBlue);
            szinek.Add(System.Windows.Media.Brushes.DimGray);
            szinek.Add(System.Windows.Media.Brushes.DodgerBlue);
            szinek.Add(System.Windows.Media.Brushes.Firebrick);
            szinek.Add(System.Windows.Media.Brushes.FloralWhite);
            szinek.Add(System.Windows.Media.Brushes.ForestGreen);
            szinek.Add(System.Windows.Media.Brushes.Fuchsia);
            szinek.Add(System.Windows.Media.Brushes.Gainsboro);
            szinek.Add(System.Windows.Media.Brushes.GhostWhite);
            szinek.Add(System.Windows.Media.Brushes.Gold);
            szinek.Add(System.Windows.Media.Brushes.Goldenrod);
            szinek.Add(System.Windows.Media.Brushes.Gray);
            szinek.Add(System.Windows.Media.Brushes.Green);
            szinek.Add(System.Windows.Media.Brushes.GreenYellow);
            szinek.Add(System.Windows.Media.Brushes.Honeydew);
            szinek.Add(System.Windows.Media.Brushes.HotPink);
            szinek.Add(System.Windows.Media.Brushes.IndianRed);
            szinek.Add(System.Windows.Media.Brushes.Indigo);
            szinek.Add(System.Windows.Media.Brushes.Ivory);
            szinek.Add(System.Windows.Media.Brushes.Khaki);
            szinek.Add(System.Windows.Media.Brushes.Lavender);
            szinek.Add(System.Windows.Media.Brushes.LavenderBlush);
            szinek.Add(System.Windows.Media.Brushes.LawnGreen);
            szinek.Add(System.Windows.Media.Brushes.LemonChiffon);
            szinek.Add(System.Windows.Media.Brushes.LightBlue);
            szinek.Add(System.Windows.Media.Brushes.LightCoral);
            szinek.Add(System.Windows.Media.Brushes.LightCyan);
            szinek.Add(System.Windows.Media.Brushes.LightGoldenrodYellow);
            szinek.Add(System.Windows.Media.Brushes.LightGray);
            szinek.Add(System.Windows.Media.Brushes.LightGreen);
            szinek.Add(System.Windows.Media.Brushes.LightPink);
            szinek.Add(System.Windows.Media.Brushes.LightSalmon);
            szinek.Add(System.Windows.Media.Brushes.LightSeaGreen);
            szinek.Add(System.Windows.Media.Brushes.LightSkyBlue);
            szinek.Add(System.Windows.Media.Brushes.LightSlateGray);
            szinek.Add(System.Windows.Media.Brushes.LightSteelBlue);
            szinek.Add(System.Windows.Media.Brushes.LightYellow);
            szinek.Add(System.Windows.Media.Brushes.Lime);
            szinek.Add(System.Windows.Media.Brushes.LimeGreen);
            szinek.Add(System.Windows.Media.Brushes.Linen);
            szinek.Add(System.Windows.Media.Brushes.Magenta);
            szinek.Add(System.Windows.Media.Brushes.Maroon);
            szinek.Add(System.Windows.Media.Brushes.MediumAquamarine);
            szinek.Add(System.Windows.Media.Brushes.MediumBlue);
            szinek.Add(System.Windows.Media.Brushes.MediumOrchid);
            szinek.Add(System.Windows.Media.Brushes.MediumPurple);
            szinek.Add(System.Windows.Media.Brushes.MediumSeaGreen);
            szinek.Add(System.Windows.Media.Brushes.MediumSlateBlue);
            szinek.Add(System.Windows.Media.Brushes.MediumSpringGreen);
            szinek.Add(System.Windows.Media.Brushes.MediumTurquoise);
            szinek.Add(System.Windows.Media.Brushes.MediumVioletRed);
            szinek.Add(System.Windows.Media.Brushes.MidnightBlue);
            szinek.Add(System.Windows.Media.Brushes.MintCream);
            szinek.Add(System.Windows.Media.Brushes.MistyRose);
            szinek.Add(System.Windows.Media.Brushes.Moccasin);
            szinek.Add(System.Windows.Media.Brushes.NavajoWhite);
            szinek.Add(System.Windows.Media.Brushes.Navy);
            szinek.Add(System.Windows.Media.Brushes.OldLace);
            szinek.Add(System.Windows.Media.Brushes.Olive);
            szinek.Add(System.Windows.Media.Brushes.OliveDrab);
            szinek.Add(System.Windows.Media.Brushes.Orange);
            szinek.Add(System.Windows.Media.Brushes.OrangeRed);
            szinek.Add(System.Windows.Media.Brushes.Orchid);
            szinek.Add(System.Windows.Media.Brushes.PaleGoldenrod);
            szinek.Add(System.Windows.Media.Brushes.PaleGreen);
            szinek.Add(System.Windows.Media.Brushes.PaleTurquoise);
            szinek.Add(System.Windows.Media.Brushes.PaleVioletRed);
            szinek.Add(System.Windows.Media.Brushes.PapayaWhip);
            szinek.Add(System.Windows.Media.Brushes.PeachPuff);
            szinek.Add(System.Windows.Media.Brushes.Peru);
            szinek.Add(System.Windows.Media.Brushes.Pink);
            szinek.Add(System.Windows.Media.Brushes.Plum);
            szinek.Add(System.Windows.Media.Brushes.PowderBlue);
            szinek.Add(System.Windows.Media.Brushes.Purple);
            szinek.Add(System.Windows.Media.Brushes.Red);
            szinek.Add(System.Windows.Media.Brushes.RosyBrown);
            szinek.Add(System.Windows.Media.Brushes.RoyalBlue);
            szinek.Add(System.Windows.Media.Brushes.SaddleBrown);
            szinek.Add(System.Windows.Media.Brushes.Salmon);
            szinek.Add(System.Windows.Media.Brushes.SandyBrown);
            szinek.Add(System.Windows.Media.Brushes.SeaGreen);
            szinek.Add(System.Windows.Media.Brushes.SeaShell);
            szinek.Add(System.Windows.Media.Brushes.Sienna);
            szinek.Add(System.Windows.Media.Brushes.Silver);
            szinek.Add(System.Windows.Media.Brushes.SkyBlue);
            szinek.Add(System.Windows.Media.Brushes.SlateBlue);
            szinek.Add(System.Windows.Media.Brushes.SlateGray);
            szinek.Add(System.Windows.Media.Brushes.Snow);
            szinek.Add(System.Windows.Media.Brushes.SpringGreen);
            szinek.Add(System.Windows.Media.Brushes.SteelBlue);
            szinek.Add(System.Windows.Media.Brushes.Tan);
            szinek.Add(System.Windows.Media.Brushes.Teal);
            szinek.Add(System.Windows.Media.Brushes.Thistle);
            szinek.Add(System.Windows.Media.Brushes.Tomato);
            szinek.Add(System.Windows.Media.Brushes.Transparent);
            szinek.Add(System.Windows.Media.Brushes.Turquoise);
            szinek.Add(System.Windows.Media.Brushes.Violet);
            szinek.Add(System.Windows.Media.Brushes.Wheat);
            szinek.Add(System.Windows.Media.Brushes.White);
            szinek.Add(System.Windows.Media.Brushes.WhiteSmoke);
            szinek.Add(System.Windows.Media.Brushes.Yellow);
            szinek.Add(System.Windows.Media.Brushes.YellowGreen);
            return szinek;
        }

        /// <summary>
        /// Splits the int into four bytes with BitConverter.GetBytes in the machine's byte order
        /// and uses them in array order as alpha, red, green and blue. On a little-endian machine
        /// 0x11223344 yields the bytes 44, 33, 22, 11, so A = 0x44, R = 0x33, G = 0x22 and B =
        /// 0x11: the lowest-order byte becomes alpha.
        /// </summary>
        public static System.Windows.Media.Color CreateColorFromARGB(int szin)
        {
            byte[] helper = BitConverter.GetBytes(szin);
            byte A = 0, R = 0, G = 0, B = 0;
            if (helper.Length >= 1) A = helper[0];
            if (helper.Length >= 2) R = helper[1];
            if (helper.Length >= 3) G = helper[2];
            if (helper.Length >= 4) B = helper[3];
            return System.Windows.Media.Color.FromArgb(A, R, G, B);
        }

        /// <summary>
        /// Wraps the colour from CreateColorFromARGB, with the same byte order, in a new
        /// SolidColorBrush.
        /// </summary>
        public static System.Windows.Media.Brush CreateBrushFromARGB(int szin)
        {
            return new System.Windows.Media.SolidColorBrush(CreateColorFromARGB(szin));
        }
    }
}
