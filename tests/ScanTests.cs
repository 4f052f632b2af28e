/*
 * Checks FileIndex ordering and HashHelper's content-based hash, its size reading and its failure
 * on a missing file.
 */
using System.IO;
using Xunit;

public class ScanTests
{
    [Fact]
    public void SortPutsEqualHashesNextToEachOther()
    {
        FileIndex index = new FileIndex();
        // Empty hashes sort first under ordinal comparison, ahead of "A" and "B", so the expected
        // order is two empties, then the As, then the Bs.
        foreach (string hash in new[] { "B", "A", "", "B", "A", "" })
        {
            index.Add(new FileEntry { Hash = hash });
        }

        index.Sort();

        string hashes = string.Empty;
        for (int i = 0; i < index.Count(); i++)
        {
            hashes += index.Get(i).Hash + ",";
        }
        Assert.Equal(",,A,A,B,B,", hashes);
    }

    [Fact]
    public void HashAndSizeComeFromContentAndUnreadableFileThrows()
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        try
        {
            string first = Path.Combine(folder, "first.txt");
            string copy = Path.Combine(folder, "copy.bin");
            string other = Path.Combine(folder, "other.txt");
            // File.WriteAllText writes UTF-8 without a byte order mark, so "same content" is 12
            // bytes, and the copy's different extension shows the name plays no part in the hash.
            File.WriteAllText(first, "same content");
            File.WriteAllText(copy, "same content");
            File.WriteAllText(other, "other content");

            Assert.Equal(HashHelper.ComputeHash(first), HashHelper.ComputeHash(copy));
            Assert.NotEqual(HashHelper.ComputeHash(first), HashHelper.ComputeHash(other));
            Assert.Equal(12L, HashHelper.GetFileSize(first));
            Assert.Throws<FileNotFoundException>(() => HashHelper.ComputeHash(Path.Combine(folder, "missing")));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
