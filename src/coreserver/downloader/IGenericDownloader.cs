using System;

namespace zaltanix.coreserver.downloader
{
    public interface IGenericDownloader
    {
        /// <summary>
        /// Fetches the text at url, trying up to retries times; onFail gets the last response code.
        /// </summary>
        void DownloadText(string url, int retries, float seconds, Action<string> onOk, Action<int> onFail);
        void InitEngine();
        void StopEngine();
    }
}
