/*
 * Checks that Punctuation.Normalize turns half-width marks in Chinese text into full-width ones,
 * counts each change, leaves English, numbers and web addresses untouched, and pairs straight
 * quotes only when its second argument is true. It also checks that Parser still recognises
 * numbered headings after the text has been normalised.
 */
using FormatStudio;
using Xunit;

public class PunctuationTests
{
    [Fact]
    public void Half_width_marks_in_Chinese_become_full_width()
    {
        PunctuationResult result = Punctuation.Normalize("第一,第二;注意:是吗?好!(备注)结束.\n下一行", false);
        Assert.Equal("第一，第二；注意：是吗？好！（备注）结束。\n下一行", result.Text);
        // The eight are , ; : ? ! ( ) and the final "."; the newline and the next line are left as
        // they are.
        Assert.Equal(8, result.Count);
        // A '.' after brackets that the same pass turned full-width ends the sentence too.
        Assert.Equal("排版需求日益增长（见附录A）。本文的代码", Punctuation.Normalize("排版需求日益增长(见附录A).本文的代码", false).Text);
    }

    [Fact]
    public void English_numbers_and_addresses_stay()
    {
        // Even with quote pairing on, commas, brackets and dots in English, decimals, thousands,
        // times and URLs are left unchanged.
        const string text = "Hello, world (really). 圆周率3.14，共1,000人，时间10:30，见 https://baike.example.com/item/排版(印刷)?from=搜索 与www.gov.cn。";
        PunctuationResult result = Punctuation.Normalize(text, true);
        Assert.Equal(text, result.Text);
        Assert.Equal(0, result.Count);
        Assert.Equal("He said \"yes\" and 'no'.", Punctuation.Normalize("He said \"yes\" and 'no'.", true).Text);
    }

    [Fact]
    public void Straight_quotes_pair_up_only_when_asked()
    {
        PunctuationResult on = Punctuation.Normalize("他说\"你好\"，又说'再见'。", true);
        Assert.Equal("他说“你好”，又说‘再见’。", on.Text);
        // Four changes: each of the two quote pairs has an opening and a closing mark.
        Assert.Equal(4, on.Count);
        Assert.Equal("他说\"你好\"。", Punctuation.Normalize("他说\"你好\"。", false).Text);
    }

    [Fact]
    public void Numbered_headings_are_still_recognised()
    {
        // The half-width "一." and "(一)" numbering must give the same block kinds before and after
        // normalising.
        const string text = "报告标题\n\n一.总体情况\n\n(一)主要工作\n\n1.第一项\n\n(1)细节\n\n正文说明内容。";
        ParseResult plain = Parser.Parse(text);
        ParseResult normalized = Parser.Parse(Punctuation.Normalize(text, true).Text);
        string[] kinds = { "title", "h1", "h2", "h3", "h4", "body" };
        Assert.Equal(kinds, plain.Blocks.ConvertAll(b => b.Kind).ToArray());
        Assert.Equal(kinds, normalized.Blocks.ConvertAll(b => b.Kind).ToArray());
        Assert.Equal("（一）主要工作", normalized.Blocks[2].Text);
        Assert.Equal("（1）细节", normalized.Blocks[4].Text);
    }
}
