/*
 * JSON shape of a download answer: a list of entries, each holding file content as a ByteArray
 * string.
 */
using System.Collections.Generic;

namespace TalraFen
{
    public class omnidownload
    {
        public List<DownloadResponse> DownloadResponse { get; set; }
    }

    public class DownloadResponse
    {
        public string ByteArray { get; set; }
    }
}
