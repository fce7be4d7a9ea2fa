/*
 * Runs Engine.Compose on sample texts and checks the LayoutDoc it returns: paragraph kinds,
 * styles, choice of preset, the title box, labels, page-number footers and punctuation counts.
 * Also covers the suggested file name and reading text files in several encodings. The Compose
 * helper and the Sample and Thesis texts are shared with the Docx and Layouter tests.
 */
using System.IO;
using System.Text;
using FormatStudio;
using Xunit;

public class EngineTests
{
    /// <summary>The text that 填入示例 puts in the window.</summary>
    internal const string Sample = "关于开展2026年度安全生产大检查的通知\n\nXX府发〔2025〕18号\n\n各区县人民政府，市政府各部门：\n\n为深入贯彻落实上级关于安全生产工作的决策部署，切实加强岁末年初安全防范工作，经市政府同意，决定于2026年1月至3月在全市范围内开展安全生产大检查。现将有关事项通知如下。\n\n一、检查范围\n\n全市所有生产经营单位，重点是危险化学品、建筑施工、交通运输、消防安全、城镇燃气等行业领域。\n\n（一）危险化学品领域\n\n重点检查重大危险源监测监控、特殊作业审批、应急预案演练等情况。\n\n（二）建筑施工领域\n\n重点检查深基坑、高支模、起重机械等危险性较大的分部分项工程安全管理情况。\n\n二、工作要求\n\n（一）加强组织领导。各区县、各部门要成立相应工作机构，主要负责同志亲自部署、亲自督办，确保检查工作落到实处。\n\n（二）严格执法检查。对发现的重大隐患要挂牌督办，对违法违规行为要依法严惩，坚决防止重特大事故发生。\n\n（三）强化宣传引导。充分利用各类媒体，广泛宣传安全生产法律法规和应急知识，营造全社会关注安全的良好氛围。\n\n请各区县、各部门于2026年3月31日前将检查情况书面报市应急管理局。\n\nXX市人民政府\n\n2025年12月20日";

    /// <summary>
    /// A title, two chapters and a references list. The page counts and pageBreakBefore counts
    /// elsewhere are based on this text.
    /// </summary>
    internal const string Thesis = "排版方法研究\n\n第一章 绪论\n\n本章介绍背景。\n\n第二章 方法\n\n本章介绍方法。\n\n参考文献\n\n[1] 某书";

    /// <summary>
    /// Passes an empty scenario line and discards the correction count.
    /// </summary>
    internal static LayoutDoc Compose(string text, string presetId, string title, FormatOptions options)
    {
        int corrections;
        return Engine.Compose(text, presetId, "", title, options, out corrections);
    }

    [Fact]
    public void Sample_composed_as_an_official_document()
    {
        int corrections;
        LayoutDoc doc = Engine.Compose(Sample, "gov", "", "", new FormatOptions(), out corrections);

        // The sample already uses full-width punctuation, so normalising changes nothing.
        Assert.Equal(0, corrections);
        Assert.Equal("关于开展2026年度安全生产大检查的通知", doc.Title);
        Assert.Equal(new[] { "title", "docnum", "addressee", "body", "h1" }, doc.Paragraphs.GetRange(0, 5).ConvertAll(p => p.Kind).ToArray());
        Assert.Equal("date", doc.Paragraphs[doc.Paragraphs.Count - 1].Kind);
        Assert.Equal("方正小标宋简体", doc.Paragraphs[0].Style.Font.EastAsia);
        Para body = doc.Paragraphs[3];
        Assert.True(body.Style.LineExact);
        Assert.Equal(560, body.Style.LineValue);
        Assert.Equal(2, body.Style.FirstLineChars);
        Assert.Equal("仿宋_GB2312", doc.DefaultFont.EastAsia);
        Assert.True(doc.Footer.Enabled);
        Assert.Equal("gongwen", doc.Footer.Format);
        // The expected 4 matches 一、 and 二、 plus the two short （一）/（二） lines under 一、; the longer
        // numbered paragraphs under 二、 are not expected to count.
        Assert.Equal(4, doc.HeadingCount);
    }

    [Fact]
    public void Scenario_line_picks_the_preset()
    {
        int corrections;
        // With presetId "auto" the scenario line picks the preset, and an empty scenario line
        // falls back to "report".
        Assert.Equal("paper", Engine.Compose("正文一段。", "auto", "期刊论文投稿", "", new FormatOptions(), out corrections).Preset.Id);
        Assert.Equal("business", Engine.Compose("正文一段。", "auto", "商业计划书", "", new FormatOptions(), out corrections).Preset.Id);
        Assert.Equal("report", Engine.Compose("正文一段。", "auto", "", "", new FormatOptions(), out corrections).Preset.Id);
    }

    [Fact]
    public void Styles_are_copies_of_the_preset()
    {
        LayoutDoc doc = Compose("标题\n\n正文一段。", "paper", "", new FormatOptions());
        // Changing a paragraph's font must leave the shared preset at 12.
        doc.Paragraphs[1].Style.Font.Size = 40;
        Assert.Equal(12, Presets.Get("paper").Body.Font.Size);
    }

    [Fact]
    public void Title_box_replaces_or_supplies_the_title()
    {
        LayoutDoc replaced = Compose("旧标题\n\n正文一段。", "paper", "新标题", new FormatOptions());
        Assert.Equal("新标题", replaced.Title);
        Assert.Equal("新标题", replaced.Paragraphs[0].PlainText());
        // A replaced title keeps the count at 2, while a supplied title adds a paragraph, giving
        // 3.
        Assert.Equal(2, replaced.Paragraphs.Count);

        LayoutDoc inserted = Compose("这是第一句话。\n\n这是第二句话。", "paper", "补上的标题", new FormatOptions());
        Assert.Equal("title", inserted.Paragraphs[0].Kind);
        Assert.Equal("补上的标题", inserted.Paragraphs[0].PlainText());
        Assert.Equal(3, inserted.Paragraphs.Count);

        LayoutDoc none = Compose("这是第一句话。", "paper", "", new FormatOptions());
        // A single sentence with an empty title box gives no title.
        Assert.Equal("", none.Title);
    }

    [Fact]
    public void Abstract_label_is_a_bold_run_only_when_asked()
    {
        const string text = "研究题目\n\n摘要：本文研究排版。\n\n关键词：排版；格式";
        LayoutDoc on = Compose(text, "paper", "", new FormatOptions());
        Para abstractPara = on.Paragraphs[1];
        Assert.Equal(2, abstractPara.Runs.Count);
        Assert.Equal("摘要：", abstractPara.Runs[0].Text);
        Assert.True(abstractPara.Runs[0].Bold && abstractPara.Runs[0].BoldSet);
        Assert.Equal("关键词：排版；格式", on.Paragraphs[2].PlainText());

        LayoutDoc off = Compose(text, "paper", "", new FormatOptions { Labels = false });
        // With Labels off the abstract paragraph keeps only its content, without "摘要：", and the
        // keyword paragraph stays a single run.
        Assert.Equal("本文研究排版。", off.Paragraphs[1].PlainText());
        Assert.Single(off.Paragraphs[2].Runs);
    }

    [Theory]
    [InlineData("letter", "preset", false, "plain")]
    [InlineData("letter", "plain", true, "plain")]
    [InlineData("gov", "none", false, "gongwen")]
    public void Page_number_option_sets_the_footer(string presetId, string pageNumber, bool enabled, string format)
    {
        // "preset" keeps the preset's footer, "plain" turns on a plain number, and "none" turns
        // the footer off but leaves the format as it was.
        LayoutDoc doc = Compose("正文一段。", presetId, "", new FormatOptions { PageNumber = pageNumber });
        Assert.Equal(enabled, doc.Footer.Enabled);
        Assert.Equal(format, doc.Footer.Format);
        // The preset's own footer is left as it was.
        Assert.False(Presets.Get("letter").Footer.Enabled);
        Assert.True(Presets.Get("gov").Footer.Enabled);
    }

    [Fact]
    public void Punctuation_option_counts_corrections_and_can_be_off()
    {
        int corrections;
        LayoutDoc on = Engine.Compose("你好,世界.", "report", "", "", new FormatOptions(), out corrections);
        // Both the "," and the final "." count as corrections.
        Assert.Equal(2, corrections);
        Assert.Equal("你好，世界。", on.Paragraphs[0].PlainText());

        LayoutDoc off = Engine.Compose("你好,世界.", "report", "", "", new FormatOptions { Punctuation = false }, out corrections);
        Assert.Equal(0, corrections);
        Assert.Equal("你好,世界.", off.Paragraphs[0].PlainText());
    }

    [Fact]
    public void Suggested_file_name_drops_forbidden_characters()
    {
        // "/", ":", "*" and "?" are removed and ".docx" is added. An empty title falls back to a
        // fixed default name.
        Assert.Equal("关于ab的通知.docx", Engine.SuggestedFileName(new LayoutDoc { Title = "关于a/b:的*通知?" }));
        Assert.Equal("排版文档.docx", Engine.SuggestedFileName(new LayoutDoc { Title = "" }));
    }

    [Fact]
    public void Text_files_are_read_as_utf8_or_gb18030()
    {
        // GB18030 is only available through GetEncoding after the code-pages provider is
        // registered.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        string path = Path.GetTempFileName();
        try
        {
            File.WriteAllBytes(path, Encoding.GetEncoding("GB18030").GetBytes("中文标题\r\n正文。"));
            Assert.Equal("中文标题\r\n正文。", Engine.ReadTextFile(path));
            File.WriteAllBytes(path, Encoding.UTF8.GetBytes("中文标题"));
            Assert.Equal("中文标题", Engine.ReadTextFile(path));
            // WriteAllText with Encoding.Unicode writes a BOM, so this checks BOM-marked UTF-16 as
            // well.
            File.WriteAllText(path, "中文", Encoding.Unicode);
            Assert.Equal("中文", Engine.ReadTextFile(path));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
