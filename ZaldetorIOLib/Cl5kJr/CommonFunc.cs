/*
 * Converts raw byte buffers into a string and a bitmap. The string helper decodes bytes up to the
 * first zero with the system default encoding. The bitmap helper draws a one-bit-per-pixel buffer
 * as black pixels on a white image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Cl5kJr
{
    class CommonFunc
    {
        public static string ConvertByteArrayToString(byte[] bytes, int index, int count)
        {
            int i;
            for (i = index; i < index + count; i++)
            {
                if (bytes[i] == 0x00)
                {
                    break;
                }
            }
            // The length stops at the first zero byte in the range, e.g. index 2, count 5, zero at
            // 4 gives two decoded bytes.
            return System.Text.Encoding.Default.GetString(bytes, index, i - index);
        }


        public static bool ConvertByteArrayToBitmap(ref byte[] buf, out Bitmap bmp, int width, int height)
        {
            // The source is always read as 960 rows of 80 bytes, so buf must hold 76800 bytes
            // whatever width and height are.
            int m_nMax_Width = 640; /* = 80byte * 8bit */
            int m_nMax_Height = 960;
            int nCount = 0;
            
            bmp = new Bitmap(width, height);
            System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bmp);
            gr.Clear(System.Drawing.Color.White);

            try
            {
                int lin, col;
                byte tmp;
                for (int x = 0; x < m_nMax_Height; x++)
                {
                    lin = x;
                    for (int y = 0; y < m_nMax_Width / 8; y++)
                    {
                        tmp = Convert.ToByte(buf[nCount++]);
                        for (int i = 0; i < 8; i++)
                        {
                            col = y * 8 + i;
                            // Bit 7 is the leftmost pixel, so 0x80 at y=1 blackens column 8;
                            // pixels beyond width or height are skipped.
                            if (((tmp >> (7 - i)) & 0x1) > 0 && width > col && height > lin)
                                bmp.SetPixel(col, lin, Color.Black);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A buffer shorter than 76800 bytes throws here, and bmp keeps the rows drawn so
                // far.
                return false;
            }
            return true;
        }
    }
}
