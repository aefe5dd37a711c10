// The game's own ZipUtility, written from its callers: a battle-socket line (isZipRecv) is the Base64 of the GZip of its UTF-8 text.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

public static class ZipUtility
{
    public static string Zip(string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        using (MemoryStream output = new MemoryStream())
        {
            using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
            {
                gzip.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(output.ToArray());
        }
    }

    // The socket hands over the line with its "\r": Base64 skips white space.
    public static string UnZip(string zipText)
    {
        byte[] bytes = Convert.FromBase64String(zipText.Trim());
        using (GZipStream gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
        using (MemoryStream output = new MemoryStream())
        {
            gzip.CopyTo(output);
            return Encoding.UTF8.GetString(output.ToArray());
        }
    }
}
