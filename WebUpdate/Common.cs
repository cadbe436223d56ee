/*
 * Declares two data-contract types for serialization: FilePart pairs a byte array with a
 * FilePartHeader, whose fields give a file path, length, version, hash, and part size, count and
 * index.
 */
using System.Runtime.Serialization;
using System.ServiceModel;

namespace WebUpdate
{
    [DataContract] 
    public class FilePartHeader
    {
        [DataMember] public string FilePath;
        [DataMember] public long FileLength;
        [DataMember] public int FileVersion;
        [DataMember] public byte[] FileMD5Hash;
        [DataMember] public int PartSize;
        [DataMember] public int PartCount;
        [DataMember] public int PartIndex;
    }

    [DataContract]
    public class FilePart
    {
        [DataMember] public FilePartHeader Header;
        [DataMember] public byte[] Data;
    }
}
