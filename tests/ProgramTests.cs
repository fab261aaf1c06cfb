/*
 * Runs the program's entry point against temporary folders of generated JPEGs. The tests check the
 * console text, the sibling folder named with a "-" and the group count, the merged image's size
 * and colours, and the copied single images.
 */
using NHPB;
using SkiaSharp;
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace BraneVan.Tests
{
    public class ProgramTests
    {
        // Runs the program's entry point; Console.ReadKey ends it, as there is no console here.
        static string Run(params string[] args)
        {
            var output = new StringWriter();

            Console.SetOut(output);

            // Reflection wraps whatever the entry point throws, so the real exception is read from
            // InnerException.
            var error = Assert.Throws<TargetInvocationException>(() => typeof(ImageList).Assembly.EntryPoint.Invoke(null, new object[] { args }));

            // Requiring this exact type keeps any other failure during the run from passing as a
            // normal end.
            Assert.IsType<InvalidOperationException>(error.InnerException);

            return output.ToString();
        }

        static void Write(string file, int width, int height, SKColor color)
        {
            using (var image = new SKBitmap(width, height))
            {
                image.Erase(color);
                image.Save(file);
            }
        }

        static void Near(SKColor expected, SKColor actual)
        {
            // The summed channel difference must stay under 30, which allows for JPEG loss; alpha
            // is not compared.
            Assert.True(Math.Abs(expected.Red - actual.Red) + Math.Abs(expected.Green - actual.Green) + Math.Abs(expected.Blue - actual.Blue) < 30, expected + " != " + actual);
        }

        [Fact]
        public void MergesGroupsAndCopiesSingleImages()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            Directory.CreateDirectory(folder);
            // A_1 and A_2 share the prefix before "_" and form one group; B and C stand alone, and
            // C has an upper-case extension.
            Write(Path.Combine(folder, "A_1.jpg"), 40, 20, SKColors.Red);
            Write(Path.Combine(folder, "A_2.jpg"), 20, 30, SKColors.Blue);
            Write(Path.Combine(folder, "B.jpg"), 10, 10, SKColors.Green);
            Write(Path.Combine(folder, "C.JPG"), 10, 10, SKColors.Green);

            Assert.Contains("共 3 組影像", Run(folder));
            Assert.Equal(4, Directory.GetFiles(folder + "-3").Length);
            // C.JPG must still be in the source folder after the run.
            Assert.True(File.Exists(Path.Combine(folder, "C.JPG")));

            using (var merged = SKBitmap.Decode(Path.Combine(folder, "A.jpg")))
            {
                Assert.Equal(40, merged.Width);
                // Width is the larger of 40 and 20, height is 20 + 30.
                Assert.Equal(50, merged.Height);
                Near(SKColors.Red, merged.GetPixel(20, 10));
                // Point (10,35) lies in the blue image, which fills rows 20 to 49 of the first 20
                // columns; (30,35) is right of it, on the white background.
                Near(SKColors.Blue, merged.GetPixel(10, 35));
                Near(SKColors.White, merged.GetPixel(30, 35));
            }

            // A single image is checked as a byte-for-byte copy.
            Assert.Equal(File.ReadAllBytes(Path.Combine(folder + "-3", "B.jpg")), File.ReadAllBytes(Path.Combine(folder, "B.jpg")));

            Directory.Delete(folder, true);
            Directory.Delete(folder + "-3", true);
        }

        [Fact]
        public void KeepsFolderWithoutImages()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            Directory.CreateDirectory(folder);

            Assert.Contains("共 0 組影像", Run(folder));

            // A non-recursive delete fails unless the "-0" folder exists and is empty.
            Directory.Delete(folder + "-0");
        }

        [Fact]
        public void HintsWhenStartedWithoutFolder()
        {
            Assert.Contains("請將處理資料夾拖移至程序圖示上方執行", Run());
        }
    }
}
