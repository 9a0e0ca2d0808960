using System;
using System.IO;

namespace QuaviZo.sources
{
    public static class debugIO
    {
        /// <summary>
        /// Creates every folder of a file's path ('\' or '/' separated); the last part is the file
        /// and is not created. Errors are swallowed: the following write reports them.
        /// </summary>
        public static void creeTousDirectory(string filename)
        {
            try
            {
                int p = filename.LastIndexOfAny(new char[] { '\\', '/' });
                if (p > 0) Directory.CreateDirectory(filename.Substring(0, p));
            }
            catch
            {
            }
        }
    }
}
