using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace QuaviZo.Helper {
    /// <summary>
    /// Media probe of helper: width and height of a picture through System.Drawing. Other files
    /// (videos, documents) are not probed and keep 0, which the callers already handle (a video
    /// with no duration goes to getVideoDuration).
    /// </summary>
    public class tvtMediaInfos {
        public double width = 0;
        public double height = 0;
        public double mediaDuration = 0;

        public void fillInfos(string filename) {
            try {
                using (Image img = Image.FromFile(filename)) {
                    width = img.Width;
                    height = img.Height;
                }
            } catch {
            }
        }

        /// <summary>
        /// Writes source resized to sizex x sizey into dest, in the format of dest's extension.
        /// </summary>
        public static void ImageProcessing(string source, string dest, int sizex, int sizey) {
            using (Image img = Image.FromFile(source))
            using (Bitmap bmp = new Bitmap(img, sizex, sizey)) {
                string ext = Path.GetExtension(dest).ToLower();
                bmp.Save(dest, ext == ".png" ? ImageFormat.Png : ImageFormat.Jpeg);
            }
        }
    }
}
