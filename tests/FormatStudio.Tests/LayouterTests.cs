/*
 * Checks Layouter's plain-text output, its per-block description rows and its page estimate on
 * documents built by EngineTests.Compose or parsed straight from Parser.
 */
using System.Text;
using FormatStudio;
using Xunit;

public class LayouterTests
{
    [Fact]
    public void Plain_text_indents_body_lines()
    {
        LayoutDoc doc = EngineTests.Compose("标题\n\n第一段正文。\n\n---\n\n一、小节", "report", "", new FormatOptions());
        // CRLF is normalised first, so the split does not depend on the line ending ToPlainText
        // uses.
        string[] lines = Layouter.ToPlainText(doc).Replace("\r\n", "\n").Split('\n');
        Assert.Equal("标题", lines[0]);
        // Body lines start with two U+3000 ideographic spaces, while the title and headings are
        // not indented. The "---" break shows up as an empty line.
        Assert.Equal("\u3000\u3000第一段正文。", lines[1]);
        Assert.Equal("", lines[2]);
        Assert.Equal("一、小节", lines[3]);
    }

    [Fact]
    public void Describe_names_each_kind()
    {
        // Each row holds the block's kind, a Chinese label and the block's text; index 1 is the
        // label.
        var rows = Layouter.Describe(Parser.Parse(EngineTests.Sample).Blocks);
        Assert.Equal(new[] { "标题", "发文字号", "主送", "正文", "一级标题", "正文", "二级标题" },
            rows.GetRange(0, 7).ConvertAll(r => r[1]).ToArray());
        Assert.Equal(new[] { "signature", "落款", "XX市人民政府" }, rows[rows.Count - 2]);
        Assert.Equal("日期", rows[rows.Count - 1][1]);

        var paper = Layouter.Describe(Parser.Parse("题目\n\n摘要：本文研究排版。\n\n参考文献\n\n[1] 某书").Blocks);
        Assert.Equal(new[] { "abstract", "摘要", "摘要：本文研究排版。" }, paper[1]);
        Assert.Equal("参考文献条目", paper[3][1]);

        var quote = Layouter.Describe(Parser.Parse("题目\n\n> 引文第一行\n> 引文第二行。").Blocks);
        // The "> " markers are removed and the quoted lines are joined with no separator.
        Assert.Equal(new[] { "quote", "引用", "引文第一行引文第二行。" }, quote[1]);
    }

    [Fact]
    public void Page_estimate_grows_with_text_and_breaks()
    {
        var longText = new StringBuilder("标题\n\n");
        for (int i = 0; i < 60; i++) longText.Append("这是一段用来填满页面的正文内容，长度足够占据好几行的位置，以便估算页数。\n\n");
        int one = Layouter.EstimatePages(EngineTests.Compose("标题\n\n正文一段。", "gov", "", new FormatOptions()));
        int many = Layouter.EstimatePages(EngineTests.Compose(longText.ToString(), "gov", "", new FormatOptions()));
        int broken = Layouter.EstimatePages(EngineTests.Compose("标题\n\n正文一段。\n\n---\n\n另一页。", "gov", "", new FormatOptions()));
        Assert.Equal(1, one);
        Assert.True(many > 5, "60 paragraphs of three full lines fill more than five pages: " + many);
        // The "---" break alone adds the second page.
        Assert.Equal(2, broken);
        // 学位论文 starts each chapter and the references on a new page.
        Assert.Equal(4, Layouter.EstimatePages(EngineTests.Compose(EngineTests.Thesis, "thesis", "", new FormatOptions())));
    }
}
