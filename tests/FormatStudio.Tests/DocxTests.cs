/*
 * Builds .docx bytes from documents composed by EngineTests.Compose, then checks the XML parts
 * inside the archive as plain strings.
 */
using System.IO;
using System.IO.Compression;
using FormatStudio;
using Xunit;

public class DocxTests
{
    /// <summary>
    /// Returns null when the archive has no entry by that name, which the footer-less test relies
    /// on.
    /// </summary>
    static string Part(byte[] bytes, string name)
    {
        using (var zip = new ZipArchive(new MemoryStream(bytes)))
        {
            ZipArchiveEntry entry = zip.GetEntry(name);
            if (entry == null) return null;
            using (var reader = new StreamReader(entry.Open())) return reader.ReadToEnd();
        }
    }

    [Fact]
    public void Official_document_builds_with_its_format()
    {
        byte[] bytes = Docx.Build(EngineTests.Compose("关于检查的通知\n\n请各单位认真落实。", "gov", "", new FormatOptions()));
        string document = Part(bytes, "word/document.xml");

        Assert.Contains("<w:jc w:val=\"center\"/></w:pPr><w:r><w:rPr><w:rFonts w:ascii=\"Times New Roman\" w:hAnsi=\"Times New Roman\" w:eastAsia=\"方正小标宋简体\"/><w:sz w:val=\"44\"/>", document);
        Assert.Contains("<w:spacing w:before=\"0\" w:after=\"0\" w:line=\"560\" w:lineRule=\"exact\"/><w:ind w:firstLine=\"640\" w:firstLineChars=\"200\"/><w:jc w:val=\"both\"/>", document);
        Assert.Contains("<w:footerReference w:type=\"default\" r:id=\"rId2\"/><w:pgSz w:w=\"11906\" w:h=\"16838\"/>", document);
        Assert.Contains("<w:pgMar w:top=\"2098\" w:right=\"1474\" w:bottom=\"1984\" w:left=\"1587\"", document);
        // ".*" covers the field's cached run, so the test checks the dash runs on both sides of
        // the PAGE field.
        Assert.Matches("— </w:t></w:r><w:fldSimple w:instr=\" PAGE \">.*</w:fldSimple><w:r>.*<w:t xml:space=\"preserve\"> —</w:t>", Part(bytes, "word/footer1.xml"));
        Assert.Contains("footer1.xml", Part(bytes, "[Content_Types].xml"));
        Assert.Contains("w:eastAsia=\"仿宋_GB2312\"/><w:sz w:val=\"32\"/>", Part(bytes, "word/styles.xml"));
        Assert.NotNull(Part(bytes, "_rels/.rels"));
    }

    [Fact]
    public void No_page_numbers_leave_no_footer_part()
    {
        // With PageNumber "none" the footer part, its relationship and its sectPr reference must
        // all be missing together.
        byte[] bytes = Docx.Build(EngineTests.Compose("标题\n\n正文。", "gov", "", new FormatOptions { PageNumber = "none" }));
        Assert.Null(Part(bytes, "word/footer1.xml"));
        Assert.DoesNotContain("footerReference", Part(bytes, "word/document.xml"));
        Assert.DoesNotContain("footer", Part(bytes, "word/_rels/document.xml.rels"));
    }

    [Fact]
    public void Runs_carry_bold_labels_escaped_text_and_page_breaks()
    {
        // The "---" line becomes a page-break paragraph, "摘要：" becomes a bold label run, and "[1]
        // 某书" gives the hanging-indent reference entry.
        LayoutDoc doc = EngineTests.Compose("题目\n\n摘要：A<B & C\n\n---\n\n参考文献\n\n[1] 某书", "paper", "", new FormatOptions());
        string document = Part(Docx.Build(doc), "word/document.xml");
        Assert.Contains("<w:b/><w:sz w:val=\"21\"/><w:szCs w:val=\"21\"/></w:rPr><w:t xml:space=\"preserve\">摘要：</w:t>", document);
        Assert.Contains("<w:sz w:val=\"21\"/><w:szCs w:val=\"21\"/></w:rPr><w:t xml:space=\"preserve\">A&lt;B &amp; C</w:t>", document);
        Assert.Contains("<w:p><w:r><w:br w:type=\"page\"/></w:r></w:p>", document);
        Assert.Contains("<w:ind w:left=\"360\" w:leftChars=\"200\" w:hanging=\"360\" w:hangingChars=\"200\"/>", document);
        Assert.Contains("<w:keepNext/>", document);
        // In the paper preset the references heading does not start a new page; the only page
        // break is the explicit "---".
        Assert.DoesNotContain("<w:pageBreakBefore/>", document);

        string thesis = Part(Docx.Build(EngineTests.Compose(EngineTests.Thesis, "thesis", "", new FormatOptions())), "word/document.xml");
        // The split gives one more piece than there are matches. 3 matches the thesis's two
        // chapters plus 参考文献.
        Assert.Equal(3, thesis.Split(new[] { "<w:pageBreakBefore/>" }, System.StringSplitOptions.None).Length - 1);
    }
}
