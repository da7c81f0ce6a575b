/*
 * Computes a file's CRC-32 by reading it in 4096-byte blocks through SharpZipLib's Crc32, so
 * memory use stays the same for any file size.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Checksum;

namespace Setup
{
    /// <summary>
    /// 文件的CRC-32校验
    /// </summary>
    public static class CRC32
    {
        public static ulong FileCRC(string fileName)
        {
            Crc32 crc = new Crc32();
            using (FileStream fs = File.OpenRead(fileName))
            {
                byte[] buf = new byte[4096];
                int len;
                while ((len = fs.Read(buf, 0, buf.Length)) > 0)
                {
                    // Only the len bytes just read go in, so a short last block adds no stale
                    // bytes left over from the previous read.
                    crc.Update(new System.ArraySegment<byte>(buf, 0, len));
                }
            }
            return (ulong)crc.Value;
        }
    }
}
