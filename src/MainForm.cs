/*
 * Turns the search and skip boxes and the optional file-type list into a fresh AppHost.State, then
 * opens DuplicateFinderForm modally to read it. The constructor stores the window in
 * DuplicateFinderForm.Main, so the grid and status label it exposes publicly can be reached from
 * there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Main window: takes the folders to search and to skip and the optional file types, starts the
/// search dialog, and holds the grid that the dialog fills with groups of equal files.
/// </summary>
public sealed class MainForm : Form
{
    private Label searchLabel;
    private TextBox searchFoldersBox;
    private Label skipLabel;
    private TextBox skipFoldersBox;
    private CheckBox fileTypesCheckBox;
    private TextBox extensionsBox;
    private Button findButton;
    public DataGridView ResultsGrid;
    public Label StatusLabel;

    public MainForm()
    {
        this.InitializeComponent();
        DuplicateFinderForm.Main = this;
        base.Icon = Resources.AppIcon();
    }

    private void InitializeComponent()
    {
        this.searchLabel = new Label();
        this.searchFoldersBox = new TextBox();
        this.skipLabel = new Label();
        this.skipFoldersBox = new TextBox();
        this.fileTypesCheckBox = new CheckBox();
        this.extensionsBox = new TextBox();
        this.findButton = new Button();
        this.ResultsGrid = new DataGridView();
        this.StatusLabel = new Label();
        ((ISupportInitialize)this.ResultsGrid).BeginInit();
        base.SuspendLayout();
        this.searchLabel.AutoSize = true;
        this.searchLabel.Location = new Point(12, 9);
        this.searchLabel.Name = "searchLabel";
        this.searchLabel.TabIndex = 0;
        this.searchLabel.Text = "Folders to search:";
        this.searchFoldersBox.Location = new Point(12, 25);
        this.searchFoldersBox.Multiline = true;
        this.searchFoldersBox.Name = "searchFoldersBox";
        this.searchFoldersBox.ScrollBars = ScrollBars.Vertical;
        this.searchFoldersBox.Size = new Size(300, 60);
        this.searchFoldersBox.TabIndex = 1;
        this.skipLabel.AutoSize = true;
        this.skipLabel.Location = new Point(328, 9);
        this.skipLabel.Name = "skipLabel";
        this.skipLabel.TabIndex = 2;
        this.skipLabel.Text = "Folders to skip:";
        this.skipFoldersBox.Location = new Point(328, 25);
        this.skipFoldersBox.Multiline = true;
        this.skipFoldersBox.Name = "skipFoldersBox";
        this.skipFoldersBox.ScrollBars = ScrollBars.Vertical;
        this.skipFoldersBox.Size = new Size(300, 60);
        this.skipFoldersBox.TabIndex = 3;
        this.fileTypesCheckBox.AutoSize = true;
        this.fileTypesCheckBox.Location = new Point(12, 95);
        this.fileTypesCheckBox.Name = "fileTypesCheckBox";
        this.fileTypesCheckBox.TabIndex = 4;
        this.fileTypesCheckBox.Text = "Only these file types";
        this.extensionsBox.Location = new Point(160, 93);
        this.extensionsBox.Name = "extensionsBox";
        this.extensionsBox.Size = new Size(250, 20);
        this.extensionsBox.TabIndex = 5;
        this.findButton.Location = new Point(528, 91);
        this.findButton.Name = "findButton";
        this.findButton.Size = new Size(100, 23);
        this.findButton.TabIndex = 6;
        this.findButton.Text = "Find duplicates";
        this.findButton.UseVisualStyleBackColor = true;
        this.findButton.Click += new EventHandler(this.OnFindClick);
        this.ResultsGrid.AllowUserToAddRows = false;
        this.ResultsGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.ResultsGrid.Columns.AddRange(new DataGridViewColumn[] {
            new DataGridViewCheckBoxColumn { Name = "Check", HeaderText = string.Empty, Width = 30 },
            new DataGridViewTextBoxColumn { Name = "Name", HeaderText = "Name" },
            new DataGridViewTextBoxColumn { Name = "Path", HeaderText = "Path", Width = 200 },
            new DataGridViewTextBoxColumn { Name = "Size", HeaderText = "Size" },
            new DataGridViewTextBoxColumn { Name = "Modified", HeaderText = "Modified" },
            new DataGridViewTextBoxColumn { Name = "Hash", HeaderText = "Hash", Width = 220 }});
        this.ResultsGrid.Location = new Point(12, 122);
        this.ResultsGrid.Name = "ResultsGrid";
        this.ResultsGrid.Size = new Size(616, 326);
        this.ResultsGrid.TabIndex = 7;
        this.StatusLabel.Dock = DockStyle.Bottom;
        this.StatusLabel.Name = "StatusLabel";
        this.StatusLabel.Size = new Size(640, 20);
        this.StatusLabel.TabIndex = 8;
        this.StatusLabel.TextAlign = ContentAlignment.MiddleLeft;
        base.AutoScaleDimensions = new SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(640, 480);
        this.Controls.Add(this.StatusLabel);
        this.Controls.Add(this.ResultsGrid);
        this.Controls.Add(this.findButton);
        this.Controls.Add(this.extensionsBox);
        this.Controls.Add(this.fileTypesCheckBox);
        this.Controls.Add(this.skipFoldersBox);
        this.Controls.Add(this.skipLabel);
        this.Controls.Add(this.searchFoldersBox);
        this.Controls.Add(this.searchLabel);
        this.Name = "MainForm";
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "Find duplicate files";
        ((ISupportInitialize)this.ResultsGrid).EndInit();
        base.ResumeLayout(false);
        base.PerformLayout();
    }

    /// <summary>
    /// Fills AppHost.State afresh from the inputs, then runs the search dialog over them.
    /// Extensions get the same prefix that the scan puts before a file's extension.
    /// </summary>
    private void OnFindClick(object sender, EventArgs e)
    {
        this.ResultsGrid.Rows.Clear();
        // A new AppState, not a cleared one, drops the previous search's settings; Mode keeps its
        // default, ScanAllFiles, unless the box is checked.
        AppHost.State = new AppState();
        foreach (string folder in FolderLines(this.searchFoldersBox))
        {
            AppHost.State.Roots.Add(new RootEntry { FolderPath = folder });
        }
        AppHost.State.SkipFolders.AddRange(FolderLines(this.skipFoldersBox));
        if (this.fileTypesCheckBox.Checked)
        {
            AppHost.State.Mode = DuplicateFilesFinder.ScanMode.ScanOnlyUserDefindFiles;
            // Splits on spaces only, so "JPG  png" gives "jpg" and "png", while commas stay inside
            // an entry.
            foreach (string extension in this.extensionsBox.Text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                AppHost.State.Extensions.Add(StringResources.GetString(-1053968526) + extension.ToLower());
            }
        }
        // ShowDialog blocks until the dialog closes.
        new DuplicateFinderForm().ShowDialog(this);
    }

    private static List<string> FolderLines(TextBox box)
    {
        List<string> folders = new List<string>();
        foreach (string line in box.Lines)
        {
            // Drops blank lines and trims the rest, so "  /data/photos " becomes "/data/photos";
            // repeated folders are kept.
            if (line.Trim().Length > 0)
            {
                folders.Add(line.Trim());
            }
        }
        return folders;
    }
}
