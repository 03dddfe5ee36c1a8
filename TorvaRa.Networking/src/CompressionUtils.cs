/*
 * Gzip compression and decompression of in-memory byte arrays, with string overloads that go
 * through UTF-8. MKNet uses Compress to build compressed request bodies and DecompressToString to
 * inflate responses that begin with the gzip header.
 */
#region — CompressionUtils MK.Networking
using ICSharpCode.SharpZipLib.GZip;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

namespace TorvaRa.Networking
{
    public static class CompressionUtils
    {
        public static byte[] Compress(string value)
        {
            // Strings are encoded as UTF-8 before compression, so DecompressToString is the
            // matching way to read them back.
            byte[] input = Encoding.UTF8.GetBytes(value);
            return Compress(input);
        }

        public static string DecompressToString(byte[] bytes)
        {
            byte[] buffer = DecompressToBytes(bytes);
            return Encoding.UTF8.GetString(buffer);
        }

        public static byte[] Compress(byte[] bytes)
        {
            using (var memory = new MemoryStream())
            {
                using (var gzip = new GZipOutputStream(memory))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                // The array is taken only after the inner using block has disposed the gzip
                // stream, because disposing it writes the final compressed block and the gzip
                // trailer into memory.
                return memory.ToArray();
            }
        }

        public static byte[] DecompressToBytes(byte[] bytes)
        {
            // A null input returns null instead of throwing.
            if (bytes == null)
                return null;

            MemoryStream input = new MemoryStream(bytes);
            MemoryStream output = new MemoryStream();
            using (GZipInputStream gzip = new GZipInputStream(input))
            {
                byte[] buffer = new byte[4096];
                int length;
                // Output is read in 4096-byte chunks until Read returns 0, so the decompressed
                // size is not limited by the buffer.
                while ((length = gzip.Read(buffer, 0, buffer.Length)) != 0)
                {
                    output.Write(buffer, 0, length);
                }
                
                return output.ToArray();
            }
        }
    }
}
#endregion
