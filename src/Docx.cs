/*
 * Packs a LayoutDoc into a .docx byte array entirely in memory. Build writes each XML part into a
 * zip archive in turn: content types, the package and document relationships, a styles part
 * holding the document's default font, the body, and a footer part if one is needed. Document
 * turns each paragraph's PStyle into paragraph properties, and RunProperties turns a font into run
 * properties. The footer flag has to agree in three places: the content-type override,
 * relationship rId2, and the footerReference in sectPr.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Text;

namespace FormatStudio
{
    /// <summary>
    /// 把 LayoutDoc 写成 Word 文档（.docx，即 WordprocessingML 压缩包），整包在内存里生成。
    /// </summary>
    internal static class Docx
    {
        /// <summary>
        /// Add puts this declaration in front of every part; it says UTF-8, which matches the
        /// BOM-less UTF8Encoding the parts are written with.
        /// </summary>
        const string XmlDeclaration = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n";
        const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        const string R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        const string Rels = "http://schemas.openxmlformats.org/package/2006/relationships";
        /// <summary>
        /// This is a shared prefix; each use appends a suffix, such as "document.main+xml",
        /// "styles+xml" or "footer+xml".
        /// </summary>
        const string Types = "application/vnd.openxmlformats-officedocument.wordprocessingml.";

        public static byte[] Build(LayoutDoc doc)
        {
            // The flag is read once here, so the content types and the relationships agree;
            // Document reads doc.Footer.Enabled again for sectPr.
            bool footer = doc.Footer.Enabled;
            using (var stream = new MemoryStream())
            {
                // The archive writes its directory when disposed, so the bytes are taken after.
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    // Every part needs a content type. The footer override is only emitted when
                    // the footer part itself is written, so the list never names a part the
                    // archive lacks.
                    Add(zip, "[Content_Types].xml", string.Format(
                        "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                        + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
                        + "<Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                        + "<Override PartName=\"/word/document.xml\" ContentType=\"{0}document.main+xml\"/>"
                        + "<Override PartName=\"/word/styles.xml\" ContentType=\"{0}styles+xml\"/>{1}</Types>",
                        Types, footer ? "<Override PartName=\"/word/footer1.xml\" ContentType=\"" + Types + "footer+xml\"/>" : ""));
                    Add(zip, "_rels/.rels", string.Format(
                        "<Relationships xmlns=\"{0}\"><Relationship Id=\"rId1\" Type=\"{1}/officeDocument\" Target=\"word/document.xml\"/></Relationships>",
                        Rels, R));
                    // rId1 points to the styles part and rId2 to the footer. The sectPr in
                    // Document refers to the footer by that exact "rId2", so the two ids must
                    // change together.
                    Add(zip, "word/_rels/document.xml.rels", string.Format(
                        "<Relationships xmlns=\"{0}\"><Relationship Id=\"rId1\" Type=\"{1}/styles\" Target=\"styles.xml\"/>{2}</Relationships>",
                        Rels, R, footer ? "<Relationship Id=\"rId2\" Type=\"" + R + "/footer\" Target=\"footer1.xml\"/>" : ""));
                    // The default font goes into docDefaults and never carries bold; each run
                    // still writes its own full properties.
                    Add(zip, "word/styles.xml", string.Format(
                        "<w:styles xmlns:w=\"{0}\"><w:docDefaults><w:rPrDefault><w:rPr>{1}</w:rPr></w:rPrDefault></w:docDefaults></w:styles>",
                        W, RunProperties(doc.DefaultFont, false)));
                    Add(zip, "word/document.xml", Document(doc));
                    if (footer)
                    {
                        Add(zip, "word/footer1.xml", Footer(doc.Footer));
                    }
                }
                // ToArray still works after disposing the archive has closed the MemoryStream.
                return stream.ToArray();
            }
        }

        static void Add(ZipArchive zip, string name, string xml)
        {
            // In Create mode only one entry stream can be open at a time. Disposing the writer
            // closes this entry before the next CreateEntry call.
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
            {
                writer.Write(XmlDeclaration + xml);
            }
        }

        static string Document(LayoutDoc doc)
        {
            var x = new StringBuilder();
            x.AppendFormat("<w:document xmlns:w=\"{0}\" xmlns:r=\"{1}\"><w:body>", W, R);
            foreach (Para para in doc.Paragraphs)
            {
                // A page break becomes a paragraph of its own that holds only a break run, and it
                // gets no style.
                if (para.Kind == "pagebreak")
                {
                    x.Append("<w:p><w:r><w:br w:type=\"page\"/></w:r></w:p>");
                    continue;
                }
                PStyle s = para.Style;
                // Word reads pPr children in schema order: keepNext, pageBreakBefore, pBdr, spacing, ind, jc.
                x.Append("<w:p><w:pPr>");
                if (s.KeepNext) x.Append("<w:keepNext/>");
                if (s.PageBreakBefore) x.Append("<w:pageBreakBefore/>");
                if (s.BorderBottom) x.Append("<w:pBdr><w:bottom w:val=\"single\" w:sz=\"6\" w:space=\"1\" w:color=\"auto\"/></w:pBdr>");
                // LineValue is rounded to an integer and passed through unchanged. Its meaning
                // follows lineRule: with "exact", 560 is a fixed line height.
                x.AppendFormat("<w:spacing w:before=\"{0}\" w:after=\"{1}\" w:line=\"{2}\" w:lineRule=\"{3}\"/>",
                    Units.Tw(s.Before), Units.Tw(s.After), (int)Math.Round(s.LineValue), s.LineExact ? "exact" : "auto");
                // If all four indents are zero or negative, this produces an empty "<w:ind/>".
                x.Append("<w:ind");
                Indent(x, "left", s.LeftChars, s.Font.Size);
                Indent(x, "right", s.RightChars, s.Font.Size);
                Indent(x, "firstLine", s.FirstLineChars, s.Font.Size);
                Indent(x, "hanging", s.HangingChars, s.Font.Size);
                x.AppendFormat("/><w:jc w:val=\"{0}\"/></w:pPr>", s.Align);
                foreach (Run run in para.Runs)
                {
                    // A run's own Bold applies only when BoldSet is true; otherwise the style's
                    // font decides. This lets a label such as "摘要：" be bold inside a paragraph
                    // that is not.
                    x.Append(TextRun(RunProperties(s.Font, run.BoldSet ? run.Bold : s.Font.Bold), run.Text));
                }
                x.Append("</w:p>");
            }
            // The page size and margins are written unchanged from the preset, with no conversion.
            Preset p = doc.Preset;
            // Header and footer distances are Word's defaults (1.5 cm and 1.75 cm).
            x.AppendFormat("<w:sectPr>{0}<w:pgSz w:w=\"{1}\" w:h=\"{2}\"/>"
                + "<w:pgMar w:top=\"{3}\" w:right=\"{4}\" w:bottom=\"{5}\" w:left=\"{6}\" w:header=\"851\" w:footer=\"992\" w:gutter=\"0\"/></w:sectPr>",
                doc.Footer.Enabled ? "<w:footerReference w:type=\"default\" r:id=\"rId2\"/>" : "",
                p.PageWidth, p.PageHeight, p.MarginTop, p.MarginRight, p.MarginBottom, p.MarginLeft);
            x.Append("</w:body></w:document>");
            return x.ToString();
        }

        /// <summary>
        /// The Chars value, in hundredths of a character, wins in Word; the twip value beside it
        /// serves readers that lack the Chars attributes.
        /// </summary>
        static void Indent(StringBuilder x, string side, double chars, double size)
        {
            // Values of zero or less add no attribute at all. For 2 characters the Chars attribute
            // is Math.Round(2 * 100) = 200.
            if (chars > 0)
            {
                x.AppendFormat(" w:{0}=\"{1}\" w:{0}Chars=\"{2}\"", side, Units.Tw(chars * size), (int)Math.Round(chars * 100));
            }
        }

        static string TextRun(string props, string text)
        {
            // Escape turns markup characters into entities, so "A<B & C" becomes "A&lt;B &amp; C".
            // preserve keeps leading and trailing spaces, such as the one in "— ".
            return string.Format("<w:r><w:rPr>{0}</w:rPr><w:t xml:space=\"preserve\">{1}</w:t></w:r>", props, SecurityElement.Escape(text));
        }

        static string RunProperties(FontSpec font, bool bold)
        {
            // Latin text uses one font for both ascii and hAnsi, and East Asian text uses another.
            // The same size value fills sz and szCs.
            return string.Format("<w:rFonts w:ascii=\"{0}\" w:hAnsi=\"{0}\" w:eastAsia=\"{1}\"/>{2}{3}<w:sz w:val=\"{4}\"/><w:szCs w:val=\"{4}\"/>",
                SecurityElement.Escape(font.Latin), SecurityElement.Escape(font.EastAsia),
                bold ? "<w:b/>" : "", font.Italic ? "<w:i/>" : "", Units.HalfPt(font.Size));
        }

        /// <summary>
        /// A centred PAGE field; "gongwen" sets it between 一字线 dashes, as in "— 1 —".
        /// </summary>
        static string Footer(FooterSpec spec)
        {
            // The footer's font always has Italic and bold off; only its names and size come from
            // the spec.
            string props = RunProperties(new FontSpec { EastAsia = spec.EastAsia, Latin = spec.Latin, Size = spec.Size }, false);
            // Any format other than "gongwen" gives a bare centred number.
            bool dashes = spec.Format == "gongwen";
            return string.Format("<w:ftr xmlns:w=\"{0}\"><w:p><w:pPr><w:jc w:val=\"center\"/></w:pPr>{1}<w:fldSimple w:instr=\" PAGE \">{2}</w:fldSimple>{3}</w:p></w:ftr>",
                W, dashes ? TextRun(props, "— ") : "", TextRun(props, "1"), dashes ? TextRun(props, " —") : "");
        }
    }
}
