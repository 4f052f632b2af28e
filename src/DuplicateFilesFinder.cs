using System.Collections.Generic;

namespace DuplicateFilesFinder
{
    public enum ScanMode
    {
        ScanAllFiles,
        ScanOnlyUserDefindFiles
    }

    /// <summary>
    /// Folder paths that the scan passes over, each compared whole.
    /// </summary>
    public sealed class DupSkipFolders : List<string>
    {
    }
}
