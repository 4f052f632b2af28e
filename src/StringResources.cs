/*
 * Returns text for an integer id, reading it on first use from an encoded record in an embedded
 * resource stream and then caching it. All state is static and the method is synchronized, so
 * concurrent callers take turns on the single reader.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static class StringResources
{
    /// <summary>
    /// Created with room for 430 entries; reaching that count is what makes the method close the
    /// reader below.
    /// </summary>
    private static readonly Dictionary<int, string> cache = new Dictionary<int, string>(430);
    private static BinaryReader reader;
    private static byte[] sharedKey;
    private static short keyLength;
    private static byte[] publicKeyToken;

    [MethodImpl(MethodImplOptions.Synchronized)]
    public static string GetString(int index)
    {
        string str;
        if (!cache.TryGetValue(index, out str))
        {
            // Opened on the first cache miss. The header gives either one key shared by all
            // records or, when its first value is zero, a key length applied to each record.
            if (reader == null)
            {
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                Assembly callingAssembly = Assembly.GetCallingAssembly();
                reader = new BinaryReader(executingAssembly.GetManifestResourceStream("\u2005\u2002\u2000\u200B\u200B\u200A\u200B\u2009\u2003\u2001\u2009\u2001\u2004"));
                short num = (short) (reader.ReadInt16() ^ 0x7b1c);
                if (num == 0)
                {
                    keyLength = (short) (reader.ReadInt16() ^ 0x4c07);
                }
                else
                {
                    sharedKey = reader.ReadBytes(num);
                }
                // An empty token is turned into null so that the extra masking step below is
                // skipped.
                publicKeyToken = callingAssembly.GetName().GetPublicKeyToken();
                if ((publicKeyToken != null) && (publicKeyToken.Length == 0))
                {
                    publicKeyToken = null;
                }
            }
            // The id, XORed with a constant, gives the record's byte offset in the stream.
            int offset = index ^ -1053968560;
            reader.BaseStream.Position = offset;
            byte[] key;
            if (sharedKey != null)
            {
                key = sharedKey;
            }
            else
            {
                // A stored length of -1 means every record begins with its own key length.
                short length = (keyLength == -1) ? (short) (reader.ReadInt16() ^ 9116 ^ offset) : keyLength;
                key = (length == 0) ? null : reader.ReadBytes(length);
            }
            int count = (reader.ReadInt32() ^ offset) ^ -1939151120;
            // The top bit of the stored count selects the text format: set means one byte per
            // character, clear means UTF-16.
            bool flag = (count & int.MinValue) != 0;
            if (flag)
            {
                count &= 0x7fffffff;
            }
            byte[] bytes = CipherHelper.Decrypt(key, reader.ReadBytes(count));
            if (publicKeyToken != null)
            {
                for (int i = 0; i < count; i++)
                {
                    // Each byte is XORed with a token byte rotated left by three bits, cycling
                    // through the first eight token bytes.
                    byte mask = publicKeyToken[i & 7];
                    mask = (byte) ((mask << 3) | (mask >> 5));
                    bytes[i] = (byte) (bytes[i] ^ mask);
                }
            }
            if (flag)
            {
                char[] chArray = new char[count];
                for (int j = 0; j < count; j++)
                {
                    chArray[j] = (char) bytes[j];
                }
                str = new string(chArray);
            }
            else
            {
                str = Encoding.Unicode.GetString(bytes, 0, bytes.Length);
            }
            str = string.Intern(str);
            cache.Add(index, str);
            // Once 430 strings are cached, the stream and the key material are released; a later
            // miss would find reader null and reopen it.
            if (cache.Count == 430)
            {
                reader.Close();
                reader = null;
                publicKeyToken = null;
                sharedKey = null;
            }
        }
        return str;
    }
}
