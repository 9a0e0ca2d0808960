// Stand-in for the Windows shell thumbnail call, which Mono does not have. A picture that
// System.Drawing can read is scaled to fit width x height; for any other file (video,
// document) the shell's frame or icon is not available and an empty bitmap of that size
// is returned, so the callers still write a thumbnail file.
using System;
using System.Drawing;

namespace QuaviZo.Helper {
    public static class WindowsThumbnailProvider {
        public static Bitmap GetThumbnail(string fileName, int width, int height, ThumbnailOptions options) {
            try {
                using (Image img = Image.FromFile(fileName)) {
                    double ratio = Math.Min((double)width / img.Width, (double)height / img.Height);
                    return new Bitmap(img, Math.Max(1, (int)(img.Width * ratio)), Math.Max(1, (int)(img.Height * ratio)));
                }
            } catch {
                return new Bitmap(width, height);
            }
        }

        public static string getVignetteVideoTempName(string name) {
            return helper.getVignetteVideoTempName(name);
        }
    }

    [Flags]
    public enum ThumbnailOptions {
        None = 0
    }
}
