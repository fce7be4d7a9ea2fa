/*
 * Builds a fixed catalogue of eight A4 document formatting presets and chooses one for a request.
 * All builds the list once and caches it. Get and Ids read from that list. Resolve picks a preset
 * in three stages: an explicitly named id, then the first keyword rule whose word appears in the
 * scenario text, then the report preset. Each preset builder follows the same sequence: Begin sets
 * the page size, Page sets the margins, and every paragraph style is derived from one body style
 * via StyleOps.Ov. The builder then sets a footer and passes the preset through Normalize, which
 * fills in any style kind the builder left out.
 */
using System;
using System.Collections.Generic;

namespace FormatStudio
{
    internal static class Presets
    {
        /// <summary>
        /// Cache behind All; it stays null until the first read of All and then holds the same list
        /// instance for every later call.
        /// </summary>
        static List<Preset> all;

        /// <summary>
        /// Returns the same list object on every call, so any change a caller makes to it is seen
        /// by Get, Ids and Resolve afterwards.
        /// </summary>
        public static List<Preset> All
        {
            get
            {
                if (all == null)
                {
                    // The insertion order below matters: it is the order Ids reports, and the
                    // first entry (Paper) is Get's fallback for unknown ids.
                    all = new List<Preset>();
                    all.Add(Paper());
                    all.Add(Thesis());
                    all.Add(Gov());
                    all.Add(Report());
                    all.Add(News());
                    all.Add(Business());
                    all.Add(Letter());
                    all.Add(Resume());
                }
                return all;
            }
        }

        /// <summary>
        /// Linear, case-insensitive match on Id; for example Get("GOV") returns the gov preset. An
        /// unknown, empty or null id returns the first preset rather than null.
        /// </summary>
        public static Preset Get(string id)
        {
            List<Preset> list = All;
            for (int i = 0; i < list.Count; i++)
                if (string.Equals(list[i].Id, id, StringComparison.OrdinalIgnoreCase)) return list[i];
            // Fallback for no match: list[0] is the Paper preset, so callers never receive null.
            return list[0];
        }

        /// <summary>
        /// Produces one more entry than there are presets: "auto" at index 0, then each preset id
        /// in All order, giving nine ids for the eight presets.
        /// </summary>
        public static string[] Ids()
        {
            List<Preset> list = All;
            // The extra slot holds the "auto" pseudo-id, which Resolve treats as "choose by
            // scenario".
            string[] ids = new string[list.Count + 1];
            ids[0] = "auto";
            for (int i = 0; i < list.Count; i++) ids[i + 1] = list[i].Id;
            return ids;
        }

        /// <summary>
        /// Explicit id first, then keyword rules, then the report fallback. Matched is false only
        /// on that fallback. Reason is a display string that explains which stage decided.
        /// </summary>
        public static ResolvedPreset Resolve(string presetId, string scenario)
        {
            ResolvedPreset res = new ResolvedPreset();
            // "auto" and "custom" are compared case-sensitively and skip the explicit lookup. An
            // id that names no preset also falls through to keyword matching, unlike Get, which
            // would return Paper.
            if (!string.IsNullOrEmpty(presetId) && presetId != "auto" && presetId != "custom")
            {
                List<Preset> list = All;
                for (int i = 0; i < list.Count; i++)
                    if (string.Equals(list[i].Id, presetId, StringComparison.OrdinalIgnoreCase))
                    {
                        res.Preset = list[i];
                        res.Matched = true;
                        res.Reason = "手动指定";
                        return res;
                    }
            }
            // A null scenario becomes empty, so no keyword can match and the report fallback is
            // used.
            string scn = scenario ?? "";
            // Rules are tried in table order, and within a rule the words are tried in order; the
            // first ordinal substring hit wins. For example, "毕业论文答辩" matches nothing in the gov
            // rule, then hits "毕业论文" in the thesis rule, so thesis wins even though the later
            // paper rule's "论文" would also match.
            for (int r = 0; r < ScenarioRules.Length; r++)
            {
                ScenarioRule rule = ScenarioRules[r];
                for (int w = 0; w < rule.Words.Length; w++)
                {
                    if (scn.IndexOf(rule.Words[w], StringComparison.Ordinal) >= 0)
                    {
                        // Goes through Get so the rule's id string is turned into the preset
                        // object; every id in ScenarioRules is one that All contains.
                        Preset p = Get(rule.PresetId);
                        res.Preset = p;
                        res.Matched = true;
                        // The reason names the exact word that matched and the chosen preset's
                        // display name.
                        res.Reason = "关键词「" + rule.Words[w] + "」→ " + p.Name;
                        return res;
                    }
                }
            }
            // Depends on a preset with id "report" existing; if that id changed, Get would
            // silently return Paper here instead.
            res.Preset = Get("report");
            res.Matched = false;
            res.Reason = "未识别到明确场景，使用通用「工作总结 / 汇报」格式";
            return res;
        }

        /// <summary>
        /// Pairs a preset id with the keywords that select it; params lets each rule list its words
        /// inline.
        /// </summary>
        sealed class ScenarioRule
        {
            public string PresetId;
            public string[] Words;
            public ScenarioRule(string presetId, params string[] words) { PresetId = presetId; Words = words; }
        }

        /// <summary>
        /// Array order is the priority order, so earlier rules shadow later ones. For example,
        /// "项目总结" reaches the report rule's "总结" before the final business rule's "项目", so it
        /// resolves to report. Business appears twice so that its two narrow words can sit ahead of
        /// the letter rule while the rest stay last.
        /// </summary>
        static readonly ScenarioRule[] ScenarioRules = new ScenarioRule[]
        {
            new ScenarioRule("gov", "公文", "机关", "请示", "通知", "通报", "批复", "意见", "决定", "公告", "通告", "纪要", "党委", "政府", "红头", "发文", "部委", "事业单位", "上行文", "下行文"),
            new ScenarioRule("thesis", "学位", "毕业论文", "毕业设计", "硕士", "博士", "本科论文", "开题", "答辩"),
            new ScenarioRule("paper", "论文", "期刊", "投稿", "摘要", "关键词", "参考文献", "学术", "文献综述", "研究"),
            new ScenarioRule("news", "新闻", "通讯", "报道", "采访", "稿件", "媒体", "宣传稿", "消息稿", "公众号"),
            new ScenarioRule("resume", "简历", "求职", "个人陈述", "自我介绍", "履历"),
            // Ahead of the letter rule, whose "书" would otherwise take these.
            new ScenarioRule("business", "计划书", "报告书"),
            new ScenarioRule("letter", "申请", "信函", "申请书", "感谢信", "邀请函", "致", "书"),
            new ScenarioRule("report", "总结", "汇报", "述职", "工作报告", "情况说明", "自查", "整改", "年度"),
            new ScenarioRule("business", "方案", "商业", "策划", "可行性", "项目", "市场", "运营", "商业计划")
        };

        // 默认样式继承 body，预设未定义时兜底
        static Preset Normalize(Preset preset)
        {
            // Runs after each builder has made its own assignments, so it only supplies kinds the
            // preset left undefined. Paper defines quote, so the quote default here is discarded;
            // Gov does not, so Gov's quote becomes its body style with two-character left and
            // right indents.
            PStyle body = preset.Body;
            AddDefault(preset, "subtitle", StyleOps.Ov(body, s => { s.Align = "center"; s.FirstLineChars = 0; }));
            AddDefault(preset, "author", StyleOps.Ov(body, s => { s.Align = "center"; s.FirstLineChars = 0; }));
            AddDefault(preset, "affiliation", StyleOps.Ov(body, s => { s.Align = "center"; s.FirstLineChars = 0; s.Font.Size = 9; }));
            AddDefault(preset, "docnum", StyleOps.Ov(body, s => { s.Align = "center"; s.FirstLineChars = 0; }));
            AddDefault(preset, "addressee", StyleOps.Ov(body, s => { s.Align = "left"; s.FirstLineChars = 0; }));
            AddDefault(preset, "quote", StyleOps.Ov(body, s => { s.LeftChars = 2; s.RightChars = 2; }));
            AddDefault(preset, "list", StyleOps.Ov(body, s => { s.FirstLineChars = 0; s.LeftChars = 2; }));
            AddDefault(preset, "signature", StyleOps.Ov(body, s => { s.Align = "right"; s.FirstLineChars = 0; s.RightChars = 2; }));
            AddDefault(preset, "date", StyleOps.Ov(body, s => { s.Align = "right"; s.FirstLineChars = 0; s.RightChars = 2; }));
            AddDefault(preset, "note", StyleOps.Ov(body, s => { s.Font.Size = 9; }));
            AddDefault(preset, "refHeading", StyleOps.Ov(body, s => { s.FirstLineChars = 0; s.KeepNext = true; }));
            AddDefault(preset, "ref", StyleOps.Ov(body, s => { s.FirstLineChars = 0; s.HangingChars = 2; s.LeftChars = 2; }));
            return preset;
        }

        /// <summary>
        /// Existing entries always win. The style argument is still built by the caller before this
        /// check, even when it is then thrown away.
        /// </summary>
        static void AddDefault(Preset preset, string kind, PStyle style)
        {
            if (!preset.Styles.ContainsKey(kind)) preset.Styles[kind] = style;
        }

        /// <summary>
        /// Every preset gets an A4 page (210 × 297 mm converted by Units.Mm). Margins are left
        /// unset here, so Page must be called next.
        /// </summary>
        static Preset Begin(string id, string name, string shortName, string family, string summary)
        {
            return new Preset
            {
                Id = id, Name = name, Short = shortName, Family = family, Summary = summary,
                PageWidth = Units.Mm(210), PageHeight = Units.Mm(297)
            };
        }

        /// <summary>
        /// Argument order is top, bottom, left, right, in millimetres. For Gov's (37, 35, 28, 26)
        /// the text block is 210−28−26 = 156 mm wide and 297−37−35 = 225 mm tall, which is the
        /// 156×225 mm stated in its summary.
        /// </summary>
        static void Page(Preset preset, double top, double bottom, double left, double right)
        {
            preset.MarginTop = Units.Mm(top);
            preset.MarginBottom = Units.Mm(bottom);
            preset.MarginLeft = Units.Mm(left);
            preset.MarginRight = Units.Mm(right);
        }

        /// <summary>
        /// Always returns an enabled footer with fixed East Asian and Latin fonts. Only the size
        /// and the format keyword vary between presets; Letter and Resume build a disabled
        /// FooterSpec directly instead.
        /// </summary>
        static FooterSpec Foot(double size, string format)
        {
            return new FooterSpec { Enabled = true, Size = size, EastAsia = "宋体", Latin = "Times New Roman", Format = format };
        }

        // ------------------------------------------------------------------
        //  预设定义
        // ------------------------------------------------------------------
        static Preset Paper()
        {
            // The summaries pair a body line value of 360 with 1.5× spacing, and Resume pairs 300
            // with 1.25×, which is a scale of 240 per single line. The trailing 2 lines up with
            // the two-character first-line indent.
            Preset p = Begin("paper", "学术论文", "论文", "academic", "标题黑体二号居中，正文宋体小四、1.5 倍行距、首行缩进两字符，摘要与关键词五号，各级标题黑体分级，参考文献五号悬挂缩进。");
            Page(p, 25.4, 25.4, 31.7, 31.7);
            PStyle body = StyleOps.Make("宋体", 12, false, 360, 2);
            p.Body = body;
            // Each heading-like style resets FirstLineChars to 0 because it inherits the body's
            // two-character first-line indent.
            p.Styles["title"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Font.Size = 22; s.Font.Bold = true; s.Align = "center"; s.LineValue = 300; s.After = 12; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["subtitle"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "楷体_GB2312"; s.Font.Size = 14; s.Align = "center"; s.LineValue = 300; s.After = 6; s.FirstLineChars = 0; });
            p.Styles["author"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "楷体_GB2312"; s.Align = "center"; s.After = 3; s.FirstLineChars = 0; });
            p.Styles["affiliation"] = StyleOps.Ov(body, s => { s.Font.Size = 9; s.Align = "center"; s.After = 6; s.FirstLineChars = 0; });
            p.Styles["abstract"] = StyleOps.Ov(body, s => { s.Font.Size = 10.5; s.LineValue = 300; s.FirstLineChars = 0; s.Before = 6; s.After = 3; s.Align = "both"; });
            p.Styles["keywords"] = StyleOps.Ov(body, s => { s.Font.Size = 10.5; s.LineValue = 300; s.FirstLineChars = 0; s.After = 12; s.Align = "both"; });
            p.Styles["h1"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Font.Size = 14; s.Before = 12; s.After = 6; s.FirstLineChars = 0; s.KeepNext = true; s.LineValue = 300; });
            p.Styles["h2"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Before = 8; s.After = 4; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["h3"] = StyleOps.Ov(body, s => { s.Font.Bold = true; s.Before = 6; s.After = 3; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["h4"] = StyleOps.Ov(body, s => { s.Font.Bold = true; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["refHeading"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Font.Size = 14; s.Before = 18; s.After = 6; s.FirstLineChars = 0; s.Align = "left"; s.KeepNext = true; });
            p.Styles["ref"] = StyleOps.Ov(body, s => { s.Font.Size = 9; s.LineValue = 240; s.FirstLineChars = 0; s.HangingChars = 2; s.LeftChars = 2; s.Align = "both"; });
            p.Styles["note"] = StyleOps.Ov(body, s => { s.Font.Size = 9; s.FirstLineChars = 0; });
            p.Styles["quote"] = StyleOps.Ov(body, s => { s.LeftChars = 2; s.RightChars = 2; s.Font.Size = 10.5; s.LineValue = 300; });
            p.Footer = Foot(9, "plain");
            // Normalize supplies docnum, addressee, list, signature and date, none of which Paper
            // sets.
            return Normalize(p);
        }

        /// <summary>
        /// Reuses Paper's body settings but puts chapters and the reference list on new pages.
        /// </summary>
        static Preset Thesis()
        {
            Preset p = Begin("thesis", "学位论文", "学位", "academic", "正文宋体小四、1.5 倍行距，章标题黑体三号居中并另起一页，节标题黑体四号，三级标题小四黑体，参考文献另起一页。");
            Page(p, 30, 25, 30, 25);
            PStyle body = StyleOps.Make("宋体", 12, false, 360, 2);
            p.Body = body;
            p.Styles["title"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Font.Size = 22; s.Font.Bold = true; s.Align = "center"; s.LineValue = 300; s.After = 18; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["subtitle"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "楷体_GB2312"; s.Font.Size = 16; s.Align = "center"; s.After = 12; s.FirstLineChars = 0; });
            p.Styles["author"] = StyleOps.Ov(body, s => { s.Font.Size = 14; s.Align = "center"; s.After = 4; s.FirstLineChars = 0; });
            p.Styles["affiliation"] = StyleOps.Ov(body, s => { s.Align = "center"; s.After = 12; s.FirstLineChars = 0; });
            p.Styles["abstract"] = StyleOps.Ov(body, s => { s.FirstLineChars = 0; s.Before = 6; s.After = 6; s.Align = "both"; });
            p.Styles["keywords"] = StyleOps.Ov(body, s => { s.FirstLineChars = 0; s.After = 12; s.Align = "both"; });
            // PageBreakBefore on h1 (and on refHeading below) makes every chapter start a new
            // page; KeepNext keeps the heading on the same page as the paragraph that follows it.
            p.Styles["h1"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Font.Size = 16; s.Align = "center"; s.Before = 24; s.After = 18; s.FirstLineChars = 0; s.KeepNext = true; s.PageBreakBefore = true; });
            p.Styles["h2"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Font.Size = 14; s.Before = 12; s.After = 6; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["h3"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Before = 8; s.After = 4; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["h4"] = StyleOps.Ov(body, s => { s.Font.Bold = true; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["refHeading"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Font.Size = 16; s.Align = "center"; s.Before = 18; s.After = 12; s.FirstLineChars = 0; s.KeepNext = true; s.PageBreakBefore = true; });
            p.Styles["ref"] = StyleOps.Ov(body, s => { s.Font.Size = 10.5; s.LineValue = 300; s.FirstLineChars = 0; s.HangingChars = 2; s.LeftChars = 2; s.Align = "both"; });
            p.Styles["note"] = StyleOps.Ov(body, s => { s.Font.Size = 10.5; s.FirstLineChars = 0; });
            p.Footer = Foot(10.5, "plain");
            return Normalize(p);
        }

        static Preset Gov()
        {
            Preset p = Begin("gov", "党政机关公文", "公文", "official", "GB/T 9704-2012：版心 156×225mm，标题二号小标宋居中，正文三号仿宋_GB2312、固定行距 28 磅、首行缩进两字符，一级标题黑体、二级楷体、三级仿宋加粗，页码四号宋体加一字线。");
            Page(p, 37, 35, 28, 26);
            // Gov is the only preset that passes true and a Units.Tw value here, matching the
            // fixed 28-point line spacing in its summary; the other presets use proportional
            // values such as 360.
            PStyle body = StyleOps.Make("仿宋_GB2312", 16, true, Units.Tw(28), 2);
            p.Body = body;
            p.Styles["docnum"] = StyleOps.Ov(body, s => { s.Align = "center"; s.FirstLineChars = 0; });
            p.Styles["title"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "方正小标宋简体"; s.Font.Size = 22; s.Align = "center"; s.After = 28; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["subtitle"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "楷体_GB2312"; s.Align = "center"; s.FirstLineChars = 0; });
            p.Styles["addressee"] = StyleOps.Ov(body, s => { s.Align = "left"; s.FirstLineChars = 0; s.Before = 0; s.After = 0; });
            p.Styles["h1"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["h2"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "楷体_GB2312"; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["h3"] = StyleOps.Ov(body, s => { s.Font.Bold = true; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["h4"] = StyleOps.Ov(body, s => { s.FirstLineChars = 0; s.KeepNext = true; });
            // The extra space above the signature separates it from the last body paragraph; the
            // date below uses a wider right indent (4) than the signature (2).
            p.Styles["signature"] = StyleOps.Ov(body, s => { s.Align = "right"; s.FirstLineChars = 0; s.RightChars = 2; s.Before = 28; });
            p.Styles["date"] = StyleOps.Ov(body, s => { s.Align = "right"; s.FirstLineChars = 0; s.RightChars = 4; });
            p.Styles["note"] = StyleOps.Ov(body, s => { s.FirstLineChars = 0; });
            p.Styles["ref"] = StyleOps.Ov(body, s => { s.FirstLineChars = 0; });
            // The "gongwen" footer format is shared only with Report; the other presets with
            // footers use "plain".
            p.Footer = Foot(14, "gongwen");
            return Normalize(p);
        }

        /// <summary>
        /// This preset is the fallback in Resolve, so its id must stay "report".
        /// </summary>
        static Preset Report()
        {
            // Uses the same margins as Letter, and the same body font and size as Gov, but with
            // proportional 1.5× spacing instead of Gov's fixed spacing.
            Preset p = Begin("report", "工作总结 / 汇报", "总结", "official", "标题二号小标宋居中，正文三号仿宋、1.5 倍行距，一级标题黑体三号、二级楷体三号加粗，落款右对齐。");
            Page(p, 32, 30, 28, 26);
            PStyle body = StyleOps.Make("仿宋_GB2312", 16, false, 360, 2);
            p.Body = body;
            // 342 sets the title's line spacing apart from the 360 body value; the large After gap
            // separates the title from the text.
            p.Styles["title"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "方正小标宋简体"; s.Font.Size = 22; s.Align = "center"; s.LineValue = 342; s.After = 24; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["subtitle"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "楷体_GB2312"; s.Align = "center"; s.FirstLineChars = 0; });
            p.Styles["h1"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Before = 12; s.After = 6; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["h2"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "楷体_GB2312"; s.Font.Bold = true; s.Before = 6; s.After = 3; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["h3"] = StyleOps.Ov(body, s => { s.Font.Bold = true; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["signature"] = StyleOps.Ov(body, s => { s.Align = "right"; s.FirstLineChars = 0; s.RightChars = 2; s.Before = 24; });
            p.Styles["date"] = StyleOps.Ov(body, s => { s.Align = "right"; s.FirstLineChars = 0; s.RightChars = 4; });
            p.Styles["addressee"] = StyleOps.Ov(body, s => { s.Align = "left"; s.FirstLineChars = 0; });
            p.Styles["note"] = StyleOps.Ov(body, s => { s.FirstLineChars = 0; });
            p.Footer = Foot(14, "gongwen");
            return Normalize(p);
        }

        /// <summary>
        /// Tighter side margins than Paper (28 mm rather than 31.7 mm); quote and note switch to
        /// the 楷体_GB2312 font.
        /// </summary>
        static Preset News()
        {
            Preset p = Begin("news", "新闻稿 / 通讯", "新闻", "media", "标题黑体小二号居中，副标题楷体，作者/记者署名楷体居中，正文宋体小四、1.5 倍行距、首行缩进两字符。");
            Page(p, 25.4, 25.4, 28, 28);
            PStyle body = StyleOps.Make("宋体", 12, false, 360, 2);
            p.Body = body;
            p.Styles["title"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Font.Size = 18; s.Font.Bold = true; s.Align = "center"; s.LineValue = 320; s.After = 6; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["subtitle"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "楷体_GB2312"; s.Font.Size = 14; s.Align = "center"; s.After = 6; s.FirstLineChars = 0; });
            p.Styles["author"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "楷体_GB2312"; s.Font.Size = 10.5; s.Align = "center"; s.After = 12; s.FirstLineChars = 0; });
            p.Styles["h1"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Before = 12; s.After = 6; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["h2"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "楷体_GB2312"; s.Font.Bold = true; s.FirstLineChars = 0; s.KeepNext = true; });
            // Quote keeps the body's first-line indent and adds two-character side indents,
            // differing from the Normalize default only in its font.
            p.Styles["quote"] = StyleOps.Ov(body, s => { s.LeftChars = 2; s.RightChars = 2; s.Font.EastAsia = "楷体_GB2312"; });
            p.Styles["note"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "楷体_GB2312"; s.Font.Size = 10.5; s.FirstLineChars = 0; });
            p.Footer = Foot(9, "plain");
            return Normalize(p);
        }

        /// <summary>
        /// Shares Paper's page and body; it adds a list style with a hanging indent and a
        /// three-level heading scale (15, 14, body size).
        /// </summary>
        static Preset Business()
        {
            Preset p = Begin("business", "商业报告 / 方案", "方案", "business", "标题黑体二号居中，正文宋体小四、1.5 倍行距，一级标题黑体小三、二级四号黑体、三级小四加粗，页脚页码。");
            Page(p, 25.4, 25.4, 31.7, 31.7);
            PStyle body = StyleOps.Make("宋体", 12, false, 360, 2);
            p.Body = body;
            p.Styles["title"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Font.Size = 22; s.Font.Bold = true; s.Align = "center"; s.LineValue = 300; s.After = 18; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["subtitle"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "楷体_GB2312"; s.Font.Size = 14; s.Align = "center"; s.After = 12; s.FirstLineChars = 0; });
            p.Styles["h1"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Font.Size = 15; s.Before = 18; s.After = 8; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["h2"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Font.Size = 14; s.Before = 12; s.After = 6; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["h3"] = StyleOps.Ov(body, s => { s.Font.Bold = true; s.Before = 8; s.After = 4; s.FirstLineChars = 0; s.KeepNext = true; });
            // Left indent 2 with a hanging 1 lets wrapped lines of a list item align under the
            // item's text.
            p.Styles["list"] = StyleOps.Ov(body, s => { s.FirstLineChars = 0; s.LeftChars = 2; s.HangingChars = 1; });
            p.Styles["note"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "楷体_GB2312"; s.Font.Size = 10.5; s.FirstLineChars = 0; });
            p.Footer = Foot(9, "plain");
            return Normalize(p);
        }

        /// <summary>
        /// A letter carries no page numbers, so its footer is disabled.
        /// </summary>
        static Preset Letter()
        {
            Preset p = Begin("letter", "申请 / 信函", "信函", "official", "标题黑体三号居中，称呼顶格，正文三号仿宋、1.5 倍行距、首行缩进两字符，署名与日期右对齐。");
            Page(p, 32, 30, 28, 26);
            PStyle body = StyleOps.Make("仿宋_GB2312", 16, false, 360, 2);
            p.Body = body;
            p.Styles["title"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Font.Size = 18; s.Font.Bold = true; s.Align = "center"; s.LineValue = 320; s.After = 18; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["addressee"] = StyleOps.Ov(body, s => { s.Align = "left"; s.FirstLineChars = 0; });
            p.Styles["h1"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["h2"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "楷体_GB2312"; s.Font.Bold = true; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["signature"] = StyleOps.Ov(body, s => { s.Align = "right"; s.FirstLineChars = 0; s.RightChars = 2; s.Before = 24; });
            p.Styles["date"] = StyleOps.Ov(body, s => { s.Align = "right"; s.FirstLineChars = 0; s.RightChars = 4; });
            p.Styles["note"] = StyleOps.Ov(body, s => { s.FirstLineChars = 0; });
            // Only Enabled is set; the other FooterSpec fields are left at their defaults.
            p.Footer = new FooterSpec { Enabled = false };
            return Normalize(p);
        }

        /// <summary>
        /// The most compact preset: narrow 20–22 mm margins, a smaller body size and 1.25× spacing.
        /// </summary>
        static Preset Resume()
        {
            Preset p = Begin("resume", "简历 / 个人材料", "简历", "business", "紧凑排版：标题黑体二号居中，栏目名黑体小四加下划线隔断，正文宋体五号、1.25 倍行距、不首行缩进。");
            Page(p, 20, 20, 22, 22);
            // The trailing 0 removes the first-line indent, in line with the summary's "不首行缩进".
            PStyle body = StyleOps.Make("宋体", 10.5, false, 300, 0);
            // Set on body before any StyleOps.Ov call, so every style derived from it, including
            // the Normalize defaults that do not set Align, starts out left-aligned.
            body.Align = "left";
            p.Body = body;
            p.Styles["title"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Font.Size = 22; s.Font.Bold = true; s.Align = "center"; s.LineValue = 280; s.After = 4; s.FirstLineChars = 0; });
            p.Styles["subtitle"] = StyleOps.Ov(body, s => { s.Align = "center"; s.FirstLineChars = 0; });
            p.Styles["author"] = StyleOps.Ov(body, s => { s.Align = "center"; s.FirstLineChars = 0; });
            // BorderBottom is used only here; it puts the rule under each section name that the
            // summary describes.
            p.Styles["h1"] = StyleOps.Ov(body, s => { s.Font.EastAsia = "黑体"; s.Font.Size = 12.5; s.Before = 10; s.After = 4; s.FirstLineChars = 0; s.KeepNext = true; s.BorderBottom = true; });
            p.Styles["h2"] = StyleOps.Ov(body, s => { s.Font.Bold = true; s.Before = 4; s.After = 2; s.FirstLineChars = 0; s.KeepNext = true; });
            p.Styles["h3"] = StyleOps.Ov(body, s => { s.FirstLineChars = 0; s.KeepNext = true; });
            // A one-character left indent with a one-character hang keeps Resume's list text
            // aligned while staying narrower than Business's list.
            p.Styles["list"] = StyleOps.Ov(body, s => { s.FirstLineChars = 0; s.LeftChars = 1; s.HangingChars = 1; });
            p.Styles["note"] = StyleOps.Ov(body, s => { s.Font.Size = 9; s.FirstLineChars = 0; });
            p.Footer = new FooterSpec { Enabled = false };
            return Normalize(p);
        }
    }
}
