/*
 * Drives MainForm through the program's entry point and through its Find button, checking the grid
 * layout and what a click leaves in AppHost.State.
 */
using System;
using System.Windows.Forms;
using Xunit;

public class MainFormTests
{
    [Fact]
    public void StartOpensMainWindowWithGridColumnsInAddRowOrder()
    {
        MainForm shown = null;
        string[] headers = null;
        Type firstColumn = null;
        EventHandler onIdle = null;
        // Runs once the message loop goes idle, after the window is up; it unsubscribes first so
        // it fires once, reads the form through DuplicateFinderForm.Main and closes it, which ends
        // Application.Run.
        onIdle = (sender, e) =>
        {
            Application.Idle -= onIdle;
            shown = DuplicateFinderForm.Main;
            DataGridViewColumnCollection columns = shown.ResultsGrid.Columns;
            firstColumn = columns[0].GetType();
            // The first column is the check box column, so headers skip it: six columns give five
            // headers.
            headers = new string[columns.Count - 1];
            for (int i = 1; i < columns.Count; i++)
            {
                headers[i - 1] = columns[i].HeaderText;
            }
            shown.Close();
        };
        Application.Idle += onIdle;
        // Runs Main on this thread; it returns only after the idle handler closes the window.
        typeof(AppHost).Assembly.EntryPoint.Invoke(null, null);

        Assert.NotNull(shown);
        Assert.Equal(typeof(DataGridViewCheckBoxColumn), firstColumn);
        Assert.Equal(new[] { "Name", "Path", "Size", "Modified", "Hash" }, headers);
    }

    [Fact]
    public void FindDuplicatesFillsStateAfreshThenOpensSearchDialog()
    {
        using (MainForm form = new MainForm())
        {
            form.Show();
            // The leftover row and root show that a click clears the grid and replaces the state
            // rather than appending to it.
            form.ResultsGrid.Rows.Add(false, "old", "/old/old", 1, "", "");
            AppHost.State.Roots.Add(new RootEntry { FolderPath = "/old" });
            ((TextBox)form.Controls.Find("searchFoldersBox", true)[0]).Text = "  /data/photos \r\n\r\n/data/music";
            ((TextBox)form.Controls.Find("skipFoldersBox", true)[0]).Text = "/data/photos/cache";
            Button find = (Button)form.Controls.Find("findButton", true)[0];

            // The search dialog reads its captions from the string table that the project lacks.
            Assert.Throws<ArgumentNullException>(() => find.PerformClick());

            Assert.Empty(form.ResultsGrid.Rows);
            Assert.Equal(new[] { "/data/photos", "/data/music" }, AppHost.State.Roots.ConvertAll(root => root.FolderPath));
            Assert.Equal(new[] { "/data/photos/cache" }, AppHost.State.SkipFolders);
            Assert.Equal(DuplicateFilesFinder.ScanMode.ScanAllFiles, AppHost.State.Mode);
            Assert.Empty(AppHost.State.Extensions);
        }
    }
}
