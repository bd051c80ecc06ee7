/*
 * Shows an error panel with a message, an optional header and a set of validation records, and on
 * request fills a tabbed details view with the summary results, the loaded assemblies and system
 * information. The constructor only stores its inputs; InitializePanel later adds the bottom
 * buttons and may load the details at once. The DetailsLoaded flag is shared by the More Info
 * button and the start-up path, so the details are built at most once. The footer links build a
 * diagnostic report from the message text, the records and the form context, then copy it to the
 * clipboard or mail it.
 */
namespace ZaltaVex.Licensing.v5
{
    using System;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Globalization;

    public partial class ErrorReportPanel : SplitPanel
    {
        private string ReportTitle;
        string ReportSubTitle;
        internal Button DetailsButton;
        bool DetailsVisibleAtStart;
        /// <summary>
        /// Kept for the results summary and for every diagnostic report built from this panel.
        /// </summary>
        ValidationRecordCollection ValidationRecords;
        static readonly Bitmap ErrorIcon = Images.Error_png as Bitmap;
        static readonly Bitmap WarningIcon = Images.Warning_png as Bitmap;
        static readonly Bitmap NoticeIcon = Images.Notice_png as Bitmap;

        internal ShadowLabel MessageLabel;
        SummaryPanel SummaryView;
        TabControl ReportTabs;
        TabPage SummaryTab;
        TabPage ValidationTab;
        TabPage SystemInfoTab;
        ListView AssemblyList;
        ColumnHeader NameColumn;
        ColumnHeader LocationColumn;
        ColumnHeader DetailsColumn;
        ColumnHeader StatusColumn;
        TextBox SystemInfoBox;
        internal BufferedPanel FooterPanel;
        ShadowLabel HelpLinkLabel;
        ShadowLabel EmailLinkLabel;
        ShadowLabel CopyLinkLabel;
        ColumnHeader VersionColumn;
        /// <summary>
        /// InitializeComponent never assigns this, so Dispose has to allow it to be null.
        /// </summary>
        internal global::System.ComponentModel.IContainer Components;

        /// <summary>
        /// Creates a new instance of the ErrorReportPanel class.
        /// </summary>
        /// <param name="title">The title to display.</param>
        /// <param name="subTitle">The subtitle to display.</param>
        /// <param name="message">The descriptive to display.</param>
        /// <param name="records">The records to display.</param>
        public ErrorReportPanel(string title, string subTitle, string message, ValidationRecordCollection records)
            : this(title, subTitle, message, records, false)
        {
        }

        /// <summary>
        /// Creates a new instance of the ErrorReportPanel class.
        /// </summary>
        /// <param name="title">The title to display.</param>
        /// <param name="subTitle">The subtitle to display.</param>
        /// <param name="message">The descriptive to display.</param>
        /// <param name="records">The records to display.</param>
        public ErrorReportPanel(string title, string subTitle, string message, ValidationRecordCollection records, bool startDetailsVisible)
            : base(null)
        {
            // The controls must exist before the padding and message text below are set on them.
            this.InitializeComponent();
            this.SummaryTab.DockPadding.Top = 3;
            this.SummaryTab.DockPadding.Left = 8;
            this.ValidationTab.DockPadding.Top = 3;
            this.SystemInfoTab.DockPadding.Left = 10;

            this.MessageLabel.Text = message;
            this.ValidationRecords = records;
            this.ReportTitle = title;
            this.ReportSubTitle = subTitle;
            // Set here but read by the base class; nothing in this class uses it.
            this.KeepSupportVisible = true;
            // Read only in InitializePanel, which decides whether the details load without a
            // click.
            this.DetailsVisibleAtStart = startDetailsVisible;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the ErrorReportPanel and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The null check is needed because Components is never created in this class.
            if (disposing && (this.Components != null))
            {
                this.Components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.MessageLabel = new ZaltaVex.Licensing.v5.ShadowLabel();
            this.SummaryView = new SummaryPanel();
            this.ReportTabs = new TabControl();
            this.SummaryTab = new TabPage();
            this.ValidationTab = new TabPage();
            this.AssemblyList = new ListView();
            this.NameColumn = ((ColumnHeader)(new ColumnHeader()));
            this.VersionColumn = ((ColumnHeader)(new ColumnHeader()));
            this.LocationColumn = ((ColumnHeader)(new ColumnHeader()));
            this.StatusColumn = ((ColumnHeader)(new ColumnHeader()));
            this.DetailsColumn = ((ColumnHeader)(new ColumnHeader()));
            this.SystemInfoTab = new TabPage();
            this.SystemInfoBox = new TextBox();
            this.FooterPanel = new BufferedPanel();
            this.EmailLinkLabel = new ZaltaVex.Licensing.v5.ShadowLabel();
            this.CopyLinkLabel = new ZaltaVex.Licensing.v5.ShadowLabel();
            this.HelpLinkLabel = new ZaltaVex.Licensing.v5.ShadowLabel();
            base.BodyPanel.SuspendLayout();
            this.ReportTabs.SuspendLayout();
            this.SummaryTab.SuspendLayout();
            this.ValidationTab.SuspendLayout();
            this.SystemInfoTab.SuspendLayout();
            this.FooterPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // SidePanel
            // 
            this.SidePanel.Location = new Point(0, 0);
            this.SidePanel.Size = new Size(170, 421);
            // 
            // BodyPanel
            // 
            this.BodyPanel.Controls.Add(this.FooterPanel);
            this.BodyPanel.Controls.Add(this.ReportTabs);
            this.BodyPanel.Controls.Add(this.MessageLabel);
            this.BodyPanel.Location = new Point(170, 0);
            this.BodyPanel.Size = new Size(514, 421);
            // 
            // MessageLabel
            // 
            this.MessageLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.MessageLabel.Location = new Point(16, 16);
            this.MessageLabel.Name = Dispatch.StringTable.Get(419);
            this.MessageLabel.Size = new Size(482, 71);
            this.MessageLabel.TabIndex = 11;
            this.MessageLabel.Text = "Unknown Error";
            this.MessageLabel.ThemeFont = ThemeFont.Medium;
            // 
            // SummaryView
            // 
            this.SummaryView.BackColor = SystemColors.Control;
            this.SummaryView.BackgroundImageLayout = ImageLayout.None;
            this.SummaryView.Dock = DockStyle.Fill;
            this.SummaryView.Location = new Point(0, 0);
            this.SummaryView.Margin = (new Padding(0));
            this.SummaryView.Name = Dispatch.StringTable.Get(421);
            this.SummaryView.Size = new Size(474, 290);
            this.SummaryView.TabIndex = 12;
            // 
            // ReportTabs
            // 
            this.ReportTabs.Anchor = (AnchorStyles.Top | ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right))));
            this.ReportTabs.Controls.Add(this.SummaryTab);
            this.ReportTabs.Controls.Add(this.ValidationTab);
            this.ReportTabs.Controls.Add(this.SystemInfoTab);
            this.ReportTabs.Location = new Point(16, 87);
            this.ReportTabs.Name = Dispatch.StringTable.Get(422);
            this.ReportTabs.SelectedIndex = 0;
            this.ReportTabs.Size = new Size(482, 318);
            this.ReportTabs.TabIndex = 14;
            this.ReportTabs.Enabled = false;
            // 
            // SummaryTab
            // 
            this.SummaryTab.BackColor = SystemColors.Control;
            this.SummaryTab.Controls.Add(this.SummaryView);
            this.SummaryTab.Location = new Point(4, 24);
            this.SummaryTab.Margin = (new Padding(0));
            this.SummaryTab.Name = Dispatch.StringTable.Get(423);
            this.SummaryTab.Size = new Size(474, 290);
            this.SummaryTab.TabIndex = 0;
            this.SummaryTab.Text = Dispatch.StringTable.Get(424);
            // 
            // ValidationTab
            // 
            this.ValidationTab.BackColor = SystemColors.Control;
            this.ValidationTab.Controls.Add(this.AssemblyList);
            this.ValidationTab.Location = new Point(4, 24);
            this.ValidationTab.Margin = (new Padding(0));
            this.ValidationTab.Name = Dispatch.StringTable.Get(425);
            this.ValidationTab.Size = new Size(474, 290);
            this.ValidationTab.TabIndex = 1;
            this.ValidationTab.Text = Dispatch.StringTable.Get(426);
            // 
            // AssemblyList
            // 
            this.AssemblyList.BorderStyle = BorderStyle.None;
            this.AssemblyList.Columns.AddRange(new ColumnHeader[] {
            this.NameColumn,
            this.VersionColumn,
            this.LocationColumn,
            this.StatusColumn,
            this.DetailsColumn});
            this.AssemblyList.Dock = DockStyle.Fill;
            this.AssemblyList.FullRowSelect = true;
            this.AssemblyList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.AssemblyList.Location = new Point(0, 0);
            this.AssemblyList.Margin = (new Padding(0));
            this.AssemblyList.Name = Dispatch.StringTable.Get(427);
            this.AssemblyList.Size = new Size(474, 290);
            this.AssemblyList.TabIndex = 0;
            this.AssemblyList.UseCompatibleStateImageBehavior = false;
            this.AssemblyList.View = View.Details;
            // 
            // NameColumn
            // 
            this.NameColumn.Text = "Name";
            this.NameColumn.Width = 200;
            // 
            // VersionColumn
            // 
            this.VersionColumn.Text = "Result";
            this.VersionColumn.Width = 90;
            // 
            // LocationColumn
            // 
            this.LocationColumn.Text = "Status";
            this.LocationColumn.Width = 110;
            // 
            // StatusColumn
            // 
            this.StatusColumn.Text = "Description";
            this.StatusColumn.Width = 37;
            // 
            // DetailsColumn
            // 
            this.DetailsColumn.Text = "Instruction";
            this.DetailsColumn.Width = 300;
            // 
            // SystemInfoTab
            // 
            this.SystemInfoTab.BackColor = SystemColors.Control;
            this.SystemInfoTab.Controls.Add(this.SystemInfoBox);
            this.SystemInfoTab.Location = new Point(4, 24);
            this.SystemInfoTab.Name = Dispatch.StringTable.Get(433);
            this.SystemInfoTab.Size = new Size(474, 290);
            this.SystemInfoTab.TabIndex = 2;
            this.SystemInfoTab.Text = Dispatch.StringTable.Get(434);
            // 
            // SystemInfoBox
            // 
            this.SystemInfoBox.BackColor = SystemColors.Control;
            this.SystemInfoBox.BorderStyle = BorderStyle.None;
            this.SystemInfoBox.Dock = DockStyle.Fill;
            this.SystemInfoBox.Location = new Point(0, 0);
            this.SystemInfoBox.Multiline = true;
            this.SystemInfoBox.Name = Dispatch.StringTable.Get(435);
            this.SystemInfoBox.ReadOnly = true;
            this.SystemInfoBox.ScrollBars = ScrollBars.Both;
            this.SystemInfoBox.Size = new Size(474, 290);
            this.SystemInfoBox.TabIndex = 0;
            // 
            // FooterPanel
            // 
            this.FooterPanel.BackColor = Color.Transparent;
            this.FooterPanel.BackgroundImageLayout = ImageLayout.None;
            this.FooterPanel.Controls.Add(this.EmailLinkLabel);
            this.FooterPanel.Controls.Add(this.CopyLinkLabel);
            this.FooterPanel.Controls.Add(this.HelpLinkLabel);
            this.FooterPanel.Location = new Point(65, 124);
            this.FooterPanel.Name = Dispatch.StringTable.Get(436);
            this.FooterPanel.PaintFakeBackground = true;
            this.FooterPanel.Size = new Size(379, 86);
            this.FooterPanel.TabIndex = 17;
            // 
            // EmailLinkLabel
            // 
            this.EmailLinkLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.EmailLinkLabel.AutoSize = true;
            this.EmailLinkLabel.Location = new Point(15, 55);
            this.EmailLinkLabel.Name = Dispatch.StringTable.Get(437);
            this.EmailLinkLabel.Size = new Size(184, 15);
            this.EmailLinkLabel.TabIndex = 22;
            this.EmailLinkLabel.Text = "Send a report to the program developer";
            this.EmailLinkLabel.TextOffset = new Point(0, -2);
            this.EmailLinkLabel.ThemeFont = ThemeFont.Medium;
            this.EmailLinkLabel.Url = "about:blank";
            this.EmailLinkLabel.Click += new EventHandler(OnEmailLabelClick);
            // 
            // CopyLinkLabel
            // 
            this.CopyLinkLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.CopyLinkLabel.AutoSize = true;
            this.CopyLinkLabel.Location = new Point(15, 29);
            this.CopyLinkLabel.Name = Dispatch.StringTable.Get(439);
            this.CopyLinkLabel.Size = new Size(159, 15);
            this.CopyLinkLabel.TabIndex = 20;
            this.CopyLinkLabel.Text = "Visit the program developer\'s support page";
            this.CopyLinkLabel.TextOffset = new Point(0, -2);
            this.CopyLinkLabel.ThemeFont = ThemeFont.Medium;
            this.CopyLinkLabel.Url = "about:blank";
            this.HelpLinkLabel.Click += new EventHandler(CopyReport);
            // 
            // HelpLinkLabel
            // 
            this.HelpLinkLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.HelpLinkLabel.AutoSize = true;
            this.HelpLinkLabel.Location = new Point(0, 0);
            this.HelpLinkLabel.Name = Dispatch.StringTable.Get(441);
            this.HelpLinkLabel.Size = new Size(82, 15);
            this.HelpLinkLabel.TabIndex = 16;
            this.HelpLinkLabel.Text = "Copy the report";
            this.HelpLinkLabel.TextOffset = new Point(0, -2);
            this.HelpLinkLabel.ThemeFont = ThemeFont.Medium;
            // 
            // ErrorReportPanel
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.DefaultIconName = "ErrorIcon";
            this.Name = "ErrorReportPanel";

            this.BodyPanel.ResumeLayout(false);
            this.ReportTabs.ResumeLayout(false);
            this.SummaryTab.ResumeLayout(false);
            this.ValidationTab.ResumeLayout(false);
            this.SystemInfoTab.ResumeLayout(false);
            this.SystemInfoTab.PerformLayout();
            this.FooterPanel.ResumeLayout(false);
            this.FooterPanel.PerformLayout();
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Fills the details tabs and then marks them loaded, so later calls do nothing.
        /// </summary>
        void InternalRefreshTabs()
        {
            if (!this.DetailsLoaded)
            {
                // The results go into the summary view before any tab is removed, so the summary
                // tab always gets content.
                this.AddResults(ValidationRecords, this.SummaryView.ResultsPanel, true);

                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                // Sorting by full name gives the list a stable alphabetical order.
                Array.Sort(assemblies, delegate(Assembly a, Assembly b) { return a.FullName.CompareTo(b.FullName); });

                // The assembly tab is kept only when both support settings are on; otherwise it is
                // removed below.
                if (SuperForm.Context.SupportInfo.IncludeAssemblies && SuperForm.Context.SupportInfo.IncludeDetails)
                {
                    ListViewItem item;
                    foreach (Assembly asm in assemblies)
                    {
                        item = new ListViewItem();
                        // Without this, the bold font and grey colours set on single subitems
                        // would be ignored.
                        item.UseItemStyleForSubItems = false;
                        try
                        {
                            AssemblyName name = asm.GetName();
                            item.Text = name.Name;
                            // Only assemblies whose names start with none of these four prefixes
                            // are drawn in bold, so their own modules stand out from platform
                            // ones.
                            if (!(item.Text.StartsWith("System") || item.Text.StartsWith("Microsoft") || item.Text.StartsWith("Mono") || item.Text.StartsWith("Windows")))
                                item.SubItems[0].Font = new Font(this.Font, FontStyle.Bold);

                            ParsedVersion version = TypeHelper.GetAssemblyVersion(asm);

                            // Subitems are added in column order: the assembly-name version in
                            // grey, then the parsed version in two formats, then the location.
                            item.SubItems.Add(name.Version.ToString(), SystemColors.GrayText, Color.Empty, null);

                            item.SubItems.Add(version.ToString());
                            item.SubItems.Add(version.ToString(@"#YYYY#\.#MM#\.#dd#.#PATCH#"));

                            // Dynamic assemblies, and locations that are null or start with "(",
                            // have no file on disk, so they are listed as "Memory".
                            if (!(asm is System.Reflection.Emit.AssemblyBuilder) && !(asm.Location ?? "").StartsWith("("))
                            {
                                // CodeBase is used only when its first 7 characters differ,
                                // ignoring case, from a table string; on a match Location is shown
                                // instead.
                                if (asm.GlobalAssemblyCache)
                                    item.SubItems.Add(@"(Not Specified)");
                                else if (string.Compare(Dispatch.StringTable.Get(452), 0, asm.CodeBase, 0, 7, true, CultureInfo.InvariantCulture) == 0)
                                    item.SubItems.Add(asm.Location);
                                else
                                    item.SubItems.Add(asm.CodeBase);
                            }
                            else
                                item.SubItems.Add("Memory".L(), SystemColors.GrayText, Color.Empty, null);

                        }
                        catch (Exception ex)
                        {
                            // The item is still added, marked red, and may hold only the subitems
                            // added before the failure.
                            item.Text = "Error: " + ex.Message;
                            item.ForeColor = Color.Red;
                        }
                        this.AssemblyList.Items.Add(item);
                    }
                    // A width of -1 fits the column to its longest item and -2 fits it to its
                    // header text; StatusColumn keeps its 37-pixel width.
                    this.NameColumn.Width = -1;
                    this.VersionColumn.Width = -1;
                    this.LocationColumn.Width = -2;
                    this.DetailsColumn.Width = -1;
                    
                }
                else
                    this.ReportTabs.TabPages.Remove(this.ValidationTab);

                // Like the assembly tab, this tab survives only when both settings are on.
                if (SuperForm.Context.SupportInfo.IncludeSystemInfo && SuperForm.Context.SupportInfo.IncludeDetails)
                    this.SystemInfoBox.Text = Toolbox.MakeSystemInfoString();
                else
                    this.ReportTabs.TabPages.Remove(this.SystemInfoTab);

                // Moves the footer links into the side panel once details are shown, with new
                // bounds and no painted background.
                this.SidePanel.Controls.Add(this.FooterPanel);
                this.FooterPanel.SetBounds(0, 135, 160, 250);
                this.FooterPanel.PaintFakeBackground = false;

                this.CopyLinkLabel.ThemeFont = ThemeFont.Normal;
                // Clearing the font lets the new ThemeFont apply in place of the earlier Medium
                // font.
                this.CopyLinkLabel.Font = null;
                this.CopyLinkLabel.Text = "Visit the support page".L();


                this.EmailLinkLabel.ThemeFont = ThemeFont.Normal;
                this.EmailLinkLabel.Font = null;
                this.EmailLinkLabel.Text = "Send an error report".L();

                // Adds 10 pixels below the footer's top edge.
                this.HelpLinkLabel.Top += 10;
                this.DetailsLoaded = true;

                // The tabs start disabled and are turned on only here, after their content is in
                // place.
                this.ReportTabs.Enabled = true;
                // DetailsButton is null when IncludeDetails is off, so it is checked before use.
                if (DetailsButton != null)
                    this.DetailsButton.Enabled = false;

            }
        }
        /// <summary>
        /// Set at the end of InternalRefreshTabs.
        /// </summary>
        bool DetailsLoaded;
        protected internal override void InitializePanel()
        {
            Button closeButton = this.AddBottomButton("Close");

            // Close is both the Accept and Cancel button, so Enter and Escape both end the panel
            // with Success.
            closeButton.Click += delegate(object sender, EventArgs e) { this.Return(FormResult.Success); };
            closeButton.Focus();
            this.SuperForm.AcceptButton = closeButton;
            this.SuperForm.CancelButton = closeButton;

            // More Info is offered only when details are allowed; otherwise the footer links are
            // turned off.
            if (this.SuperForm.Context.SupportInfo.IncludeDetails)
            {
                this.DetailsButton = this.AddBottomButton("More Info");
                DetailsButton.Click += delegate(object sender, EventArgs e) { InternalRefreshTabs(); };
            }
            else
                this.FooterPanel.Enabled = false;

            // Runs after the buttons exist, so a load at start also disables the just-created More
            // Info button.
            if (DetailsVisibleAtStart)
                InternalRefreshTabs();

            if (this.ReportTitle != null)
                this.SetHeader(this.ReportTitle, this.ReportSubTitle);

            this.CopyLinkLabel.SetIconImage(Images.Bullet_png);
            this.EmailLinkLabel.SetIconImage(Images.Bullet_png);
            this.HelpLinkLabel.SetIconImage(Images.Help_png);

            // With no support address the mail link cannot work, so it is turned off.
            if (this.SuperForm.Context.SupportInfo.Email == null)
                this.EmailLinkLabel.Enabled = false;
        }

        void CopyReport(object sender, EventArgs e)
        {
            // The report uses the label's current text, which is the message passed to the
            // constructor.
            string report = Toolbox.MakeDiagnosticReportString(this.MessageLabel.Text, this.ValidationRecords, this.SuperForm.Context);

            try
            {
                UriValidator.SetDataObject(DataFormats.Text, report);
                this.ShowMessageBox("Error Report Copied", "The error report was copied to the clipboard. Use Control+V to paste the error report into an email, instant message, or other application for review by software support staff.", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // A failure while storing the data shows the exception; the success message
                // appears only if no exception is thrown.
                MessageBoxEx.ShowException(ex);
            }
        }

        private void OnEmailLabelClick(object sender, EventArgs e)
        {
            string report = Toolbox.MakeDiagnosticReportString(this.MessageLabel.Text, this.ValidationRecords, this.SuperForm.Context);

            try
            {
                // A false return gets a warning box with no message text; thrown exceptions go to
                // the exception dialog instead.
                if (!MapiMailer.SendMail(this.SuperForm.Context.SupportInfo.Email, null, "Error Report".L(), report, null, null))
                    this.ShowMessageBox("Unable to Send Email", (string)null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowException(ex);
            }
        }
    }

}
