// Stand-in for DevExpress's PDF export options (DevExpress.XtraPrinting) and PDF processor
// (DevExpress.Pdf), over PDFsharp. The export writes text only, on A4 pages, in the typeface of
// PDFsharp's failsafe font resolver; the processor counts a PDF's pages with PDFsharp's reader but
// renders none: a PDF renderer is not rebuilt here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf.IO;
using PdfSharp.Snippets.Font;

namespace DevExpress.XtraPrinting
{
    public enum PdfJpegImageQuality
    {
        Lowest,
        Low,
        Medium,
        High,
        Highest,
    }

    public class PdfDocumentOptions
    {
        public string Author { get; set; } = "";
        public string Title { get; set; } = "";
    }

    public class PdfExportOptions
    {
        public PdfDocumentOptions DocumentOptions { get; } = new PdfDocumentOptions();
        public bool Compressed { get; set; } = true;
        /// <summary>
        /// Nothing in this stub's export reads this value, because the export writes text only,
        /// whereas DevExpress applies it to the JPEG images it puts in the PDF.
        /// </summary>
        public PdfJpegImageQuality ImageQuality { get; set; } = PdfJpegImageQuality.Highest;
    }

    internal static class PdfTextWriter
    {
        const int PageHeight = 842, Margin = 56, FontSize = 11, Leading = 14, LineChars = 80;

        public static void Write(Stream stream, IEnumerable<string> paragraphs, PdfExportOptions options)
        {
            GlobalFontSettings.FontResolver = GlobalFontSettings.FontResolver ?? new FailsafeFontResolver();
            var doc = new PdfSharp.Pdf.PdfDocument();
            doc.Info.Title = options.DocumentOptions.Title;
            doc.Info.Author = options.DocumentOptions.Author;
            doc.Options.CompressContentStreams = options.Compressed;
            var font = new XFont("Segoe WP", FontSize);
            XGraphics g = null;
            double y = 0;
            foreach (string p in paragraphs)
                foreach (string part in p.Replace("\t", "    ").Split('\n'))
                    foreach (string line in Wrap(part))
                    {
                        if (g == null || y > PageHeight - Margin)
                        {
                            g?.Dispose();
                            g = XGraphics.FromPdfPage(doc.AddPage());
                            y = Margin + FontSize;
                        }
                        g.DrawString(line, font, XBrushes.Black, Margin, y);
                        y += Leading;
                    }
            g?.Dispose();
            if (doc.PageCount == 0) doc.AddPage();
            doc.Save(stream, false);
        }

        static IEnumerable<string> Wrap(string text)
        {
            var line = new StringBuilder();
            foreach (string word in text.Split(' '))
            {
                if (line.Length > 0 && line.Length + 1 + word.Length > LineChars)
                {
                    yield return line.ToString();
                    line.Clear();
                }
                if (line.Length > 0) line.Append(' ');
                line.Append(word);
            }
            yield return line.ToString();
        }
    }
}

namespace DevExpress.Pdf
{
    public class PdfPage
    {
    }

    public class PdfDocument
    {
        internal PdfDocument(int pageCount)
        {
            Pages = Enumerable.Range(0, pageCount).Select(_ => new PdfPage()).ToList();
        }

        public IList<PdfPage> Pages { get; }
    }

    public class PdfDocumentProcessor : IDisposable
    {
        public PdfDocument Document { get; private set; }

        /// <summary>
        /// Only the page count is read, and the pages carry no content, unlike DevExpress's
        /// processor; the second argument is ignored.
        /// </summary>
        public void LoadDocument(string path, bool detachStreamAfterLoadComplete)
        {
            using (PdfSharp.Pdf.PdfDocument pdf = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                Document = new PdfDocument(pdf.PageCount);
        }

        /// <summary>
        /// DevExpress renders the page into a bitmap, but this stub always throws
        /// NotSupportedException, so every caller gets an exception instead of an image.
        /// </summary>
        public Bitmap CreateBitmap(int pageNumber, int largestEdgeLength)
        {
            throw new NotSupportedException("rendering a PDF page is not available: this stand-in for the PDF processor renders no pages");
        }

        public void Dispose() { }
    }
}
