/*
 * MD5 digest of a string (UTF-8) as lower-case hex.
 */
using System.Security.Cryptography;
using System.Text;

public static class MD5Helper
{
    public static string GetMd5Hash(MD5 md5Hash, string input)
    {
        // A null input hashes like an empty string; the caller supplies and owns the MD5 instance.
        byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty));
        StringBuilder builder = new StringBuilder(data.Length * 2);
        for (int i = 0; i < data.Length; i++)
        {
            // "x2" writes each byte as two lower-case hex digits, so a 16-byte MD5 digest gives 32
            // characters.
            builder.Append(data[i].ToString("x2"));
        }
        return builder.ToString();
    }
}
