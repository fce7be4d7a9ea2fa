/*
 * Builds and runs the program's single window, a fixed-pixel layout that stacks format choices, a
 * large text editor and a button bar with a status line. Text comes from typing, pasting, the
 * open-file dialog or a dropped file. The same settings, read through CurrentPresetId and
 * CurrentOptions, drive every action: Engine.Compose turns the text into a LayoutDoc, which is
 * then written as .docx through a save dialog, copied as plain text, or parsed into blocks for the
 * structure view. Edits to the text and format fields go through a 500 ms restartable timer, so
 * the status line is recomputed once the input has settled. lastOutput holds the path of the last
 * saved file so that the open button can launch it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FormatStudio
{
    /// <summary>
    /// 唯一的界面窗口。粘贴全文 →（可选 指定格式/场景/排版选项）→ 一键生成 Word 文档。
    /// 整体为单窗口、纵向流式布局，窗口缩小到很小也不会崩溃或错位。
    /// </summary>
    internal sealed class MainForm : Form
    {
        /// <summary>
        /// Accent fills and outlines the primary button, Muted marks hints and the idle status,
        /// PageBack is the window background, and Ink is the normal text color.
        /// </summary>
        static readonly Color Accent = Color.FromArgb(31, 95, 191);
        static readonly Color Muted = Color.FromArgb(110, 118, 129);
        static readonly Color PageBack = Color.FromArgb(244, 246, 249);
        static readonly Color Ink = Color.FromArgb(32, 37, 45);

        private ComboBox presetBox;
        private TextBox scenarioBox;
        private TextBox titleBox;
        private TextBox editor;
        private Label statusLabel;
        private Button openButton;
        /// <summary>
        /// One-shot debounce timer: ScheduleStatus restarts it and the Tick handler stops it before
        /// updating the status.
        /// </summary>
        private Timer statusTimer;
        private CheckBox punctuationBox;
        private CheckBox labelsBox;
        private ComboBox pageNumberBox;

        /// <summary>
        /// Stays empty until a save succeeds; OpenOutput checks both its length and whether the
        /// file still exists.
        /// </summary>
        private string lastOutput = "";

        public MainForm()
        {
            // Layout is suspended while the controls are built, then resumed once and performed in
            // one pass.
            SuspendLayout();
            Text = "排版工作台 — 文档格式一键整理";
            Font = new Font("Microsoft YaHei UI", 9F);
            // Scaling is turned off so that the absolute row heights and computed button widths
            // are used exactly as written.
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(1100, 700);
            MinimumSize = new Size(880, 560);
            StartPosition = FormStartPosition.CenterScreen;
            AllowDrop = true;
            // Lets the form's KeyDown handler see Ctrl+Enter even when the multiline editor has
            // focus.
            KeyPreview = true;
            BackColor = PageBack;

            BuildLayout();

            // The form takes drops on its own surface; the editor wires the same handlers itself,
            // because it receives drag events over its own area.
            DragEnter += OnDragEnter;
            DragDrop += OnDragDrop;
            KeyDown += OnKeyDown;

            // Created after BuildLayout, so any TextChanged raised while controls are being built
            // reaches ScheduleStatus before the timer exists, and the null guard there makes those
            // calls do nothing.
            statusTimer = new Timer();
            statusTimer.Interval = 500;
            statusTimer.Tick += (sender, e) => { statusTimer.Stop(); UpdateStatus(); };

            ResumeLayout(false);
            PerformLayout();
            // Fills the status line at once, without waiting for the timer.
            UpdateStatus();
        }

        // ---------------------------------------------------------------------
        // 布局构建
        // ---------------------------------------------------------------------

        private void BuildLayout()
        {
            // Row heights from the top: 136 px header, 24 px hint, the editor taking whatever
            // height is left, an 8 px gap and an 88 px footer; only the editor row shrinks when
            // the window gets smaller.
            var root = new TableLayoutPanel();
            root.Dock = DockStyle.Fill;
            root.ColumnCount = 1;
            root.RowCount = 5;
            root.Padding = new Padding(18, 14, 18, 10);
            root.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            // 头部参数区固定高度；全文编辑区吃掉剩余空间；底部按钮 + 状态栏两行固定高度。
            root.RowStyles.Add(new RowStyle(SizeType.Absolute, 136F));
            root.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            root.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            // Spacer row; no control is added at row index 3.
            root.RowStyles.Add(new RowStyle(SizeType.Absolute, 8F));
            root.RowStyles.Add(new RowStyle(SizeType.Absolute, 88F));

            root.Controls.Add(BuildHeader(), 0, 0);
            root.Controls.Add(BuildHint(), 0, 1);
            root.Controls.Add(BuildEditor(), 0, 2);
            root.Controls.Add(BuildFooter(), 0, 4);
            Controls.Add(root);
        }

        /// <summary>
        /// Four columns (150/236/150 px, then the rest) and three rows totalling 116 px, which fits
        /// inside the 136 px header row.
        /// </summary>
        private Control BuildHeader()
        {
            var panel = new TableLayoutPanel();
            panel.Dock = DockStyle.Fill;
            panel.Margin = new Padding(0);
            panel.ColumnCount = 4;
            panel.RowCount = 3;
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 236F));
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 44F));

            presetBox = new ComboBox();
            presetBox.DropDownStyle = ComboBoxStyle.DropDownList;
            presetBox.Dock = DockStyle.Fill;
            presetBox.Margin = new Padding(0, 4, 12, 4);
            // Entry 0 is the automatic choice, so every real preset appears one index later than
            // its place in Presets.All; CurrentPresetId depends on this offset.
            presetBox.Items.Add("自动匹配（按应用场景）");
            for (int i = 0; i < Presets.All.Count; i++)
            {
                presetBox.Items.Add(Presets.All[i].Name);
            }
            presetBox.SelectedIndex = 0;
            // Only the preset, scenario and editor fields schedule a status update, because the
            // status line shows nothing that depends on the title or the layout options.
            presetBox.SelectedIndexChanged += (sender, e) => ScheduleStatus();

            scenarioBox = new TextBox();
            scenarioBox.Dock = DockStyle.Fill;
            scenarioBox.Margin = new Padding(0, 4, 0, 4);
            scenarioBox.TextChanged += (sender, e) => ScheduleStatus();
            scenarioBox.Font = new Font("Microsoft YaHei UI", 9F);

            titleBox = new TextBox();
            titleBox.Dock = DockStyle.Fill;
            titleBox.Margin = new Padding(0, 4, 0, 4);

            // 第一行：目标格式 + 应用场景
            panel.Controls.Add(MakeLabel("目标格式"), 0, 0);
            panel.Controls.Add(presetBox, 1, 0);
            panel.Controls.Add(MakeLabel("应用场景"), 2, 0);
            panel.Controls.Add(scenarioBox, 3, 0);
            // 第二行：文档标题
            panel.Controls.Add(MakeLabel("文档标题"), 0, 1);
            panel.Controls.Add(titleBox, 1, 1);
            // The title box spans columns 1 to 3, so it reaches across the width taken by the
            // scenario label and box in the first row.
            panel.SetColumnSpan(titleBox, 3);
            // 第三行：排版选项
            var flowOptions = new FlowLayoutPanel();
            flowOptions.Dock = DockStyle.Fill;
            flowOptions.Margin = new Padding(0, 6, 0, 0);
            // With wrapping off the options stay on one line, and any that do not fit are clipped
            // when the window is narrow.
            flowOptions.WrapContents = false;
            flowOptions.FlowDirection = FlowDirection.LeftToRight;

            punctuationBox = new CheckBox();
            punctuationBox.Text = "中文标点规范化";
            punctuationBox.Checked = true;
            punctuationBox.AutoSize = true;
            punctuationBox.Margin = new Padding(0, 4, 16, 0);
            punctuationBox.ForeColor = Ink;

            labelsBox = new CheckBox();
            labelsBox.Text = "自动补摘要关键词标签";
            labelsBox.Checked = true;
            labelsBox.AutoSize = true;
            labelsBox.Margin = new Padding(0, 4, 16, 0);
            labelsBox.ForeColor = Ink;

            var pageNumLabel = new Label();
            pageNumLabel.Text = "页码";
            pageNumLabel.AutoSize = true;
            pageNumLabel.Margin = new Padding(0, 7, 6, 0);
            pageNumLabel.ForeColor = Muted;

            pageNumberBox = new ComboBox();
            pageNumberBox.DropDownStyle = ComboBoxStyle.DropDownList;
            pageNumberBox.Width = 116;
            pageNumberBox.Margin = new Padding(0, 3, 0, 0);
            // The item order is the contract with CurrentOptions: 0 follows the preset, 1 is plain
            // numbers, 2 hides page numbers.
            pageNumberBox.Items.Add("跟随格式");
            pageNumberBox.Items.Add("纯数字");
            pageNumberBox.Items.Add("不显示");
            pageNumberBox.SelectedIndex = 0;

            flowOptions.Controls.Add(punctuationBox);
            flowOptions.Controls.Add(labelsBox);
            flowOptions.Controls.Add(pageNumLabel);
            flowOptions.Controls.Add(pageNumberBox);

            panel.Controls.Add(MakeLabel("排版选项"), 0, 2);
            panel.Controls.Add(flowOptions, 1, 2);
            panel.SetColumnSpan(flowOptions, 3);

            return panel;
        }

        private Control BuildHint()
        {
            var hint = new Label();
            hint.Dock = DockStyle.Fill;
            hint.Margin = new Padding(0);
            hint.Text = "全文内容（Ctrl+V 粘贴；也可以把 .txt 文件直接拖进窗口）";
            hint.ForeColor = Muted;
            hint.TextAlign = ContentAlignment.MiddleLeft;
            return hint;
        }

        /// <summary>
        /// Multiline editor that takes Enter and Tab as text; each edit schedules a status refresh.
        /// </summary>
        private Control BuildEditor()
        {
            editor = new TextBox();
            editor.Dock = DockStyle.Fill;
            editor.Margin = new Padding(0);
            editor.Multiline = true;
            editor.ScrollBars = ScrollBars.Vertical;
            editor.AcceptsReturn = true;
            editor.AcceptsTab = true;
            editor.WordWrap = true;
            editor.Font = new Font("宋体", 11F);
            editor.BorderStyle = BorderStyle.FixedSingle;
            editor.BackColor = Color.White;
            editor.TextChanged += (sender, e) => ScheduleStatus();
            editor.AllowDrop = true;
            editor.DragEnter += OnDragEnter;
            editor.DragDrop += OnDragDrop;
            return editor;
        }

        /// <summary>
        /// Two fixed rows: 46 px for the button bar and 32 px for the status label, 78 px inside
        /// the 88 px footer row.
        /// </summary>
        private Control BuildFooter()
        {
            var panel = new TableLayoutPanel();
            panel.Dock = DockStyle.Fill;
            panel.Margin = new Padding(0);
            panel.ColumnCount = 1;
            panel.RowCount = 2;
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 46F));
            panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));

            var buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Fill;
            buttons.Margin = new Padding(0);
            buttons.WrapContents = false;
            buttons.FlowDirection = FlowDirection.LeftToRight;

            var generate = MakeButton("生成 Word 文档", true);
            generate.Click += OnGenerate;
            openButton = MakeButton("打开刚生成的文件", false);
            // Stays disabled until OnGenerate has written a file and set lastOutput.
            openButton.Enabled = false;
            openButton.Click += (sender, e) => OpenOutput();
            var copy = MakeButton("复制排版文本", false);
            copy.Click += OnCopy;
            var outline = MakeButton("查看识别结构", false);
            outline.Click += OnOutline;
            var open = MakeButton("打开文本文件", false);
            open.Click += OnOpenFile;
            var sample = MakeButton("填入示例", false);
            sample.Click += OnSample;
            var clear = MakeButton("清空", false);
            clear.Click += OnClear;

            buttons.Controls.Add(generate);
            buttons.Controls.Add(openButton);
            buttons.Controls.Add(copy);
            buttons.Controls.Add(outline);
            buttons.Controls.Add(open);
            buttons.Controls.Add(sample);
            buttons.Controls.Add(clear);

            statusLabel = new Label();
            statusLabel.Dock = DockStyle.Fill;
            statusLabel.Margin = new Padding(2, 0, 0, 0);
            statusLabel.ForeColor = Muted;
            statusLabel.TextAlign = ContentAlignment.MiddleLeft;
            statusLabel.AutoEllipsis = true;

            panel.Controls.Add(buttons, 0, 0);
            panel.Controls.Add(statusLabel, 0, 1);
            return panel;
        }

        /// <summary>
        /// Shared header label with a right margin so it does not touch the input beside it.
        /// </summary>
        private static Label MakeLabel(string text)
        {
            var label = new Label();
            label.Text = text;
            label.Dock = DockStyle.Fill;
            label.Margin = new Padding(0, 4, 8, 4);
            label.TextAlign = ContentAlignment.MiddleLeft;
            return label;
        }

        private static Button MakeButton(string text, bool primary)
        {
            var button = new Button();
            button.Text = text;
            button.AutoSize = false;
            // 高度写死为 34：配合下方固定 46 高的按钮行，可以保证按钮怎么挤都不会被裁掉。
            // 这里绝不能用 Dock = Fill —— 那会让按钮撑满整行，变成一排整块的大按钮。
            button.Height = 34;
            // Width grows 15 px per character, with a floor of 92: the two-character clear button
            // gives 2*15+30 = 60 and is raised to 92, while the ten-character generate label gives
            // 10*15+30 = 180.
            button.Width = Math.Max(92, text.Length * 15 + 30);
            button.Margin = new Padding(0, 6, 8, 4);
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderSize = 1;
            button.Cursor = Cursors.Hand;
            // Turned off so that the custom BackColor is painted instead of the system button
            // background.
            button.UseVisualStyleBackColor = false;
            if (primary)
            {
                button.BackColor = Accent;
                button.ForeColor = Color.White;
                button.FlatAppearance.BorderColor = Accent;
                button.Font = new Font("Microsoft YaHei UI", 9.5F, FontStyle.Bold);
            }
            else
            {
                button.BackColor = Color.White;
                button.ForeColor = Ink;
                button.FlatAppearance.BorderColor = Color.FromArgb(206, 212, 222);
            }
            return button;
        }

        // ---------------------------------------------------------------------
        // 操作
        // ---------------------------------------------------------------------

        private string CurrentPresetId()
        {
            // Index 0 (auto) and -1 (no selection) both give "auto"; index k otherwise maps to
            // Presets.All[k-1], so index 3 gives Presets.All[2].Id; an index past the list also
            // falls back to "auto".
            int idx = presetBox.SelectedIndex;
            if (idx <= 0)
            {
                return "auto";
            }
            if (idx - 1 < Presets.All.Count)
            {
                return Presets.All[idx - 1].Id;
            }
            return "auto";
        }

        private FormatOptions CurrentOptions()
        {
            var options = new FormatOptions();
            // A checkbox that does not exist yet counts as checked, the same as the FormatOptions
            // defaults; Quotes is never set here and keeps its default.
            options.Punctuation = punctuationBox == null || punctuationBox.Checked;
            options.Labels = labelsBox == null || labelsBox.Checked;
            // Maps the page-number list position to the option string; any other index, including
            // -1, means "preset".
            if (pageNumberBox != null && pageNumberBox.SelectedIndex == 1)
            {
                options.PageNumber = "plain";
            }
            else if (pageNumberBox != null && pageNumberBox.SelectedIndex == 2)
            {
                options.PageNumber = "none";
            }
            else
            {
                options.PageNumber = "preset";
            }
            return options;
        }

        /// <summary>
        /// Restarting the timer on every change means a burst of typing produces one update 500 ms
        /// after the last keystroke.
        /// </summary>
        private void ScheduleStatus()
        {
            if (statusTimer == null)
            {
                return;
            }
            statusTimer.Stop();
            statusTimer.Start();
        }

        /// <summary>
        /// Text made only of whitespace counts as empty. The character count is the raw length,
        /// including spaces and line breaks, and N0 adds group separators in the current culture,
        /// so 12345 shows as "12,345" under an English culture. The note about an unrecognised
        /// scenario appears only when Resolve reports Matched as false.
        /// </summary>
        private void UpdateStatus()
        {
            string text = editor.Text;
            if (text.Trim().Length == 0)
            {
                statusLabel.ForeColor = Muted;
                statusLabel.Text = "先粘贴全文，再选择格式或填写场景，然后点「生成 Word 文档」并选择保存位置。";
                return;
            }
            ResolvedPreset resolved = Presets.Resolve(CurrentPresetId(), scenarioBox.Text);
            string matchedText = resolved.Matched ? "" : "（未识别场景，用通用格式）";
            statusLabel.ForeColor = Ink;
            statusLabel.Text = string.Format("{0:N0} 字符 · 将按「{1}」排版{2}", text.Length, resolved.Preset.Name, matchedText);
        }

        /// <summary>
        /// Composes the document before the save dialog opens so that the suggested file name can
        /// come from it. The .docx bytes are built and written only after the user confirms, and a
        /// cancel returns without writing anything. Failures in composing, building or writing are
        /// all caught by the outer handler and shown in a message box.
        /// </summary>
        private void OnGenerate(object sender, EventArgs e)
        {
            string text = editor.Text;
            if (text.Trim().Length == 0)
            {
                MessageBox.Show(this, "请先粘贴或打开需要整理格式的全文。", "还没有内容", MessageBoxButtons.OK, MessageBoxIcon.Information);
                editor.Focus();
                return;
            }

            try
            {
                // Resolved separately here only for the preset name shown in the status text after
                // saving.
                ResolvedPreset resolved = Presets.Resolve(CurrentPresetId(), scenarioBox.Text);
                int corrections;
                LayoutDoc doc = Engine.Compose(text, CurrentPresetId(), scenarioBox.Text, titleBox.Text.Trim(), CurrentOptions(), out corrections);
                string suggestedName = Engine.SuggestedFileName(doc);

                using (var dialog = new SaveFileDialog())
                {
                    dialog.Title = "保存排版好的 Word 文档";
                    dialog.Filter = "Word 文档 (*.docx)|*.docx";
                    dialog.FileName = suggestedName;
                    dialog.OverwritePrompt = true;
                    // If the desktop path cannot be read, the exception is swallowed and the
                    // dialog opens in its default folder.
                    try
                    {
                        dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                    }
                    catch
                    {
                    }

                    if (dialog.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    byte[] bytes = Docx.Build(doc);
                    // Replaces any existing file; OverwritePrompt has already asked the user
                    // before the dialog returned OK.
                    System.IO.File.WriteAllBytes(dialog.FileName, bytes);
                    // Set only after the write succeeds, so a failed save keeps the earlier path
                    // and button state.
                    lastOutput = dialog.FileName;
                    openButton.Enabled = true;
                    statusLabel.ForeColor = Color.FromArgb(20, 120, 60);
                    // The part about punctuation fixes appears only when corrections is above
                    // zero; with zero the text ends after the closing parenthesis.
                    statusLabel.Text = string.Format("已保存：{0}（{1}，约 {2} 页）{3}",
                        dialog.FileName, resolved.Preset.Name, Layouter.EstimatePages(doc),
                        corrections > 0 ? string.Format("，已规范 {0} 处标点", corrections) : "");

                    DialogResult ask = MessageBox.Show(this,
                        "文档已生成：\n" + dialog.FileName + "\n\n现在打开看看吗？",
                        "生成成功", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                    if (ask == DialogResult.Yes)
                    {
                        OpenOutput();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "生成失败：" + ex.Message, "出错了", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs the same composition as OnGenerate but sends Layouter.ToPlainText output to the
        /// clipboard; it does not change lastOutput or the open button.
        /// </summary>
        private void OnCopy(object sender, EventArgs e)
        {
            string text = editor.Text;
            if (text.Trim().Length == 0)
            {
                MessageBox.Show(this, "请先粘贴或打开需要整理格式的全文。", "还没有内容", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            try
            {
                int corrections;
                LayoutDoc doc = Engine.Compose(text, CurrentPresetId(), scenarioBox.Text, titleBox.Text.Trim(), CurrentOptions(), out corrections);
                Clipboard.SetText(Layouter.ToPlainText(doc));
                statusLabel.ForeColor = Color.FromArgb(20, 120, 60);
                statusLabel.Text = "已复制整理后的纯文本（含首行缩进），可直接粘贴到任意编辑器。";
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "复制失败：" + ex.Message, "出错了", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Repeats only the punctuation step before Parser.Parse and does not call Engine.Compose,
        /// so the preset, scenario and title have no effect on this view. The dialog title counts
        /// the parsed blocks, and each row shows columns 1 and 2 of the array that
        /// Layouter.Describe returns.
        /// </summary>
        private void OnOutline(object sender, EventArgs e)
        {
            string text = editor.Text;
            if (text.Trim().Length == 0)
            {
                MessageBox.Show(this, "请先粘贴或打开需要整理格式的全文。", "还没有内容", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            FormatOptions options = CurrentOptions();
            string source = text;
            if (options.Punctuation)
            {
                // Normalize gets the current Quotes setting, which the window always leaves at its
                // default.
                source = Punctuation.Normalize(source, options.Quotes).Text;
            }
            ParseResult result = Parser.Parse(source);
            System.Collections.Generic.List<string[]> rows = Layouter.Describe(result.Blocks);

            var form = new Form();
            form.Text = "识别结构 — 共 " + result.Blocks.Count + " 段";
            form.Size = new Size(760, 560);
            form.StartPosition = FormStartPosition.CenterParent;
            form.Font = Font;
            form.MinimizeBox = false;
            form.BackColor = Color.White;

            var list = new ListView();
            list.Dock = DockStyle.Fill;
            list.View = View.Details;
            list.FullRowSelect = true;
            list.GridLines = false;
            list.Columns.Add("类型", 110);
            list.Columns.Add("内容", 600);
            for (int i = 0; i < rows.Count; i++)
            {
                list.Items.Add(new ListViewItem(new[] { rows[i][1], rows[i][2] }));
            }
            form.Controls.Add(list);
            form.ShowDialog(this);
            // A form shown with ShowDialog is only hidden when closed.
            form.Dispose();
        }

        /// <summary>
        /// Replacing the editor text raises TextChanged, so the "loaded" message stays only until
        /// the debounced status update replaces it about half a second later.
        /// </summary>
        private void OnOpenFile(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = "打开文本文件";
                dialog.Filter = "文本文件 (*.txt;*.md)|*.txt;*.md|所有文件 (*.*)|*.*";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                try
                {
                    // A read failure is caught below, and the editor keeps its previous text
                    // because the assignment never happens.
                    editor.Text = Engine.ReadTextFile(dialog.FileName);
                    statusLabel.ForeColor = Muted;
                    statusLabel.Text = "已载入：" + dialog.FileName;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "读取失败：" + ex.Message, "出错了", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Also selects list index 3, which CurrentPresetId maps to Presets.All[2]; both changes
        /// schedule a status refresh.
        /// </summary>
        private void OnSample(object sender, EventArgs e)
        {
            editor.Text = "关于开展2026年度安全生产大检查的通知\n\nXX府发〔2025〕18号\n\n各区县人民政府，市政府各部门：\n\n为深入贯彻落实上级关于安全生产工作的决策部署，切实加强岁末年初安全防范工作，经市政府同意，决定于2026年1月至3月在全市范围内开展安全生产大检查。现将有关事项通知如下。\n\n一、检查范围\n\n全市所有生产经营单位，重点是危险化学品、建筑施工、交通运输、消防安全、城镇燃气等行业领域。\n\n（一）危险化学品领域\n\n重点检查重大危险源监测监控、特殊作业审批、应急预案演练等情况。\n\n（二）建筑施工领域\n\n重点检查深基坑、高支模、起重机械等危险性较大的分部分项工程安全管理情况。\n\n二、工作要求\n\n（一）加强组织领导。各区县、各部门要成立相应工作机构，主要负责同志亲自部署、亲自督办，确保检查工作落到实处。\n\n（二）严格执法检查。对发现的重大隐患要挂牌督办，对违法违规行为要依法严惩，坚决防止重特大事故发生。\n\n（三）强化宣传引导。充分利用各类媒体，广泛宣传安全生产法律法规和应急知识，营造全社会关注安全的良好氛围。\n\n请各区县、各部门于2026年3月31日前将检查情况书面报市应急管理局。\n\nXX市人民政府\n\n2025年12月20日";
            presetBox.SelectedIndex = 3;
            statusLabel.ForeColor = Muted;
            statusLabel.Text = "已填入示例：一份需要排版的公文草稿。";
        }

        private void OnClear(object sender, EventArgs e)
        {
            // The preset, scenario, options and lastOutput are left as they were, so the open
            // button stays enabled after clearing.
            editor.Text = "";
            titleBox.Text = "";
            editor.Focus();
        }

        private void OpenOutput()
        {
            // Does nothing when no file has been saved yet or the saved file has since been moved
            // or deleted.
            if (lastOutput.Length == 0 || !System.IO.File.Exists(lastOutput))
            {
                return;
            }
            try
            {
                // UseShellExecute hands the path to the shell, which opens it with whatever
                // program is registered for .docx.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(lastOutput) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "无法打开文件：" + ex.Message, "出错了", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.Return)
            {
                // Suppressing the key press keeps the editor, which accepts Return, from also
                // inserting a line break.
                e.SuppressKeyPress = true;
                OnGenerate(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only file drops get the Copy effect; for any other data the effect stays None, so the
        /// drop is refused.
        /// </summary>
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            if (e.Data != null && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void OnDragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // Only the first of several dropped files is used; a bad cast or read error ends
                // in the catch below.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (files == null || files.Length == 0)
                {
                    return;
                }
                string path = files[0];
                if (!System.IO.File.Exists(path))
                {
                    return;
                }
                // Lower-casing makes the check case-insensitive, so ".TXT" is accepted; a file
                // with no extension is also read as text.
                string ext = System.IO.Path.GetExtension(path).ToLowerInvariant();
                if (ext == ".txt" || ext == ".md" || ext == "")
                {
                    editor.Text = Engine.ReadTextFile(path);
                    statusLabel.ForeColor = Muted;
                    statusLabel.Text = "已载入：" + path;
                }
                else
                {
                    MessageBox.Show(this, "目前只支持拖入 .txt / .md 文本文件。\n如果是 Word 文档，请打开后复制正文，再粘贴到输入框。",
                        "暂不支持该文件", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "读取失败：" + ex.Message, "出错了", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
