/*
 * Decodes image files, draws them one below another on a single new bitmap, and writes a bitmap to
 * disk as JPEG at quality 100 through an extension method. Combine disposes each decoded input
 * after drawing it, and the caller owns the bitmap it returns.
 */
using SkiaSharp;
using System.IO;
using System.Linq;

namespace NHPB
{
    public static class ImageList
    {
        // Stacks the images top to bottom on a white bitmap as wide as the widest of them.
        public static SKBitmap Combine(string[] files)
        {
            var images = files.Select(SKBitmap.Decode).ToArray();

            // The size is the widest width by the summed heights; inputs of 40x20 and 20x30 give a
            // 40x50 bitmap.
            var result = new SKBitmap(images.Max(image => image.Width), images.Sum(image => image.Height));

            using (var canvas = new SKCanvas(result))
            {
                // Clearing first keeps the strip to the right of each narrower image white rather
                // than undefined.
                canvas.Clear(SKColors.White);

                var top = 0;

                foreach (var image in images)
                {
                    canvas.DrawBitmap(image, 0, top, SKSamplingOptions.Default);

                    // Each image starts where the previous one ended, so the second image in the
                    // example starts at row 20.
                    top += image.Height;

                    image.Dispose();
                }
            }

            return result;
        }

        public static void Save(this SKBitmap image, string file)
        {
            using (var stream = File.Create(file))
            {
                image.Encode(stream, SKEncodedImageFormat.Jpeg, 100);
            }
        }
    }
}
