/*
 * Shared types for the tus upload client: the hashing choice, a progress callback taking bytes
 * sent and total, HTTP verbs, and tus header names.
 */
namespace TusDotNetClient
{
    public enum HashingImplementation
    {
        Sha1Managed,
        SHA1CryptoServiceProvider
    }

    /// <summary>
    /// Both counts are longs, so files over 2 GB report progress without overflowing.
    /// </summary>
    public delegate void ProgressDelegate(long bytesTransferred, long bytesTotal);

    public enum RequestMethod
    {
        Get,
        Post,
        Head,
        Patch,
        Options,
        Delete
    }

    public static class TusHeaderNames
    {
        /// <summary>
        /// Header names used on tus requests and responses.
        /// </summary>
        public const string TusResumable = "Tus-Resumable";
        public const string TusVersion = "Tus-Version";
        public const string TusExtension = "Tus-Extension";
        public const string TusMaxSize = "Tus-Max-Size";
        public const string TusChecksumAlgorithm = "Tus-Checksum-Algorithm";
        public const string UploadLength = "Upload-Length";
        public const string UploadOffset = "Upload-Offset";
        public const string UploadMetadata = "Upload-Metadata";
        public const string UploadChecksum = "Upload-Checksum";
        public const string ContentLength = "Content-Length";
        public const string ContentType = "Content-Type";
    }
}
