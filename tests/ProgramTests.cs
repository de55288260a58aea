/*
 * Runs the converter executable on small generated PNG images and checks the bytes of the files it
 * writes: two 256-byte lookup tables, sinGhost.bin and sinFX.bin, plus a packed pixel file and a
 * one-pixel-shifted copy of it. Each test calls Run, which draws the image, writes it to a new
 * temporary folder, runs the converter there under mono and fails the test on a nonzero exit code.
 * In the packed bytes, each pixel's colour becomes a 3-bit code: blue 1, red 2, green 4, white 7,
 * and the 128 gray 0. Every byte traced here also carries 64.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace converter.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Each channel is 128. In the tests it always encodes as 0, the same as black.
        /// </summary>
        static readonly Color Gray = Color.FromArgb(128, 128, 128);

        // Draws a black image of the given size, lets paint set some pixels, saves it as
        // image.png in a fresh folder and runs "mono converter.exe image.png" there.
        static string Run(int width, int height, Action<Bitmap> paint)
        {
            // A random folder name keeps runs apart, because the converter writes its outputs into
            // its working directory.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            using (Bitmap image = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(image))
                    g.Clear(Color.FromArgb(0, 0, 0));
                paint(image);
                image.Save(Path.Combine(dir, "image.png"), ImageFormat.Png);
            }

            // converter.exe has to sit in the test assembly's base directory.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "converter.exe");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" image.png")
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(start))
            {
                // Standard error is read to the end before waiting, so a child that fills the pipe
                // cannot block. The text then serves as the assertion message.
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, error);
            }
            // The folder is returned and not deleted, so callers can still read the output files
            // in it.
            return dir;
        }

        [Fact]
        public void SinGhostHoldsFourCyclesOfAmplitudeEight()
        {
            byte[] table = File.ReadAllBytes(Path.Combine(Run(12, 8, image => { }), "sinGhost.bin"));

            Assert.Equal(256, table.Length);
            for (int cycle = 0; cycle < 4; cycle++)
            {
                // Each cycle is 64 entries long, so entries 16 and 48 are its quarter and
                // three-quarter points. As a signed byte, 248 is -8.
                Assert.Equal(0, table[cycle * 64]);
                Assert.Equal(8, table[cycle * 64 + 16]);
                Assert.Equal(248, table[cycle * 64 + 48]);
            }
        }

        [Fact]
        public void SinFXRisesToTwentyFourThenStaysZero()
        {
            byte[] table = File.ReadAllBytes(Path.Combine(Run(12, 8, image => { }), "sinFX.bin"));

            Assert.Equal(256, table.Length);
            Assert.Equal(0, table[0]);
            Assert.Equal(24, table[23]);
            // Entries 0 through 23 may never decrease.
            for (int i = 1; i < 24; i++)
                Assert.True(table[i] >= table[i - 1]);
            for (int i = 24; i < 256; i++)
                Assert.Equal(0, table[i]);
        }

        [Fact]
        public void TwelveByEightPacksTwoPixelsAByteAndShiftedByOne()
        {
            string dir = Run(12, 8, image =>
            {
                image.SetPixel(0, 0, Color.FromArgb(0, 0, 255));
                image.SetPixel(1, 0, Color.FromArgb(255, 0, 0));
                image.SetPixel(2, 0, Color.FromArgb(0, 255, 0));
                image.SetPixel(3, 0, Gray);
                image.SetPixel(11, 0, Color.FromArgb(255, 255, 255));
            });
            byte[] tiles = File.ReadAllBytes(Path.Combine(dir, "image.png.bin"));
            byte[] shifted = File.ReadAllBytes(Path.Combine(dir, "image.png2.bin"));

            Assert.Equal(48, tiles.Length);
            // 81 = 64 + 2*8 + 1: blue at x=0 fills the low three bits and red at x=1 fills bits 3
            // to 5. So byte k holds pixels 2k and 2k+1.
            Assert.Equal(81, tiles[0]);
            Assert.Equal(4 + 64, tiles[1]);
            // White at x=11 lands in the high field of byte 5. Byte 6 starts row 1, which is all
            // black.
            Assert.Equal(7 * 8 + 64, tiles[5]);
            Assert.Equal(64, tiles[6]);

            Assert.Equal(48, shifted.Length);
            // The shifted file pairs pixels 2k+1 and 2k+2: red (2) goes low and green (4) goes
            // high.
            Assert.Equal(2 + 4 * 8 + 64, shifted[0]);
            // Pixel 11 sits alone in the low field, with 0 above it.
            Assert.Equal(7 + 64, shifted[5]);
        }

        [Fact]
        public void TwelveByTenWritesEachPixelTwiceInOppositeLayouts()
        {
            string dir = Run(12, 10, image =>
            {
                image.SetPixel(0, 0, Color.FromArgb(255, 0, 0));
                image.SetPixel(1, 0, Color.FromArgb(0, 0, 255));
            });
            byte[] tiles = File.ReadAllBytes(Path.Combine(dir, "image.png.bin"));

            // 12*10*2 = 240: every pixel gets a byte to itself.
            Assert.Equal(240, tiles.Length);
            Assert.Equal(2 + 64, tiles[0]);
            Assert.Equal(1 * 8 + 64, tiles[1]);
            // The second copies start at 120 plus one. There red moves to the high field and blue
            // moves to the low field.
            Assert.Equal(2 * 8 + 64, tiles[121]);
            Assert.Equal(1 + 64, tiles[122]);
        }

        [Fact]
        public void WideImageIsCutIntoStripsOfTwoHundredFortyBytes()
        {
            string dir = Run(24, 10, image =>
            {
                image.SetPixel(12, 0, Color.FromArgb(255, 0, 0));
                image.SetPixel(13, 0, Color.FromArgb(0, 0, 255));
            });
            byte[] tiles = File.ReadAllBytes(Path.Combine(dir, "image.png.bin"));

            Assert.Equal(480, tiles.Length);
            Assert.Equal(64, tiles[0]);
            // Columns 12 to 23 form the second strip, at offset 240, and repeat the offsets of the
            // 12x10 test.
            Assert.Equal(2 + 64, tiles[240]);
            Assert.Equal(1 * 8 + 64, tiles[241]);
            Assert.Equal(2 * 8 + 64, tiles[361]);
            Assert.Equal(1 + 64, tiles[362]);

            // A strip's last pixel keeps its second copy out of the next strip.
            tiles = File.ReadAllBytes(Path.Combine(Run(24, 10, image =>
            {
                image.SetPixel(11, 9, Color.FromArgb(255, 0, 0));
                image.SetPixel(12, 0, Gray);
            }), "image.png.bin"));
            // Pixel (11,9) is pixel 119 of strip one. Its second copy would fall at 120 + 119 + 1
            // = 240.
            Assert.Equal(0, tiles[240]);

            // A strip taller than 10 rows is still read within the image width.
            tiles = File.ReadAllBytes(Path.Combine(Run(12, 20, image => image.SetPixel(0, 0, Color.FromArgb(255, 0, 0))), "image.png.bin"));
            Assert.Equal(480, tiles.Length);
            Assert.Equal(2 + 64, tiles[0]);
        }
    }
}
