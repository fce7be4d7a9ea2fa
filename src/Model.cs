/*
 * Holds the data shapes that the layout pipeline passes along: Block is what the parser reports
 * for each paragraph, Para and Run carry styled text, and LayoutDoc gathers the paragraphs, footer
 * and counts that the Word builder and plain-text output consume. A Preset sets page size and
 * margins in twips and maps paragraph kinds to PStyle values, falling back to Body. Units turns
 * millimetres and points into the twips and half-points stored in those fields. PStyle.Clone also
 * clones its FontSpec, so a copy can be changed without touching the preset it came from.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FormatStudio
{
    /// <summary>
    /// 统一的数值换算：规格里大量使用「毫米、磅」这些人类可读的单位，
    /// 这里集中一次性换成 Word 内部使用的「缇」「半磅」，避免各处自己换算导致错位。
    /// 1 毫米 = 1440 / 25.4 = 56.69 缇（Twip），1 磅 = 20 缇。
    /// </summary>
    internal static class Units
    {
        public const double TwipsPerMm = 1440.0 / 25.4;

        /// <summary>
        /// Math.Round rounds half to even by default; 210 mm gives 210 × 56.6929 = 11905.51, which
        /// becomes 11906.
        /// </summary>
        public static int Mm(double value)
        {
            return (int)Math.Round(value * TwipsPerMm);
        }

        public static int Tw(double points)
        {
            // 10.5 pt gives 210 twips.
            return (int)Math.Round(points * 20.0);
        }

        /// <summary>
        /// Half-points: 12 pt gives 24 and 10.5 pt gives 21; a value such as 10.25 pt lands on 20.5
        /// and rounds to the even 20.
        /// </summary>
        public static int HalfPt(double points)
        {
            return (int)Math.Round(points * 2.0);
        }
    }

    /// <summary>字体规格：中文字体、西文字体、字号、加粗、斜体。</summary>
    internal sealed class FontSpec
    {
        public string EastAsia = "宋体";
        public string Latin = "Times New Roman";
        public double Size = 12;
        public bool Bold;
        public bool Italic;

        public FontSpec Clone()
        {
            // Every field is a string, number or bool, so this copy shares no state with the
            // original.
            return new FontSpec { EastAsia = EastAsia, Latin = Latin, Size = Size, Bold = Bold, Italic = Italic };
        }
    }

    /// <summary>段落样式：对齐、行距、段前段后、缩进、分页等。</summary>
    internal sealed class PStyle
    {
        public string Align = "both";
        public FontSpec Font = new FontSpec();
        public bool LineExact;
        public double LineValue = 240; // 单倍 = 240 缇
        public double Before; // 段前（磅）
        public double After; // 段后（磅）
        public double FirstLineChars; // 首行缩进（字符数）
        public double LeftChars; // 左缩进
        public double RightChars; // 右缩进
        public double HangingChars; // 悬挂缩进
        public bool KeepNext; // 与下段同页
        public bool PageBreakBefore; // 段前分页
        public bool BorderBottom; // 段落下方一条线（页眉线）

        public PStyle Clone()
        {
            return new PStyle
            {
                Align = Align,
                Font = Font.Clone(),
                LineExact = LineExact,
                LineValue = LineValue,
                Before = Before,
                After = After,
                FirstLineChars = FirstLineChars,
                LeftChars = LeftChars,
                RightChars = RightChars,
                HangingChars = HangingChars,
                KeepNext = KeepNext,
                PageBreakBefore = PageBreakBefore,
                BorderBottom = BorderBottom,
            };
        }
    }

    /// <summary>页脚规格：是否显示页码、页码字号字体与样式。</summary>
    internal sealed class FooterSpec
    {
        public bool Enabled;
        public double Size = 9;
        public string EastAsia = "宋体";
        public string Latin = "Times New Roman";
        public string Format = "plain"; // plain 纯数字 / dash -1- / cn-page 第 1 页
    }

    /// <summary>一个「目标格式」的完整定义：页面大小、边距、页脚、以及各类段落的样式。</summary>
    internal sealed class Preset
    {
        public string Id = "";
        public string Name = "";
        public string Short = "";
        public string Summary = "";
        public string Family = "";
        /// <summary>
        /// The A4 defaults work out to 11906 × 16838 twips through Units.Mm; the margins start at
        /// zero until a preset sets them.
        /// </summary>
        public int PageWidth = Units.Mm(210);
        public int PageHeight = Units.Mm(297);
        public int MarginTop;
        public int MarginBottom;
        public int MarginLeft;
        public int MarginRight;
        public PStyle Body = new PStyle();
        public Dictionary<string, PStyle> Styles = new Dictionary<string, PStyle>();
        public FooterSpec Footer = new FooterSpec();

        /// <summary>
        /// An unknown kind falls back to Body. The stored object itself is returned rather than a
        /// copy, so changes made to it reach the preset.
        /// </summary>
        public PStyle Style(string kind)
        {
            PStyle style;
            if (!Styles.TryGetValue(kind, out style))
            {
                return Body;
            }
            return style;
        }
    }

    /// <summary>解析后的「段落意图」：它是什么（正文、一级标题、表格行……）。</summary>
    internal sealed class Block
    {
        public string Kind = "body";
        public string Text = "";
        public string Label = ""; // 摘要、关键词、参考文献、致谢 都可以带一个前置标签
    }

    /// <summary>段落中的一段文字，可单独指定是否加粗。</summary>
    internal sealed class Run
    {
        public string Text = "";
        public bool Bold;
        public bool BoldSet; // 为 true 时，下方的 Bold 才生效
    }

    internal sealed class Para
    {
        public string Kind = "body";
        public PStyle Style = new PStyle();
        public List<Run> Runs = new List<Run>();

        /// <summary>
        /// Joins the run texts in order and ignores their bold flags; with no runs it returns an
        /// empty string.
        /// </summary>
        public string PlainText()
        {
            var builder = new StringBuilder();
            for (int i = 0; i < Runs.Count; i++)
            {
                builder.Append(Runs[i].Text);
            }
            return builder.ToString();
        }
    }

    /// <summary>用户可调节的选项：标点、摘要标签、引号统一、页码样式等。</summary>
    internal sealed class FormatOptions
    {
        public bool Punctuation = true;
        public bool Labels = true;
        public bool Quotes = true;
        public string PageNumber = "preset"; // preset 跟随格式 / plain 纯数字 / none 不要页码

        /// <summary>
        /// Returns a fresh instance each call that holds the field defaults: punctuation, labels
        /// and quotes on, and page numbering following the preset.
        /// </summary>
        public static FormatOptions Defaults()
        {
            return new FormatOptions();
        }
    }

    /// <summary>最终交给生成器的版面文档：已经套上了具体格式的段落、页脚、统计数字。</summary>
    internal sealed class LayoutDoc
    {
        public Preset Preset;
        public List<Para> Paragraphs = new List<Para>();
        public FontSpec DefaultFont = new FontSpec();
        public FooterSpec Footer = new FooterSpec();
        public string Title = "";
        public int ParagraphCount;
        public int HeadingCount;
        public int CharacterCount;
    }
}
