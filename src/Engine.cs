/*
 * Turns raw text into a LayoutDoc for the generator, and reads and names the files around it.
 * Compose can normalize punctuation first, then parses the text. A non-empty title argument
 * replaces the parsed title block or inserts one. Each block then becomes a Para with a cloned
 * preset style. The footer starts as a copy of the preset's and is then adjusted by the
 * page-number option. SuggestedFileName builds a .docx name from the resulting Title, and
 * ReadTextFile loads input text as UTF-8, falling back to GB18030.
 */
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace FormatStudio
{
    /// <summary>
    /// 排版引擎：全文 →（标点规范化）→ 解析 → 套上预设样式，得到交给生成器的 LayoutDoc。
    /// </summary>
    internal static class Engine
    {
        public static LayoutDoc Compose(string text, string presetId, string scenario, string title, FormatOptions options, out int corrections)
        {
            Preset preset = Presets.Resolve(presetId, scenario).Preset;
            string source = text;
            // Set up front so the out value is 0 whenever punctuation normalization is switched
            // off.
            corrections = 0;
            if (options.Punctuation)
            {
                PunctuationResult normalized = Punctuation.Normalize(source, options.Quotes);
                source = normalized.Text;
                corrections = normalized.Count;
            }
            ParseResult parsed = Parser.Parse(source);

            // The 文档标题 box wins over the parsed title, and supplies one where none was found.
            Block titleBlock = parsed.Blocks.Find(b => b.Kind == "title");
            if (!string.IsNullOrEmpty(title))
            {
                if (titleBlock == null)
                {
                    titleBlock = new Block { Kind = "title" };
                    // Inserted at index 0, so the new title paragraph comes before every parsed
                    // block.
                    parsed.Blocks.Insert(0, titleBlock);
                }
                titleBlock.Text = title;
            }

            var doc = new LayoutDoc();
            doc.Preset = preset;
            // With no title argument and no parsed title block, Title stays empty, and
            // SuggestedFileName then falls back to its default name.
            doc.Title = titleBlock == null ? "" : titleBlock.Text;
            doc.DefaultFont = preset.Body.Font.Clone();
            doc.ParagraphCount = parsed.ParagraphCount;
            doc.HeadingCount = parsed.HeadingCount;
            doc.CharacterCount = parsed.CharacterCount;
            foreach (Block block in parsed.Blocks)
            {
                // Cloned, because Preset.Style hands out the preset's own instance.
                var para = new Para { Kind = block.Kind, Style = preset.Style(block.Kind).Clone() };
                // Page-break paragraphs get no runs and keep only their kind and style.
                if (block.Kind != "pagebreak")
                {
                    // When Labels is off, the label text is dropped and only the block text is
                    // output.
                    if (options.Labels && (block.Kind == "abstract" || block.Kind == "keywords"))
                    {
                        para.Runs.Add(new Run { Text = block.Label, Bold = true, BoldSet = true });
                    }
                    para.Runs.Add(new Run { Text = block.Text });
                }
                doc.Paragraphs.Add(para);
            }

            FooterSpec footer = preset.Footer;
            // Copied field by field, so the page-number overrides below change this document's
            // footer and not the preset's.
            doc.Footer = new FooterSpec { Enabled = footer.Enabled, Size = footer.Size, EastAsia = footer.EastAsia, Latin = footer.Latin, Format = footer.Format };
            // Any other PageNumber value leaves the preset's footer settings as copied.
            if (options.PageNumber == "plain")
            {
                doc.Footer.Enabled = true;
                doc.Footer.Format = "plain";
            }
            else if (options.PageNumber == "none")
            {
                doc.Footer.Enabled = false;
            }
            return doc;
        }

        /// <summary>
        /// The title without the characters Windows forbids in file names.
        /// </summary>
        public static string SuggestedFileName(LayoutDoc doc)
        {
            // For example, "报告: 2/3" loses ':' and '/' and becomes "报告 23". Control characters
            // below 0x20 are removed as well.
            string name = Regex.Replace(doc.Title, @"[\\/:*?""<>|\x00-\x1f]", "").Trim();
            if (name.Length == 0)
            {
                name = "排版文档";
            }
            return name + ".docx";
        }

        /// <summary>
        /// A byte-order mark names the encoding; text without one is UTF-8 where its bytes allow,
        /// else GB18030, the encoding of Chinese .txt files saved as ANSI.
        /// </summary>
        public static string ReadTextFile(string path)
        {
            try
            {
                // The strict UTF8Encoding throws on invalid bytes instead of substituting
                // characters. With the last argument true, a byte-order mark can select another
                // Unicode encoding.
                using (var reader = new StreamReader(path, new UTF8Encoding(false, true), true))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (DecoderFallbackException)
            {
                // The decode error can surface partway through ReadToEnd, so the whole file is
                // read again from the start.
                return File.ReadAllText(path, Encoding.GetEncoding("GB18030"));
            }
        }
    }
}
