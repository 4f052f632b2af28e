using System;
using System.IO;
using System.Security.Cryptography;

public static class HashHelper
{
    public static long GetFileSize(string path)
    {
        return new FileInfo(path).Length;
    }

    /// <summary>
    /// The MD5 of the file's content as hex digits. An unreadable file throws.
    /// </summary>
    public static string ComputeHash(string path)
    {
        using (MD5 md5 = MD5.Create())
        using (FileStream stream = File.OpenRead(path))
        {
            return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
        }
    }
}
