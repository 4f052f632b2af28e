using System.Collections.Generic;
using System.Drawing;

public sealed class FileEntry
{
    public string Name;
    public string FullPath;
    public long Size;
    public string Modified;
    public string Hash;
    public Color RowColor;
}

/// <summary>
/// The scanned files. Sort orders them by hash, so that equal hashes sit next to each other.
/// </summary>
public sealed class FileIndex
{
    private List<FileEntry> entries = new List<FileEntry>();

    public void Add(FileEntry entry)
    {
        this.entries.Add(entry);
    }

    public void Sort()
    {
        this.entries.Sort((left, right) => string.CompareOrdinal(left.Hash, right.Hash));
    }

    public int Count()
    {
        return this.entries.Count;
    }

    public FileEntry Get(int index)
    {
        return this.entries[index];
    }
}
