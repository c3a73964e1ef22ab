using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
namespace Belbedor.Framework.Util
{
    public class ImageUtil
    {
        /// <summary>
        /// Returns the encoded bytes in outputFormat; an image already within size keeps its
        /// dimensions but is still re-encoded.
        /// </summary>
        public static Byte[] ResizeImageFromBytes(Byte[] original, Size size,
            ImageFormat outputFormat)
        {
            MemoryStream inputMemoryStream = new MemoryStream(original);

            Image imgToResize = Image.FromStream(inputMemoryStream);

            Image scaledImage = ResizeImage(imgToResize, size);

            MemoryStream memoryStream = new MemoryStream();

            scaledImage.Save(memoryStream, outputFormat);
            scaledImage.Dispose();
            imgToResize.Dispose();

            return memoryStream.ToArray();
        }

        /// <summary>
        /// Encodes with ImageConverter, which uses the image's own format rather than a chosen one.
        /// </summary>
        public static Byte[] ResizeImageFromFile(string path, Size size)
        {
            Image original = Image.FromFile(path);

            Image imgToResize = ResizeImage(original, size);

            ImageConverter converter = new ImageConverter();
            var output = (Byte[])converter.ConvertTo(imgToResize, typeof(Byte[]));
            imgToResize.Dispose();
            original.Dispose();


            return output;
        }

        /// <summary>
        /// Resize the image to the specified width and height.
        /// </summary>
        /// <param name="imgToResize">The image to resize.</param>
        /// <param name="size">The maximum width and height.</param>
        /// <returns>The resized image.</returns>
        public static Image ResizeImage(Image imgToResize, Size size)
        {
            //Get the image current width
            int sourceWidth = imgToResize.Width;
            //Get the image current height
            int sourceHeight = imgToResize.Height;

            //Don't upscale!
            if (sourceWidth <= size.Width && sourceHeight <= size.Height)
            {
                return imgToResize;
            }

            // The smaller ratio wins so both sides fit: 800x400 into 200x200 gives ratios 0.25 and
            // 0.5, so 200x100.
            float horisontalRatio = (float)size.Width / sourceWidth;
            float verticalRatio = (float)size.Height / sourceHeight;


            //The ratio used to calculate the new dimensions
            //The ratio must preserve the aspect ratio of the original image
            float ratio = (verticalRatio < horisontalRatio ? verticalRatio : horisontalRatio);

            //New width and height based on aspect ratio
            int newWidth = (int)(sourceWidth * ratio);
            //New height based on aspect ratio
            int newHeight = (int)(sourceHeight * ratio);


            //Create a new bitmap based on new calculated sizes
            Bitmap resizedBitMap = new Bitmap(newWidth, newHeight);

            //Create a graphics object based on the resized bitmap
            using (Graphics graphicsHandle = Graphics.FromImage(resizedBitMap))
            {
                //Set the resize quality modes to high quality
                graphicsHandle.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                //Draw the image based on the calculated new bitmap size
                graphicsHandle.DrawImage(imgToResize, 0, 0, newWidth,
                    newHeight);
            }



            //Return the resized image
            return resizedBitMap;
        }
    }
}
