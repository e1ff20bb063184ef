/*
 * Downloads a URL as text in a coroutine, retrying failed requests after a fixed pause. It reports
 * either the body or, after the last failure, the HTTP response code.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace zaltanix.coreserver.downloader
{
    public class GenericDownloader : MonoBehaviour, IGenericDownloader
    {
        public void DownloadText(string url, int retries, float seconds, Action<string> onOk, Action<int> onFail)
        {
            StartCoroutine(Download(url, retries, seconds, onOk, onFail));
        }

        public void InitEngine()
        {

        }

        /// <summary>
        /// Stopping drops downloads in progress without calling onOk or onFail.
        /// </summary>
        public void StopEngine()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// retries is the total number of attempts. With 3, the coroutine pauses after the first
        /// and second failures, and the third failure calls onFail with no pause. With 0 or less,
        /// the loop never runs and neither callback fires.
        /// </summary>
        IEnumerator Download(string url, int retries, float seconds, Action<string> onOk, Action<int> onFail)
        {
            while (retries > 0)
            {
                // A new request is created for each attempt and disposed at the end of the loop
                // body.
                using var web = UnityWebRequest.Get(url);
                yield return web.Send();

                if (web.isNetworkError || web.isHttpError)
                {
                    Debug.LogError("ERROR DOWNLOADING " + url + " Pending retries: " + retries);
                    if(--retries == 0 && onFail != null)
                    {
                        onFail((int)web.responseCode);
                    }
                    if (retries > 0)
                    {
                        yield return new WaitForSeconds(seconds);
                    }
                }
                else
                {
                    if (onOk != null)
                    {
                        onOk(web.downloadHandler.text);
                    }
                    break;
                }
            }
        }
    }
}
