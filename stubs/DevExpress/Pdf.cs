// Stand-in for DevExpress's PDF export options (DevExpress.XtraPrinting) and PDF processor
// (DevExpress.Pdf). The export writes text only, in Helvetica on A4 pages, uncompressed; the
// processor counts a PDF's pages but renders none: a PDF renderer is not rebuilt here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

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
        public PdfJpegImageQuality ImageQuality { get; set; } = PdfJpegImageQuality.Highest;
    }

    internal static class PdfTextWriter
    {
        const int PageWidth = 595, PageHeight = 842, Margin = 56, FontSize = 11, Leading = 14, LineChars = 80;
        const string Win1252High = "\u20AC\u0081\u201A\u0192\u201E\u2026\u2020\u2021\u02C6\u2030\u0160\u2039\u0152\u008D\u017D\u008F\u0090\u2018\u2019\u201C\u201D\u2022\u2013\u2014\u02DC\u2122\u0161\u203A\u0153\u009D\u017E\u0178";

        public static void Write(Stream stream, IEnumerable<string> paragraphs, PdfExportOptions options)
        {
            var lines = new List<string>();
            foreach (string p in paragraphs)
                foreach (string part in p.Replace("\t", "    ").Split('\n'))
                    lines.AddRange(Wrap(part));
            int perPage = (PageHeight - 2 * Margin) / Leading;
            var pages = new List<List<string>>();
            for (int i = 0; i < lines.Count || pages.Count == 0; i += perPage)
                pages.Add(lines.Skip(i).Take(perPage).ToList());

            var offsets = new List<long>();
            var buf = new MemoryStream();
            Action<string> put = s => { byte[] b = Encoding.ASCII.GetBytes(s); buf.Write(b, 0, b.Length); };
            Action<int, string> obj = (n, body) => { offsets.Add(buf.Position); put(n + " 0 obj\n" + body + "\nendobj\n"); };

            put("%PDF-1.4\n");
            string kids = string.Join(" ", pages.Select((_, i) => (5 + 2 * i) + " 0 R"));
            obj(1, "<< /Type /Catalog /Pages 2 0 R >>");
            obj(2, "<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Count + " >>");
            obj(3, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            obj(4, "<< /Title " + TextString(options.DocumentOptions.Title) + " /Author " + TextString(options.DocumentOptions.Author) + " >>");
            for (int i = 0; i < pages.Count; i++)
            {
                obj(5 + 2 * i, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + PageWidth + " " + PageHeight + "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (6 + 2 * i) + " 0 R >>");
                var content = new MemoryStream();
                Action<string> c = s => { byte[] b = Encoding.ASCII.GetBytes(s); content.Write(b, 0, b.Length); };
                c("BT /F1 " + FontSize + " Tf " + Leading + " TL " + Margin + " " + (PageHeight - Margin - FontSize) + " Td\n");
                foreach (string line in pages[i])
                {
                    c("(");
                    byte[] text = WinAnsi(line);
                    content.Write(text, 0, text.Length);
                    c(") Tj T*\n");
                }
                c("ET\n");
                offsets.Add(buf.Position);
                put((6 + 2 * i) + " 0 obj\n<< /Length " + content.Length + " >>\nstream\n");
                content.WriteTo(buf);
                put("\nendstream\nendobj\n");
            }
            long xref = buf.Position;
            put("xref\n0 " + (offsets.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long o in offsets) put(o.ToString("D10") + " 00000 n \n");
            put("trailer\n<< /Size " + (offsets.Count + 1) + " /Root 1 0 R /Info 4 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            buf.WriteTo(stream);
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

        // The line's characters in the font's WinAnsi encoding, with ( ) \ escaped.
        static byte[] WinAnsi(string text)
        {
            var res = new List<byte>();
            foreach (char ch in text)
            {
                int high = Win1252High.IndexOf(ch);
                byte b = ch >= 0x20 && ch < 0x7F || ch >= 0xA0 && ch <= 0xFF ? (byte)ch : high >= 0 ? (byte)(0x80 + high) : (byte)'?';
                if (b == '(' || b == ')' || b == '\\') res.Add((byte)'\\');
                res.Add(b);
            }
            return res.ToArray();
        }

        // A document-information string in UTF-16BE, as a hex string.
        static string TextString(string s)
        {
            var sb = new StringBuilder("<FEFF");
            foreach (char ch in s ?? "") sb.Append(((int)ch).ToString("X4"));
            return sb.Append('>').ToString();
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

        // The page objects written out in the file (those inside compressed object streams are
        // not seen).
        public void LoadDocument(string path, bool detachStreamAfterLoadComplete)
        {
            string text = Encoding.GetEncoding("iso-8859-1").GetString(File.ReadAllBytes(path));
            if (!text.StartsWith("%PDF-")) throw new InvalidDataException(path + " is not a PDF file");
            Document = new PdfDocument(Regex.Matches(text, @"/Type\s*/Page(?![A-Za-z])").Count);
        }

        public Bitmap CreateBitmap(int pageNumber, int largestEdgeLength)
        {
            throw new NotSupportedException("rendering a PDF page is not available: this stand-in for the PDF processor renders no pages");
        }

        public void Dispose() { }
    }
}
