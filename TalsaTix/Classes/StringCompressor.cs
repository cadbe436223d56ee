/*
 * Compresses and decompresses byte arrays and files with raw Deflate or GZip streams. It also uses
 * them to store an XmlExtendedDocument as a compressed file. SaveCompressedXml writes the document
 * to memory and passes the bytes to Compress. ReadCompressedXml reverses this with the Decompress
 * overload that takes no length, then loads the document from memory. The file helpers stream from
 * one file to another without holding the whole content in memory.
 */
using System;
using System.IO;
using System.IO.Compression;
using TalsaTix.Xml;

namespace TalsaTix.Classes
{
public static class StringCompressor
{
    /// <summary>
    /// The deflate stream is opened with leaveOpen, so disposing it writes the final compressed
    /// block into memoryStream without closing it. The result is read back only after that dispose;
    /// reading earlier would return incomplete output.
    /// </summary>
    public static byte[] Compress(byte[] serBytes)
    {
        byte[] data;
        using (var memoryStream = new MemoryStream())
        {
            using (var deflateStream = new DeflateStream(memoryStream, CompressionMode.Compress, true))
            {
                deflateStream.Write(serBytes, 0, serBytes.Length);
            }
            memoryStream.Position = 0;
            data = new byte[memoryStream.Length];
            memoryStream.Read(data, 0, data.Length);
        }

        return data;
    }

    /// <summary>
    /// The caller must know the uncompressed length. Reading loops because one Read can return
    /// fewer bytes than asked for. If the data ends early, the tail of the result stays zero, and
    /// any output beyond originalLength is ignored.
    /// </summary>
    public static byte[] Decompress(byte[] data, int originalLength)
    {
        byte[] decompressedBytes;
        using (var memoryStream = new MemoryStream())
        {
            memoryStream.Write(data, 0, data.Length);
            memoryStream.Position = 0;
            decompressedBytes = new byte[originalLength];
            using (var deflateStream = new DeflateStream(memoryStream, CompressionMode.Decompress))
            {
                int total = 0, read;
                while (total < decompressedBytes.Length && (read = deflateStream.Read(decompressedBytes, total, decompressedBytes.Length - total)) > 0)
                    total += read;
            }
        }
        return decompressedBytes;
    }

    /// <summary>
    /// Used when the uncompressed length is not known: CopyTo drains the deflate stream into a
    /// growing memory stream until the compressed data ends.
    /// </summary>
    public static byte[] Decompress(byte[] data)
    {
        byte[] decompressedBytes;
        using (var memoryStream = new MemoryStream())
        {
            memoryStream.Write(data, 0, data.Length);
            memoryStream.Position = 0;
            using (var deflateStream = new DeflateStream(memoryStream, CompressionMode.Decompress))
            {
                using (var decompressedStream = new MemoryStream())
                {
                    deflateStream.CopyTo(decompressedStream);
                    decompressedBytes = decompressedStream.ToArray();
                }
            }
        }
        return decompressedBytes;
    }

    /// <summary>
    /// Expects raw Deflate data with no GZip header, as written by SaveCompressedXml.
    /// </summary>
    public static XmlExtendedDocument ReadCompressedXml(string fileName)
    {
        
            byte[] data = File.ReadAllBytes(fileName);
            // decompression
            byte[] decompressedBytes = StringCompressor.Decompress(data);
            XmlExtendedDocument xml = new XmlExtendedDocument(false);
            using (MemoryStream stream = new MemoryStream(decompressedBytes))
            {
                xml.Load(stream);
            }
            return xml;
    }

    /// <summary>
    /// ToArray copies the whole stream content whatever Position is, so everything Save wrote gets
    /// compressed. Any existing file at fileName is overwritten.
    /// </summary>
    public static void SaveCompressedXml(XmlExtendedDocument exml, string fileName)
    {

        using (MemoryStream stream = new MemoryStream())
        {
            // compression
            exml.Save(stream);
            stream.Flush();
            stream.Position = 0;
            byte[] data = StringCompressor.Compress(stream.ToArray());
            File.WriteAllBytes(fileName, data);
        }
    }

    /// <summary>
    /// FileMode.Create overwrites an existing target. The deflate stream leaves the target stream
    /// open, and that stream's own using block closes it after the deflate stream has written its
    /// last block.
    /// </summary>
    public static void CompressFile(string path, string compressedPath)
    {
        using (FileStream originFileStream = new FileStream(path, FileMode.Open))
        {
            using (FileStream compressedFileStream = new FileStream(compressedPath, FileMode.Create))
            {
                using (DeflateStream compressionStream = new DeflateStream(compressedFileStream, CompressionMode.Compress, true))
                {
                    originFileStream.CopyTo(compressionStream);
                }
            }
        }
    }

    public static void DecompressFile(string compressedPath, string path)
    {
        using (FileStream compressedFileStream = new FileStream(compressedPath, FileMode.Open))
        {
            using (DeflateStream decompressionStream = new DeflateStream(compressedFileStream, CompressionMode.Decompress))
            {
                using (FileStream decompressedFileStream = new FileStream(path, FileMode.Create))
                {
                    decompressionStream.CopyTo(decompressedFileStream);
                }
            }
        }
    }

    /// <summary>
    /// Same as CompressFile but writes GZip format, which adds a header and checksum around the
    /// deflate data, so its output must be read with DecompressFileWithGZip, not DecompressFile.
    /// </summary>
    public static void CompressFileWithGZip(string path, string compressedPath)
    {
        using (FileStream originFileStream = new FileStream(path, FileMode.Open))
        {
            using (FileStream compressedFileStream = new FileStream(compressedPath, FileMode.Create))
            {
                using (GZipStream compressionStream = new GZipStream(compressedFileStream, CompressionMode.Compress, true))
                {
                    originFileStream.CopyTo(compressionStream);
                }
            }
        }
    }

    public static void DecompressFileWithGZip(string compressedPath, string path)
    {
        using (FileStream compressedFileStream = new FileStream(compressedPath, FileMode.Open))
        {
            using (GZipStream decompressionStream = new GZipStream(compressedFileStream, CompressionMode.Decompress))
            {
                using (FileStream decompressedFileStream = new FileStream(path, FileMode.Create))
                {
                    decompressionStream.CopyTo(decompressedFileStream);
                }
            }
        }
    }
}
}
