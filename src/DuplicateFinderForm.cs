/*
 * Runs a duplicate-file scan in a small progress window and feeds the matches into the main form's
 * results grid. Loading the form enables a timer whose first tick starts a background thread. That
 * thread walks every configured root folder, hashing each accepted file into fileIndex, then sorts
 * the index and compares neighbouring entries to find runs of equal hashes. Every change to a
 * control, including rows added to Main.ResultsGrid, goes through Invoke so that it runs on the UI
 * thread. Pause and Cancel act on the worker thread directly, by suspending, resuming or aborting
 * it, and the form closes itself when the scan ends or is cancelled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

public sealed class DuplicateFinderForm : Form
{
    private IContainer components;
    private Button pauseButton;
    private Button cancelButton;
    private System.Windows.Forms.Timer startTimer;
    private Label captionLabel;
    private ProgressBar progressBar;
    private PictureBox busyPicture;
    private Label statusLabel;
    /// <summary>
    /// Owning main form whose ResultsGrid and StatusLabel receive the results; AddRow and
    /// SetStatusText read it, so it has to be assigned before a scan starts.
    /// </summary>
    public static MainForm Main;
    /// <summary>
    /// Stays null until the first timer tick; SetWorkerPaused and OnCancelClick use it inside
    /// catch-all blocks.
    /// </summary>
    private Thread workerThread;
    /// <summary>
    /// Counts files added to fileIndex so far; only the worker thread writes it, and it appears in
    /// the status text.
    /// </summary>
    private long scannedCount;
    /// <summary>
    /// Counts every row added to the grid, including the first entry of each group, so a group of
    /// three identical files adds three.
    /// </summary>
    private long duplicateCount;
    /// <summary>
    /// Holds one FileEntry per scanned file; ScanFiles fills it, and FindDuplicates sorts it and
    /// then reads it by position.
    /// </summary>
    private FileIndex fileIndex = new FileIndex();
    public DuplicateFinderForm()
    {
        this.InitializeComponent();
        this.InitializeView();
    }

    /// <summary>
    /// Signature used to marshal AddRow, with its two arguments, onto the UI thread through Invoke.
    /// </summary>
    private delegate void AddRowDelegate(FileEntry entry, bool isChecked);

    private delegate void StatusTextDelegate(string text);

    /// <summary>
    /// Position in the two-colour cycle of NextGroupColor; because it is static, it carries over
    /// from one scan form to the next.
    /// </summary>
    private static int colorIndex = 0;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Hexadecimal numbers here are pixel positions and sizes, and names and captions come from
    /// StringResources. The form has no control box, so Pause and Cancel are the only ways to act
    /// on a running scan.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        this.pauseButton = new Button();
        this.cancelButton = new Button();
        this.startTimer = new System.Windows.Forms.Timer(this.components);
        this.captionLabel = new Label();
        this.progressBar = new ProgressBar();
        this.busyPicture = new PictureBox();
        this.statusLabel = new Label();
        ((ISupportInitialize)this.busyPicture).BeginInit();
        base.SuspendLayout();
        this.pauseButton.Location = new Point(0x80, 0x53);
        this.pauseButton.Name = StringResources.GetString(-1053978619);
        this.pauseButton.Size = new Size(0x4b, 0x17);
        this.pauseButton.TabIndex = 0;
        this.pauseButton.Text = StringResources.GetString(-1053978572);
        this.pauseButton.UseVisualStyleBackColor = true;
        this.pauseButton.Click += new EventHandler(this.OnPauseClick);
        this.cancelButton.Location = new Point(0xd1, 0x53);
        this.cancelButton.Name = StringResources.GetString(-1053978591);
        this.cancelButton.Size = new Size(0x4b, 0x17);
        this.cancelButton.TabIndex = 1;
        this.cancelButton.Text = StringResources.GetString(-1053978577);
        this.cancelButton.UseVisualStyleBackColor = true;
        this.cancelButton.Click += new EventHandler(this.OnCancelClick);
        this.startTimer.Tick += new EventHandler(this.OnTimerTick);
        this.captionLabel.AutoSize = true;
        this.captionLabel.Location = new Point(15, 0x12);
        this.captionLabel.Name = StringResources.GetString(-1053978405);
        this.captionLabel.Size = new Size(0x27, 13);
        this.captionLabel.TabIndex = 2;
        this.captionLabel.Text = StringResources.GetString(-1053978405);
        this.progressBar.Location = new Point(0x12, 0x3e);
        this.progressBar.Name = StringResources.GetString(-1053978423);
        this.progressBar.Size = new Size(0x182, 12);
        this.progressBar.TabIndex = 3;
        this.busyPicture.Location = new Point(0xc0, 0x16);
        this.busyPicture.Name = StringResources.GetString(-1053971918);
        this.busyPicture.Size = new Size(0x39, 13);
        this.busyPicture.TabIndex = 4;
        this.busyPicture.TabStop = false;
        this.statusLabel.AutoSize = true;
        this.statusLabel.Location = new Point(15, 0x27);
        this.statusLabel.Name = StringResources.GetString(-1053978372);
        this.statusLabel.Size = new Size(0x20, 13);
        this.statusLabel.TabIndex = 5;
        this.statusLabel.Text = StringResources.GetString(-1053978372);
        base.AutoScaleDimensions = new SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(0x1a0, 120);
        this.ControlBox = false;
        this.Controls.Add(this.statusLabel);
        this.Controls.Add(this.busyPicture);
        this.Controls.Add(this.progressBar);
        this.Controls.Add(this.captionLabel);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.pauseButton);
        this.FormBorderStyle = FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringResources.GetString(-1053978391);
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = StringResources.GetString(-1053978473);
        base.Load += new EventHandler(this.OnFormLoad);
        ((ISupportInitialize)this.busyPicture).EndInit();
        base.ResumeLayout(false);
        base.PerformLayout();
    }

    /// <summary>
    /// Replaces the captions set in InitializeComponent and shows a count of zero in the status
    /// label before the scan starts.
    /// </summary>
    private void InitializeView()
    {
        this.Text = StringResources.GetString(-1053978487);
        base.Icon = Resources.AppIcon();
        this.progressBar.Visible = true;
        this.busyPicture.Image = Resources.BusyImage();
        this.captionLabel.Text = StringResources.GetString(-1053978452);
        this.UpdateDuplicateCount();
    }

    /// <summary>
    /// Worker-thread entry point. The phases must run in this order because FindDuplicates reads
    /// the index that ScanRoots builds, and the final Close is marshalled because the form belongs
    /// to the UI thread.
    /// </summary>
    private void RunScan()
    {
        this.ScanRoots();
        this.Invoke(new MethodInvoker(() => this.captionLabel.Text = StringResources.GetString(-1053974712)));
        this.Invoke(new MethodInvoker(this.UpdateDuplicateCount));
        this.FindDuplicates();
        this.Invoke(new MethodInvoker(base.Close));
    }

    private void ScanRoots()
    {
        // Each root is passed both as the folder to scan and as the root label shown in the status
        // text for every file beneath it.
        foreach (RootEntry root in AppHost.State.Roots)
        {
            this.ScanFolder(root.FolderPath, root.FolderPath);
        }
    }

    private void OnPauseClick(object sender, EventArgs e)
    {
        // The button caption doubles as the pause state: it shows the running caption until
        // paused, so comparing it with that resource string tells which way to toggle.
        bool running = this.pauseButton.Text == StringResources.GetString(-1053978572);
        if (running)
        {
            this.busyPicture.Visible = false;
            this.pauseButton.Text = StringResources.GetString(-1053975010);
            this.SetWorkerPaused(true);
        }
        else
        {
            this.busyPicture.Visible = true;
            this.pauseButton.Text = StringResources.GetString(-1053978572);
            this.SetWorkerPaused(false);
        }
    }

    private void OnCancelClick(object sender, EventArgs e)
    {
        this.Cursor = Cursors.WaitCursor;
        try
        {
            // Lets the wait cursor paint before the thread calls below block the UI thread.
            Application.DoEvents();
            try
            {
                // A suspended thread is resumed before it is aborted. Join then waits at most 3000
                // ms for it to end, and any failure, such as a thread that has already finished,
                // is ignored.
                this.SetWorkerPaused(false);
                this.workerThread.Abort();
                this.workerThread.Join(0xbb8);
            }
            catch
            {
            }
            // The aborted worker never reaches its own ShowResult, so the partial count is
            // reported here before closing.
            this.ShowResult();
        }
        finally
        {
            this.Cursor = Cursors.Default;
        }
        base.Close();
    }

    private void OnFormLoad(object sender, EventArgs e)
    {
        // Starting the scan from a timer tick rather than from Load lets the form appear first.
        this.startTimer.Enabled = true;
    }

    private void OnTimerTick(object sender, EventArgs e)
    {
        // Disposing the timer stops further ticks, so this handler starts the worker thread once.
        this.startTimer.Dispose();
        this.workerThread = new Thread(new ThreadStart(this.RunScan));
        this.workerThread.IsBackground = true;
        this.workerThread.Start();
    }

    /// <summary>
    /// Errors from Suspend and Resume, such as resuming a thread that is not suspended, are
    /// swallowed, so repeated or early clicks have no effect.
    /// </summary>
    public void SetWorkerPaused(bool paused)
    {
        try
        {
            if (paused)
            {
                this.workerThread.Suspend();
            }
            else
            {
                this.workerThread.Resume();
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Only the root folder itself is checked against the skip list here; ScanSubfolders checks
    /// each child before descending into it.
    /// </summary>
    public void ScanFolder(string folder, string rootPath)
    {
        if (this.IsSkippedFolder(folder))
        {
            return;
        }
        this.ScanFiles(folder, rootPath);
        this.ScanSubfolders(folder, rootPath);
    }

    private void ScanFiles(string folder, string rootPath)
    {
        try
        {
            // An unreadable folder makes GetFiles throw, and the outer catch then skips that whole
            // folder without stopping the scan.
            string[] files = Directory.GetFiles(folder, StringResources.GetString(-1053974192));
            int index = 0;
            while (index < files.Length)
            {
                string text = files[index];
                try
                {
                    bool included = true;
                    // In this mode a file is accepted only when its lower-cased extension, with
                    // the resource prefix added, is in the configured extension list; in any other
                    // mode every file is accepted.
                    if (AppHost.State.Mode == DuplicateFilesFinder.ScanMode.ScanOnlyUserDefindFiles)
                    {
                        string extension = StringResources.GetString(-1053968526) + Path.GetExtension(text).ToLower();
                        included = AppHost.State.Extensions.Contains(extension);
                    }
                    if (included)
                    {
                        try
                        {
                            string extension = StringResources.GetString(-1053968526) + Path.GetExtension(text).ToLower();
                            included = AppHost.State.Extensions.Contains(extension);
                            // Size, write time and hash are read from disk here; if any of them
                            // fails, for example on a locked file, the catch below drops just this
                            // file.
                            FileEntry row = new FileEntry
                            {
                                Name = Path.GetFileName(text),
                                FullPath = text,
                                Size = HashHelper.GetFileSize(text),
                                Modified = Convert.ToString(File.GetLastWriteTime(text)),
                                Hash = HashHelper.ComputeHash(text)
                            };
                            this.fileIndex.Add(row);
                            this.scannedCount += 1L;
                            // Marshalled so the label changes only on the UI thread; the lambda
                            // reads scannedCount and rootPath at the moment Invoke runs it.
                            this.Invoke(new MethodInvoker(() => this.statusLabel.Text = StringResources.GetString(-1053974676) + rootPath + StringResources.GetString(-1053974756) + this.scannedCount + StringResources.GetString(-1053974779)));
                            Application.DoEvents();
                            Application.DoEvents();
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
                Application.DoEvents();
                index++;
            }
        }
        catch
        {
        }
    }

    private void ScanSubfolders(string folder, string rootPath)
    {
        try
        {
            // The scan is depth first: each child is scanned for files and then for its own
            // subfolders. A skipped child leaves out its whole subtree.
            string[] directories = Directory.GetDirectories(folder);
            int index = 0;
            while (index < directories.Length)
            {
                string text = directories[index];
                try
                {
                    if (!this.IsSkippedFolder(text))
                    {
                        try
                        {
                            this.ScanFiles(text, rootPath);
                            this.ScanSubfolders(text, rootPath);
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
                Application.DoEvents();
                Application.DoEvents();
                index++;
            }
        }
        catch
        {
        }
    }

    private void UpdateDuplicateCount()
    {
        this.statusLabel.Text = this.duplicateCount + StringResources.GetString(-1053974723);
    }

    private bool IsSkippedFolder(string folder)
    {
        // Matching uses the exact path string passed in, so a folder is skipped only when
        // SkipFolders holds it in that same form.
        return AppHost.State.SkipFolders.Contains(folder);
    }

    /// <summary>
    /// Only consecutive entries are compared, so this depends on Sort placing equal hashes next to
    /// each other. index marks the first entry of the current run, and position moves ahead of it.
    /// </summary>
    private void FindDuplicates()
    {
        this.fileIndex.Sort();
        // This colour is replaced when the first group opens, so the call only advances the cycle:
        // when colorIndex starts at 0, the first group gets LightSeaGreen.
        Color groupColor = this.NextGroupColor();
        int count = this.fileIndex.Count();
        this.Invoke(new MethodInvoker(() => this.progressBar.Maximum = count));
        this.Invoke(new MethodInvoker(() => this.progressBar.Visible = true));
        int index = 0;
        bool inGroup = false;
        // Trace with sorted hashes A, A, A, B, B. Position 1 matches index 0, so entry 0
        // (unchecked) and entry 1 (checked) are added in a new colour. Position 2 still matches
        // entry 0 and is added. Position 3 differs, so index becomes 3, and position 4 matches it
        // and opens a second group. Five rows are added and duplicateCount ends at 5.
        int position = index + 1;
        while (position < count)
        {
            try
            {
                this.Invoke(new MethodInvoker(() => this.progressBar.Value = position));
                Application.DoEvents();
                FileEntry left = this.fileIndex.Get(index);
                FileEntry other = this.fileIndex.Get(position);
                // Empty hashes never match, so files whose hash came back empty are never grouped.
                if ((left.Hash == other.Hash) && (left.Hash != string.Empty))
                {
                    if (!inGroup)
                    {
                        groupColor = this.NextGroupColor();
                        left.RowColor = groupColor;
                        this.Invoke(new AddRowDelegate(this.AddRow), left, false);
                        this.duplicateCount += 1L;
                        this.Invoke(new MethodInvoker(this.UpdateDuplicateCount));
                        inGroup = true;
                    }
                    other.RowColor = groupColor;
                    this.Invoke(new AddRowDelegate(this.AddRow), other, true);
                    this.duplicateCount += 1L;
                    this.Invoke(new MethodInvoker(this.UpdateDuplicateCount));
                }
                else
                {
                    // On a mismatch the run ends, and the entry at position becomes the anchor of
                    // the next candidate run.
                    inGroup = false;
                    index = position;
                }
                Application.DoEvents();
            }
            catch
            {
            }
            position++;
        }
        this.Invoke(new MethodInvoker(this.ShowResult));
    }

    private void ShowResult()
    {
        // With zero duplicates a fixed message is used; otherwise the message is the count
        // followed by a resource suffix.
        string message = this.duplicateCount == 0L ? StringResources.GetString(-1053974565) : (this.duplicateCount + StringResources.GetString(-1053974534));
        try
        {
            // If the main form's status label cannot be updated, for example because Main is
            // unset, the message box is still shown.
            this.SetStatusText(message);
        }
        catch
        {
        }
        MessageBox.Show(this, message, StringResources.GetString(-1053967571), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }

    /// <summary>
    /// Alternates two background colours so that neighbouring groups in the grid look different;
    /// the index wraps to 0 once it passes the end of the array.
    /// </summary>
    private Color NextGroupColor()
    {
        Color[] colorArray = new Color[] { Color.LightSkyBlue, Color.LightSeaGreen };
        if (colorIndex >= colorArray.Length)
        {
            colorIndex = 0;
        }
        return colorArray[colorIndex++];
    }

    private void SetStatusText(string text)
    {
        Main.StatusLabel.Text = text;
    }

    /// <summary>
    /// Runs on the UI thread through AddRowDelegate. The cells are added in a fixed order (check
    /// box, name, path, size, modified time, hash) and fill the grid's columns by position, and Tag
    /// keeps the FileEntry.
    /// </summary>
    private void AddRow(FileEntry entry, bool isChecked)
    {
        try
        {
            DataGridViewRow row = new DataGridViewRow();
            row.Tag = entry;
            // FindDuplicates passes only the first file of each group unchecked, so the checked
            // rows are the extra copies.
            DataGridViewCheckBoxCell cell = new DataGridViewCheckBoxCell
            {
                Value = isChecked
            };
            DataGridViewTextBoxCell nameCell = new DataGridViewTextBoxCell
            {
                Value = entry.Name
            };
            DataGridViewTextBoxCell pathCell = new DataGridViewTextBoxCell
            {
                Value = entry.FullPath
            };
            DataGridViewTextBoxCell sizeCell = new DataGridViewTextBoxCell
            {
                Value = entry.Size
            };
            DataGridViewTextBoxCell modifiedCell = new DataGridViewTextBoxCell
            {
                Value = entry.Modified
            };
            DataGridViewTextBoxCell hashCell = new DataGridViewTextBoxCell
            {
                Value = entry.Hash
            };
            row.Cells.Add(cell);
            row.Cells.Add(nameCell);
            row.Cells.Add(pathCell);
            row.Cells.Add(sizeCell);
            row.Cells.Add(modifiedCell);
            row.Cells.Add(hashCell);
            foreach (DataGridViewCell rowCell in row.Cells)
            {
                // Every cell gets the group colour so that the whole row is shaded.
                rowCell.Style.BackColor = entry.RowColor;
            }
            Main.ResultsGrid.Rows.Add(row);
            // The count includes every row now in the grid, not only rows from this scan.
            this.SetStatusText(StringResources.GetString(-1053974918) + Main.ResultsGrid.Rows.Count);
        }
        catch
        {
        }
        Application.DoEvents();
        Application.DoEvents();
    }
}
