// Stand-in for the product's embedded, encoded string resources (ResourceStrings and
// StreamByteReader). The ids index text that this source does not carry, so every call refuses
// with an exception that names the id: no text, no data file, no decoder.
using System;
using System.IO;

namespace EmbeddedResources
{
    internal static class ResourceStrings
    {
        internal static string GetString(int tnId)
        {
            throw new InvalidOperationException("Hidden string " + tnId.ToString() + " is not carried by this source.");
        }

        internal static string GetErrormessage(int tnId) { return GetString(tnId); }

        internal static string DecryptString(int tnId) { return GetString(tnId); }

        internal static string Get(int tnId) { return GetString(tnId); }
    }

    internal static class StreamByteReader
    {
        internal static byte[] ReadBytes(long tnKey, Stream toStream)
        {
            throw new InvalidOperationException("Hidden resource " + tnKey.ToString() + " is not carried by this source.");
        }
    }
}
