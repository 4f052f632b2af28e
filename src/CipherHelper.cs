// Stand-in: the encrypted string table that StringResources reads, and its cipher, are not part of
// this project, so nothing is decoded here.
using System;

internal static class CipherHelper
{
    public static byte[] Decrypt(byte[] key, byte[] data)
    {
        throw new NotSupportedException("The string table's cipher is not part of this project.");
    }
}
