using System;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// The program's start, and the search settings that MainForm fills and DuplicateFinderForm reads.
/// </summary>
public static class AppHost
{
    public static AppState State = new AppState();

    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();
        Application.Run(new MainForm());
    }
}

public sealed class AppState
{
    public List<RootEntry> Roots = new List<RootEntry>();
    public DuplicateFilesFinder.ScanMode Mode;
    public List<string> Extensions = new List<string>();
    public DuplicateFilesFinder.DupSkipFolders SkipFolders = new DuplicateFilesFinder.DupSkipFolders();
}

public sealed class RootEntry
{
    public string FolderPath;
}
