// Stand-in for DevExpress's rich-text document server (DevExpress.XtraRichEdit): a Word document
// (.docx) is read as its paragraphs' text through DocumentFormat.OpenXml, searched and replaced in,
// and exported to PDF as plain text (Pdf.cs, through PDFsharp). Layout, styles and images are not
// kept: a document renderer is not rebuilt here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit.API.Native;

namespace DevExpress.XtraRichEdit
{
    public enum DocumentFormat
    {
        Undefined,
        OpenXml,
    }

    public class RichEditDocumentServer : IDisposable
    {
        public Document Document { get; private set; } = new Document(new List<StringBuilder>());

        // false when the file is missing or is not a Word document.
        public bool LoadDocument(string fileName, DocumentFormat format)
        {
            if (format != DocumentFormat.OpenXml) return false;
            try
            {
                Document = new Document(ReadParagraphs(fileName));
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidDataException || ex is FormatException || ex is OpenXmlPackageException || ex is System.Xml.XmlException)
            {
                return false;
            }
        }

        public void ExportToPdf(Stream stream, PdfExportOptions options)
        {
            PdfTextWriter.Write(stream, Document.Paragraphs.Select(p => p.ToString()), options);
        }

        public void Dispose() { }

        // Each paragraph's own runs (not those of a paragraph nested in it), tabs and breaks kept.
        static List<StringBuilder> ReadParagraphs(string fileName)
        {
            using (WordprocessingDocument doc = WordprocessingDocument.Open(fileName, false))
            {
                W.Body body = doc.MainDocumentPart?.Document.Body ?? throw new InvalidDataException(fileName + " is not a Word document");
                return body.Descendants<W.Paragraph>().Select(p => new StringBuilder(string.Concat(p.Descendants()
                    .Where(e => e.Ancestors<W.Paragraph>().First() == p)
                    .Select(e => e is W.Text ? e.InnerText : e is W.TabChar ? "\t" : e is W.Break || e is W.CarriageReturn ? "\n" : "")))).ToList();
            }
        }
    }
}

namespace DevExpress.XtraRichEdit.API.Native
{
    public enum SearchOptions
    {
        None,
    }

    // A stretch of one paragraph's text; the document's own Range covers every paragraph.
    public class DocumentRange
    {
        internal int Paragraph;
        internal int Start;
        internal int Length;

        internal DocumentRange(int paragraph, int start, int length)
        {
            Paragraph = paragraph;
            Start = start;
            Length = length;
        }
    }

    public class Document
    {
        internal readonly List<StringBuilder> Paragraphs;
        readonly List<DocumentRange> found = new List<DocumentRange>();

        internal Document(List<StringBuilder> paragraphs)
        {
            Paragraphs = paragraphs;
        }

        public DocumentRange Range => new DocumentRange(-1, 0, 0);

        // Every occurrence, ignoring case, inside the range.
        public DocumentRange[] FindAll(string textToFind, SearchOptions options, DocumentRange range)
        {
            var res = new List<DocumentRange>();
            if (string.IsNullOrEmpty(textToFind)) return res.ToArray();
            for (int i = 0; i < Paragraphs.Count; i++)
            {
                if (range.Paragraph != -1 && range.Paragraph != i) continue;
                string text = Paragraphs[i].ToString();
                int from = range.Paragraph == -1 ? 0 : range.Start;
                int to = range.Paragraph == -1 ? text.Length : range.Start + range.Length;
                for (int at = text.IndexOf(textToFind, from, StringComparison.OrdinalIgnoreCase);
                     at != -1 && at + textToFind.Length <= to;
                     at = text.IndexOf(textToFind, at + textToFind.Length, StringComparison.OrdinalIgnoreCase))
                    res.Add(new DocumentRange(i, at, textToFind.Length));
            }
            found.AddRange(res);
            return res.ToArray();
        }

        // Ranges found earlier in the same paragraph move with the text after the replacement.
        public void Replace(DocumentRange range, string text)
        {
            text = text ?? "";
            Paragraphs[range.Paragraph].Remove(range.Start, range.Length).Insert(range.Start, text);
            int delta = text.Length - range.Length;
            foreach (DocumentRange r in found)
                if (r != range && r.Paragraph == range.Paragraph && r.Start >= range.Start + range.Length)
                    r.Start += delta;
            range.Length = text.Length;
        }
    }
}
