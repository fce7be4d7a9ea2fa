using System;
using System.Collections.Generic;
using System.Text;

namespace FormatStudio
{
    /// <summary>
    /// 版面辅助：排版后的纯文本、识别结构的表格行、页数估算。
    /// </summary>
    internal static class Layouter
    {
        /// <summary>Each kind that Parser emits, with the name shown in the 类型 column.</summary>
        static readonly Dictionary<string, string> KindNames = new Dictionary<string, string>
        {
            { "title", "标题" }, { "subtitle", "副标题" }, { "author", "作者" }, { "affiliation", "单位" },
            { "abstract", "摘要" }, { "keywords", "关键词" },
            { "h1", "一级标题" }, { "h2", "二级标题" }, { "h3", "三级标题" }, { "h4", "四级标题" },
            { "body", "正文" }, { "list", "列表" }, { "quote", "引用" }, { "docnum", "发文字号" },
            { "addressee", "主送" }, { "signature", "落款" }, { "date", "日期" },
            { "refHeading", "参考文献" }, { "ref", "参考文献条目" }, { "pagebreak", "分页" },
        };

        /// <summary>
        /// Word's single line spacing is about 1.3 times the font size for the CJK fonts used here.
        /// </summary>
        const double SingleLine = 1.3;

        public static string ToPlainText(LayoutDoc doc)
        {
            var builder = new StringBuilder();
            foreach (Para para in doc.Paragraphs)
            {
                // A page break has no text, so it leaves an empty line without an indent.
                if (para.Kind != "pagebreak")
                {
                    builder.Append('\u3000', (int)Math.Round(para.Style.FirstLineChars));
                    builder.Append(para.PlainText());
                }
                builder.AppendLine();
            }
            return builder.ToString();
        }

        public static List<string[]> Describe(List<Block> blocks)
        {
            var rows = new List<string[]>();
            foreach (Block block in blocks)
            {
                // Parser keeps the 摘要/关键词 label apart from the text; the view shows both.
                string text = block.Kind == "abstract" || block.Kind == "keywords" ? block.Label + block.Text : block.Text;
                rows.Add(new[] { block.Kind, KindNames[block.Kind], text });
            }
            return rows;
        }

        /// <summary>
        /// Fills pages line by line: a Chinese character is one em wide, anything else half.
        /// </summary>
        public static int EstimatePages(LayoutDoc doc)
        {
            Preset preset = doc.Preset;
            double pageHeight = preset.PageHeight - preset.MarginTop - preset.MarginBottom;
            double pageWidth = preset.PageWidth - preset.MarginLeft - preset.MarginRight;
            int pages = 1;
            double used = 0;
            foreach (Para para in doc.Paragraphs)
            {
                PStyle style = para.Style;
                if (para.Kind == "pagebreak" || (style.PageBreakBefore && used > 0))
                {
                    pages++;
                    used = 0;
                }
                if (para.Kind == "pagebreak")
                {
                    continue;
                }
                double em = style.Font.Size * 20;
                double lineHeight = style.LineExact ? style.LineValue : style.LineValue / 240 * em * SingleLine;
                double ems = style.FirstLineChars;
                foreach (char ch in para.PlainText())
                {
                    ems += Parser.IsCjkBoundary(ch) ? 1 : 0.5;
                }
                int lines = Math.Max(1, (int)Math.Ceiling(ems * em / (pageWidth - (style.LeftChars + style.RightChars) * em)));
                used += Units.Tw(style.Before);
                for (int i = 0; i < lines; i++)
                {
                    if (used > 0 && used + lineHeight > pageHeight)
                    {
                        pages++;
                        used = 0;
                    }
                    used += lineHeight;
                }
                used += Units.Tw(style.After);
            }
            return pages;
        }
    }
}
