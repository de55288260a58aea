/*
 * Writes two sine tables, then converts the bitmap named by the first argument into packed bytes.
 * Each pixel is matched exactly against an eight-colour palette whose index holds blue in bit 0,
 * red in bit 1 and green in bit 2. A packed byte is 64, plus one pixel's index in bits 0-2, plus
 * another pixel's index times 8 in bits 3-5. The pixel count picks the layout. At 96 pixels,
 * pixels are paired and a one-pixel-shifted variant is also written. At 120 pixels, each byte
 * holds one pixel and a second, offset copy follows. Any other size is cut into 12-pixel-wide
 * strips laid out like the 120 case.
 */
using System;
using System.Drawing;
using System.IO;

namespace converter
{
    class Program
    {
        static void Main(string[] args)
        {
            // The same 256-byte buffer is reused for both sine tables.
            byte[] output = new byte[256];

            for (int i = 0; i < 256; i++)
            {
                // A step of 5.625 degrees gives 64 entries per cycle, so the table holds four
                // cycles with amplitude 8; e.g. i = 16 is 90 degrees and gives 8. Going through
                // sbyte stores negatives in two's complement, so -8 is written as 248.
                output[i] = (byte)(sbyte)Math.Round(8 * Math.Sin(5.625 * i * (Math.PI / 180)));
            }


            File.WriteAllBytes("sinGhost.bin", output);


            // The second table fills only 24 entries, so clearing first makes bytes 24 to 255 of
            // that 256-byte file zero.
            Array.Clear(output, 0, 256);
            

            for (int i = 0; i < 24; i++)
            {
                // Steps of 3.75 degrees span 0 to 86.25 degrees, the rising quarter-wave only, so
                // every value is non-negative and the largest is at i = 23.
                output[i] = (byte)Math.Round(24 * Math.Sin(3.75 * i * (Math.PI / 180)));
            }


            File.WriteAllBytes("sinFX.bin", output);

            // Position in this array is the colour index: blue adds 1, red 2 and green 4.
            Color[] convertColors = new Color[] { Color.FromArgb(0, 0, 0), Color.FromArgb(0, 0, 255), Color.FromArgb(255, 0, 0), Color.FromArgb(255, 0, 255), Color.FromArgb(0, 255, 0), Color.FromArgb(0, 255, 255), Color.FromArgb(255, 255, 0), Color.FromArgb(255, 255, 255) };

            Bitmap image = new Bitmap(args[0]);
            byte[] tileData;
            byte[] shiftedData;

            int cur = 0;

            int pixels = (image.Height * image.Width);

            if (pixels == 96)
            {
                // Two pixels go into each byte, giving 48 bytes. The loop reads x*2 up to column
                // 11, so it expects a 12-pixel-wide image.
                tileData = new byte[pixels / 2];
                shiftedData = new byte[pixels / 2];
                for (int y = 0; y < image.Height; y++)
                {
                    for (int x = 0; x < 6; x++)
                    {
                        Color curColor = image.GetPixel(x * 2, y);
                        for (int l = 0; l < 8; l++)
                        {
                            if (curColor == convertColors[l])
                            {
                                // The left pixel goes in bits 0-2 with bit 6 set. A pixel matching
                                // no palette colour leaves the byte as it was.
                                tileData[cur] = (byte)(l + 64);
                            }
                        }
                        curColor = image.GetPixel(x * 2 + 1, y);
                        for (int l = 0; l < 8; l++)
                        {
                            if (curColor == convertColors[l])
                            {
                                // The right pixel adds its index times 8 into bits 3-5; e.g. red
                                // then green gives 64 + 2 + 32 = 98.
                                tileData[cur] += (byte)(l * 8);
                            }
                        }

                        // shiftedData holds the same packing shifted one pixel right, pairing pixels
                        // (1,2), (3,4) and so on. The last pair has no right neighbour and is
                        // padded with black.
                        curColor = image.GetPixel(x * 2 + 1, y);
                        for (int l = 0; l < 8; l++)
                        {
                            if (curColor == convertColors[l])
                            {
                                shiftedData[cur] = (byte)(l + 64);
                            }
                        }
                        if (x < 5)
                            curColor = image.GetPixel(x * 2 + 2, y);
                        else
                            curColor = Color.FromArgb(0, 0, 0);

                        for (int l = 0; l < 8; l++)
                        {
                            if (curColor == convertColors[l])
                            {
                                shiftedData[cur] += (byte)(l * 8);
                            }
                        }
                        cur++;
                    }
                }
               

                // The unshifted pairs go to the input path plus ".bin", and the shifted set to the
                // path plus "2.bin".
                File.WriteAllBytes(args[0] + ".bin", tileData);
                File.WriteAllBytes(args[0] + "2.bin", shiftedData);
            }
            else
            {
                // This leaves room for two copies, each one byte per pixel.
                tileData = new byte[pixels * 2];

                if (pixels == 120)
                {
                    for (int y = 0; y < image.Height; y++)
                    {
                        for (int x = 0; x < image.Width; x++)
                        {
                            Color curColor = image.GetPixel(x, y);
                            for (int l = 0; l < 8; l++)
                            {
                                if (curColor == convertColors[l])
                                {
                                    // Even pixel indexes take the low slot and odd ones the high
                                    // slot. The copy in the second half takes the opposite slot,
                                    // one byte further along. E.g. a red pixel at cur 0 writes 66
                                    // at index 0 and 80 at index 121.
                                    if (cur % 2 == 0)
                                    {
                                        tileData[cur] = (byte)(l + 64);
                                        // The guard drops the copy of the last pixel, which would
                                        // land past the end. Byte 120 is never written and stays
                                        // zero.
                                        if (cur + pixels + 1 < pixels * 2)
                                            tileData[cur + pixels + 1] = (byte)((l * 8)+64);
                                    }
                                    else
                                    {
                                        tileData[cur] = (byte)((l * 8)+64);
                                        if (cur + pixels + 1 < pixels * 2)
                                            tileData[cur + pixels + 1] = (byte)(l + 64);
                                    }
                                }
                            }
                            cur++;
                        }
                    }
                    File.WriteAllBytes(args[0] + ".bin", tileData);
                }
                else
                {
                    // Other sizes are read as strips 12 pixels wide of 120 pixels each. Strip a
                    // fills its own 240-byte block, and its second copy starts 121 bytes in. No
                    // more strips are read than fit across the image width.
                    int amt = Math.Min(pixels / 120, image.Width / 12);
                    // E.g. a 48x10 image gives amt = min(4, 4) = 4 strips in a 960-byte buffer.
                    for (int a = 0; a < amt; a++)
                    {
                        // cur restarts for each strip, so indexes are relative to that strip's
                        // 240-byte block.
                        cur = 0;
                        for (int y = 0; y < image.Height; y++)
                        {
                            for (int x = 0; x < 12; x++)
                            {
                                Color curColor = image.GetPixel(x + (a * 12), y);
                                for (int l = 0; l < 8; l++)
                                {
                                    if (curColor == convertColors[l])
                                    {
                                        if (cur % 2 == 0)
                                        {
                                            tileData[(240 * a) + cur] = (byte)(l + 64);
                                            // This is the same guard as in the 120-pixel case,
                                            // relative to the block: the copy is written only
                                            // while cur is below 119.
                                            if (cur + 120 + 1 < 240)
                                                tileData[(240 * a) + cur + 120 + 1] = (byte)((l * 8) + 64);
                                        }
                                        else
                                        {
                                            tileData[(240 * a) + cur] = (byte)((l * 8) + 64);
                                            if (cur + 120 + 1 < 240)
                                                tileData[cur + (240 * a) + 120 + 1] = (byte)(l + 64);
                                        }

                                    }
                                }
                                cur++;
                            }
                        }
                    }
                    
                }
                // This writes the strip layout. The 120-pixel path also reaches this line and
                // writes the same bytes again.
                File.WriteAllBytes(args[0] + ".bin", tileData);

            }
           
        }
       
    }
}
