/*
 * Turns raw pasted text into an ordered list of classified Block records plus counts. ToParagraphs
 * normalizes line endings, removes code-fence markers and zero-width characters, and merges
 * wrapped lines into paragraphs, while structural lines such as headings, bullets, rules,
 * abstract, keyword and reference lines stay separate. Parse then walks those paragraphs once and
 * tries its rules in a fixed order; flags for title, abstract, keywords and references make later
 * choices depend on earlier ones. Finally, blocks whose text is blank are dropped, except page
 * breaks, and the statistics are computed from what remains.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace FormatStudio
{
    /// <summary>
    /// Output of Parse; the counts are taken from the filtered block list, not from the first pass.
    /// </summary>
    internal sealed class ParseResult
    {
        public List<Block> Blocks = new List<Block>();
        public int ParagraphCount;
        /// <summary>
        /// Length of the raw input, line breaks and whitespace included, not of the block texts.
        /// </summary>
        public int CharacterCount;
        /// <summary>
        /// Counts kinds of exactly two characters starting with 'h' (h1 to h4 here); "title" is not
        /// counted.
        /// </summary>
        public int HeadingCount;
        public bool HasTitle;
    }

    internal static class Parser
    {
        private const RegexOptions O = RegexOptions.Compiled;

        /// <summary>
        /// Covers the CJK symbols and punctuation block, Extension A, the unified ideographs and
        /// the halfwidth/fullwidth forms block.
        /// </summary>
        private static readonly Regex Cjk = new Regex(@"[\u3000-\u303f\u3400-\u4dbf\u4e00-\u9fff\uff00-\uffef]", O);
        /// <summary>
        /// Needs whitespace after the hashes and at least one non-space character; group 2 excludes
        /// trailing spaces.
        /// </summary>
        private static readonly Regex MdHeading = new Regex(@"^(#{1,6})\s+(.*\S)\s*$", O);
        /// <summary>
        /// Three or more of '-', '*' or '_', which may be mixed and spaced, so "- - -" and "***"
        /// both match.
        /// </summary>
        private static readonly Regex PageBreak = new Regex(@"^([-*_]\s*){3,}$", O);
        /// <summary>
        /// The label may be bracketed and followed by a half- or full-width colon; group 1 is the
        /// rest of the line and may be empty.
        /// </summary>
        private static readonly Regex AbstractLine = new Regex(@"^(?:\[?\s*(?:内容)?摘\s*要\s*\]?\s*[:：]?|abstract\s*[:：]?)\s*(.*)$", RegexOptions.IgnoreCase | O);
        private static readonly Regex KeywordsLine = new Regex(@"^(?:\[?\s*关\s*键\s*词\s*\]?\s*[:：]?|key\s*words?\s*[:：]?)\s*(.*)$", RegexOptions.IgnoreCase | O);
        private static readonly Regex RefHeading = new Regex(@"^(?:\[?\s*参\s*考\s*文\s*献\s*\]?\s*|references?\s*[:：]?)\s*(.*)$", RegexOptions.IgnoreCase | O);
        /// <summary>
        /// Four digits inside tortoise-shell brackets, then a number and 号, anywhere in the line.
        /// </summary>
        private static readonly Regex DocNum = new Regex(@"〔\s*\d{4}\s*〕\s*\d+\s*号", O);
        private static readonly Regex H1 = new Regex(@"^([一二三四五六七八九十百]{1,3})\s*[、.．]\s*(.*)$", O);
        private static readonly Regex H2 = new Regex(@"^[（(]\s*([一二三四五六七八九十百]{1,3})\s*[)）]\s*(.*)$", O);
        private static readonly Regex H3 = new Regex(@"^(\d{1,2})\s*[、.．]\s*(.+)$", O);
        private static readonly Regex H4 = new Regex(@"^[（(]\s*(\d{1,2})\s*[)）]\s*(.+)$", O);
        /// <summary>
        /// Used before H1 by NumberedKind; the numeral may also be ASCII digits or 零/〇.
        /// </summary>
        private static readonly Regex Chapter = new Regex(@"^第\s*([一二三四五六七八九十百零〇\d]{1,3})\s*[章节篇部分]\s*(.*)$", O);
        private static readonly Regex RefItem = new Regex(@"^\[\s*(\d{1,3})\s*\]\s*(.*)$", O);
        /// <summary>
        /// Year as 2–4 Chinese numerals or 4 digits, then month and day; 日 and the surrounding
        /// parentheses are optional.
        /// </summary>
        private static readonly Regex DateLine = new Regex(@"^[（(]?\s*(?:[〇零一二三四五六七八九十]{2,4}|\d{4})\s*年\s*(?:[〇零一二三四五六七八九十]{1,2}|\d{1,2})\s*月\s*(?:[〇零一二三四五六七八九十]{1,2}|\d{1,2})\s*日?\s*[）)]?$", O);
        private static readonly Regex OrgEnd = new Regex(@"(?:委员会|人民政府|政府|局|厅|部|委|办公室|公司|集团|学校|学院|大学|研究院|中心|协会|学会|街道|镇|乡|县|市|区)$", O);
        /// <summary>
        /// One to seven names of 2–4 ideographs or middle dots, separated by commas or enumeration
        /// commas.
        /// </summary>
        private static readonly Regex AuthorLine = new Regex(@"^[\u4e00-\u9fff·]{2,4}(?:\s*[，,、]\s*[\u4e00-\u9fff·]{2,4}){0,6}$", O);
        /// <summary>
        /// Unlike SentenceEnd, this omits the ASCII period and closing brackets or quotes.
        /// </summary>
        private static readonly Regex EndingPunct = new Regex(@"[。！？；：!?;:…]$", O);
        private static readonly Regex Bullet = new Regex(@"^[-*•·]\s+(.*)$", O);
        private static readonly Regex SentenceEnd = new Regex(@"[。！？；：!?;:”""』」）)】.]$", O);
        private static readonly Regex ZeroWidth = new Regex(@"[\u200b\u200c\u200d\ufeff]", O);

        internal static bool IsCjkBoundary(char ch)
        {
            return Cjk.IsMatch(ch.ToString());
        }

        /// <summary>
        /// Glues a continuation line onto a buffered paragraph: "inter-" + "national" gives
        /// "international", either side being CJK gives no space ("这是" + "文字" gives "这是文字"), and
        /// otherwise one space is inserted ("hello" + "world" gives "hello world"). An empty next
        /// yields '\0', which is not CJK.
        /// </summary>
        private static string JoinLines(string prev, string next)
        {
            if (prev.Length == 0) return next;
            if (prev.EndsWith("-", StringComparison.Ordinal)) return prev.Substring(0, prev.Length - 1) + next;
            char a = prev[prev.Length - 1];
            char b = next.Length > 0 ? next[0] : '\0';
            if (IsCjkBoundary(a) || IsCjkBoundary(b)) return prev + next;
            return prev + " " + next;
        }

        /// <summary>
        /// True when the buffered text should close before the next line: it ends in sentence or
        /// closing punctuation, is a Markdown heading, or starts with a numbering prefix such as
        /// "一、", "(1)" or "3.", so numbered headings never absorb the following line.
        /// </summary>
        private static bool EndsSentence(string line)
        {
            if (SentenceEnd.IsMatch(line)) return true;
            if (MdHeading.IsMatch(line)) return true;
            if (Regex.IsMatch(line, @"^[（(]?[一二三四五六七八九十\d]+[、.．)）]")) return true;
            return false;
        }

        /// <summary>
        /// Leading spaces survive here; only leading tabs are removed, and callers trim before
        /// storing.
        /// </summary>
        private static string CleanLine(string line)
        {
            string s = ZeroWidth.Replace(line, "");
            s = s.TrimEnd(' ', '\t');
            s = s.TrimStart('\t');
            return s;
        }

        private static List<string> ToParagraphs(string raw)
        {
            string text = (raw ?? "").Replace("\r\n", "\n").Replace("\r", "\n");
            // Only the fence markers, with an optional language tag and newline, are removed; the
            // fenced content is parsed as ordinary text.
            text = Regex.Replace(text, @"```[a-zA-Z]*\n?", "");
            string[] lines = text.Split('\n');
            var result = new List<string>();
            var buf = new StringBuilder();
            bool bufStart = true;

            for (int i = 0; i < lines.Length; i++)
            {
                string line = CleanLine(lines[i]);
                // A blank line flushes the buffer as one paragraph.
                if (line.Trim().Length == 0)
                {
                    if (buf.ToString().Trim().Length > 0) result.Add(buf.ToString().Trim());
                    buf.Length = 0;
                    bufStart = true;
                    continue;
                }
                // Structural lines flush the buffer and become paragraphs of their own, so each
                // reference item or bullet stays separate.
                bool structureLine = MdHeading.IsMatch(line) || PageBreak.IsMatch(line)
                    || Bullet.IsMatch(line) || AbstractLine.IsMatch(line)
                    || KeywordsLine.IsMatch(line) || RefHeading.IsMatch(line) || RefItem.IsMatch(line);
                if (structureLine)
                {
                    if (buf.ToString().Trim().Length > 0) result.Add(buf.ToString().Trim());
                    buf.Length = 0;
                    result.Add(line.Trim());
                    bufStart = true;
                    continue;
                }
                // The first line of a paragraph starts the buffer unchanged.
                if (buf.Length == 0)
                {
                    buf.Append(line);
                    bufStart = false;
                    continue;
                }
                string prev = buf.ToString();
                // If the buffer already ends a sentence, it is emitted and this line starts a new
                // paragraph; otherwise this line continues it.
                if (EndsSentence(prev) && !bufStart)
                {
                    result.Add(prev.Trim());
                    buf.Length = 0;
                    buf.Append(line);
                }
                else
                {
                    // A quote's next line drops its marker; the block strips only the first one.
                    if (Regex.IsMatch(prev, @"^[>＞]")) line = Regex.Replace(line, @"^[>＞]\s*", "");
                    buf.Length = 0;
                    buf.Append(JoinLines(prev, line));
                }
                bufStart = false;
            }
            // Flushes text left when input ends without a blank line.
            if (buf.ToString().Trim().Length > 0) result.Add(buf.ToString().Trim());
            return result;
        }

        private static int CountCjk(string text)
        {
            int n = 0;
            foreach (char ch in text)
            {
                if (Cjk.IsMatch(ch.ToString())) n++;
            }
            return n;
        }

        /// <summary>
        /// Heuristic heading: 4 to 14 characters, no punctuation, brackets or digits, at least two
        /// CJK characters, no trailing particle such as 的 or 吗, and the next paragraph contains 。,
        /// ！ or ？. For example "研究背景" followed by a sentence ending in 。 passes; "背景" fails the
        /// length check, and the last paragraph never qualifies because next is empty.
        /// </summary>
        private static bool LooksLikeHeading(string text, string next)
        {
            if (text.Length > 14) return false;
            if (Regex.IsMatch(text, @"[，。；：、！？“”""''()（）\[\]【】《》0-9]")) return false;
            if (next.Length == 0 || !Regex.IsMatch(next, @"[。！？]")) return false;
            if (Regex.IsMatch(text, @"[了的吗呢吧啊]$")) return false;
            if (CountCjk(text) < 2) return false;
            if (text.Length <= 3) return false;
            return true;
        }

        /// <summary>
        /// Returns group 1, or "" when the pattern has no capturing group.
        /// </summary>
        private static string FirstGroupOrEmpty(Match match)
        {
            return match.Groups.Count > 1 ? match.Groups[1].Value : "";
        }

        /// <summary>
        /// True for an empty list or one holding only doc numbers and page breaks, so a plain-text
        /// title can only be the first content paragraph.
        /// </summary>
        private static bool OnlyStructural(List<Block> blocks)
        {
            foreach (Block b in blocks)
            {
                if (b.Kind != "docnum" && b.Kind != "pagebreak") return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the heading kind for a numbered line, or null, and reports the length of the
        /// text after the number so the caller can tell short headings from numbered sentences.
        /// </summary>
        private static string NumberedKind(string para, out int restLength)
        {
            restLength = 0;
            Match m;
            if ((m = Chapter.Match(para)).Success) { restLength = m.Groups[2].Value.Length; return "h1"; }
            if ((m = H1.Match(para)).Success) { restLength = m.Groups[2].Value.Length; return "h1"; }
            if ((m = H2.Match(para)).Success) { restLength = m.Groups[2].Value.Length; return "h2"; }
            if ((m = H4.Match(para)).Success) { restLength = m.Groups[2].Value.Length; return "h4"; }
            if ((m = H3.Match(para)).Success) { restLength = m.Groups[2].Value.Length; return "h3"; }
            return null;
        }

        public static ParseResult Parse(string raw)
        {
            List<string> paras = ToParagraphs(raw);
            var result = new ParseResult();
            List<Block> blocks = result.Blocks;
            int total = paras.Count;
            bool sawMainTitle = false;
            bool abstractDone = false;
            bool keywordsDone = false;
            bool refBodyStarted = false;

            for (int i = 0; i < total; i++)
            {
                string para = paras[i];
                // The last paragraph sees an empty next, which LooksLikeHeading rejects.
                string next = i + 1 < total ? paras[i + 1] : "";

                if (PageBreak.IsMatch(para))
                {
                    // Page breaks carry empty text; the final filter keeps them by kind.
                    blocks.Add(new Block { Kind = "pagebreak", Text = "" });
                    continue;
                }

                Match mdMatch = MdHeading.Match(para);
                if (mdMatch.Success)
                {
                    // Levels above 4 are capped, so "#####" becomes h4. Only the first level-1
                    // heading becomes the title, and only while no title has been seen.
                    int level = Math.Min(mdMatch.Groups[1].Value.Length, 4);
                    blocks.Add(new Block
                    {
                        Kind = (level == 1 && !sawMainTitle) ? "title" : "h" + level,
                        Text = mdMatch.Groups[2].Value
                    });
                    if (level == 1) sawMainTitle = true;
                    continue;
                }

                // Once the reference heading is seen, every later paragraph except page breaks and
                // Markdown headings becomes a ref block; "[ 3 ]  Foo" is normalized to "[3] Foo".
                if (refBodyStarted)
                {
                    Match rm = RefItem.Match(para);
                    blocks.Add(new Block
                    {
                        Kind = "ref",
                        Text = rm.Success ? "[" + rm.Groups[1].Value + "] " + rm.Groups[2].Value : para
                    });
                    continue;
                }

                // Only short lines count: "References:" has 11 non-space characters and qualifies.
                // The block text is always the Chinese label, whatever language the input used.
                if (RefHeading.IsMatch(para) && Regex.Replace(para, @"\s", "").Length <= 12)
                {
                    blocks.Add(new Block { Kind = "refHeading", Text = "参考文献" });
                    refBodyStarted = true;
                    continue;
                }

                Match am = AbstractLine.Match(para);
                // Only the first abstract line is taken; later ones fall through to other rules. A
                // label with nothing after it keeps the whole paragraph as text, and the English
                // label is chosen when "abstract" appears anywhere in the paragraph.
                if (am.Success && !abstractDone)
                {
                    string body = FirstGroupOrEmpty(am);
                    blocks.Add(new Block
                    {
                        Kind = "abstract",
                        Text = body.Length > 0 ? body : para,
                        Label = Regex.IsMatch(para, "abstract", RegexOptions.IgnoreCase) ? "Abstract:" : "摘要："
                    });
                    abstractDone = true;
                    continue;
                }

                Match kwm = KeywordsLine.Match(para);
                // A bare label with no keywords after it falls through to the later rules.
                if (kwm.Success && !keywordsDone && FirstGroupOrEmpty(kwm).Length > 0)
                {
                    blocks.Add(new Block
                    {
                        Kind = "keywords",
                        Text = FirstGroupOrEmpty(kwm),
                        Label = Regex.IsMatch(para, "^key", RegexOptions.IgnoreCase) ? "Key words:" : "关键词："
                    });
                    keywordsDone = true;
                    continue;
                }

                // Capped at 30 non-space characters so a long sentence citing a document number
                // stays body text.
                if (DocNum.IsMatch(para) && Regex.Replace(para, @"\s", "").Length <= 30)
                {
                    blocks.Add(new Block { Kind = "docnum", Text = para });
                    continue;
                }

                int numberedRest;
                string numbered = NumberedKind(para, out numberedRest);
                if (numbered != null)
                {
                    // More than 20 characters after the number means a numbered sentence: "一、概述"
                    // (rest 2) is h1, while "1. " followed by a 25-character sentence is body.
                    if (numberedRest > 20)
                    {
                        blocks.Add(new Block { Kind = "body", Text = para });
                        continue;
                    }
                    blocks.Add(new Block { Kind = numbered, Text = para });
                    // A numbered h1 marks the title as seen, so no later paragraph can become the
                    // plain-text title.
                    if (numbered == "h1" && !sawMainTitle) sawMainTitle = true;
                    continue;
                }

                // remaining includes the current paragraph, so the last one has remaining 1: dates
                // are recognized only in the last three paragraphs, signatures in the last four.
                int remaining = total - i;
                string trimmed = para.Trim();
                if (remaining <= 3 && DateLine.IsMatch(trimmed))
                {
                    blocks.Add(new Block { Kind = "date", Text = trimmed });
                    continue;
                }
                // Signature: up to 30 characters, ending in an organization suffix, with no
                // Chinese comma, full stop, semicolon or colon.
                if (remaining <= 4 && trimmed.Length <= 30 && OrgEnd.IsMatch(trimmed)
                    && !Regex.IsMatch(trimmed, @"[，。；：]"))
                {
                    blocks.Add(new Block { Kind = "signature", Text = trimmed });
                    continue;
                }
                // Title: the first content paragraph, up to 60 characters, not ending in sentence
                // punctuation.
                if (!sawMainTitle && OnlyStructural(blocks) && trimmed.Length <= 60 && !EndingPunct.IsMatch(trimmed))
                {
                    blocks.Add(new Block { Kind = "title", Text = trimmed });
                    sawMainTitle = true;
                    continue;
                }

                // Author lines must directly follow a title or subtitle block, and affiliations
                // directly follow an author block.
                if (sawMainTitle && blocks.Count > 0)
                {
                    Block prev = blocks[blocks.Count - 1];
                    if ((prev.Kind == "title" || prev.Kind == "subtitle")
                        && AuthorLine.IsMatch(trimmed) && para.Length <= 30)
                    {
                        blocks.Add(new Block { Kind = "author", Text = trimmed });
                        continue;
                    }
                    if (prev.Kind == "author"
                        && Regex.IsMatch(para, @"(大学|学院|学校|研究所|研究院|公司|医院|中心|实验室)")
                        && para.Length <= 60)
                    {
                        blocks.Add(new Block { Kind = "affiliation", Text = trimmed });
                        continue;
                    }
                }

                // Salutation-like lines end in a colon and stay short; lines starting with a
                // digit, even after an opening parenthesis, are excluded.
                if (Regex.IsMatch(para, @"[：:]$") && para.Length <= 40 && !Regex.IsMatch(para, @"^[（(]?\d"))
                {
                    blocks.Add(new Block { Kind = "addressee", Text = para });
                    continue;
                }

                if (Bullet.IsMatch(para))
                {
                    blocks.Add(new Block { Kind = "list", Text = para });
                    continue;
                }

                if (Regex.IsMatch(para, @"^[>＞]"))
                {
                    blocks.Add(new Block { Kind = "quote", Text = Regex.Replace(para, @"^[>＞]\s*", "") });
                    continue;
                }

                // Reached only after every other rule fails; heuristic headings always become h2.
                if (LooksLikeHeading(para, next))
                {
                    blocks.Add(new Block { Kind = "h2", Text = para });
                    continue;
                }

                blocks.Add(new Block { Kind = "body", Text = para });
            }

            // Blocks whose text is blank are dropped, but page breaks are kept despite their empty
            // text.
            var finalBlocks = new List<Block>();
            foreach (Block b in blocks)
            {
                if (b.Kind == "pagebreak" || b.Text.Trim().Length > 0) finalBlocks.Add(b);
            }
            result.Blocks = finalBlocks;
            // Page breaks are excluded from ParagraphCount; every other surviving block counts
            // once.
            result.ParagraphCount = 0;
            for (int i = 0; i < finalBlocks.Count; i++)
            {
                if (finalBlocks[i].Kind == "pagebreak") continue;
                result.ParagraphCount++;
                if (finalBlocks[i].Kind.Length == 2 && finalBlocks[i].Kind[0] == 'h') result.HeadingCount++;
                if (finalBlocks[i].Kind == "title") result.HasTitle = true;
            }
            result.CharacterCount = (raw ?? "").Length;
            return result;
        }
    }
}
