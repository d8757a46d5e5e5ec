/*
 * Sends one form-encoded POST as soon as it is constructed and reports back through the callback
 * passed in. PostData starts the request, RequestReady writes the body, and ResponseReady posts
 * ExtractResponse, or a bare callback on a WebException, through Basic.SyncContext.
 * ExtractResponse stores the body text in result before invoking the callback, so a handler reads
 * result from the sender.
 */
using System;
using System.Net;
using System.IO;
using System.Windows;

namespace Syriren
{
    public class HttpPacket
    {
        private string postData = string.Empty;
        private Uri url;
        private EventHandler completed;
        public string result;
        private int state = 0;
        private DateTime time;

        public HttpPacket(string uri, string data, EventHandler cb)
        {
            if (uri.IndexOf("http://") == -1)
            {
                var sourceUri = Application.Current.Host.Source.AbsoluteUri;
                var point = sourceUri.LastIndexOf("/");
                uri = sourceUri.Substring(0, point + 1) + uri;
            }

            this.time = DateTime.Now;
            // The tmp query value is the current tick count, so each packet gets its own URL.
            url = new Uri(uri + "?tmp=" + this.time.Ticks.ToString(), UriKind.Absolute);
            completed = cb;
            postData = data;
            PostData();
        }

        private void PostData()
        {
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = "POST";
            request.AllowReadStreamBuffering = true;
            request.ContentType = "application/x-www-form-urlencoded";
            request.BeginGetRequestStream(new AsyncCallback(RequestReady), request);
        }

        private void RequestReady(IAsyncResult asyncResult)
        {
            HttpWebRequest request = asyncResult.AsyncState as HttpWebRequest;
            Stream stream = request.EndGetRequestStream(asyncResult);

            StreamWriter wirter = new StreamWriter(stream);
            wirter.Write(postData);
            wirter.Close();
            wirter.Dispose();

            // The response is requested only after the writer has closed the request stream, so
            // the whole body is written first.
            request.BeginGetResponse(new AsyncCallback(ResponseReady), request);
        }

        private void ResponseReady(IAsyncResult asyncResult)
        {
            HttpWebRequest request = asyncResult.AsyncState as HttpWebRequest;
            WebResponse response;
            try
            {
                response = request.EndGetResponse(asyncResult);
            }
            catch (WebException e)
            {
                if (e.Response != null)
                {
                    e.Response.Close();
                }
                // No body to read; the handler still runs and finds result unset.
                Basic.SyncContext.Post(s => completed.Invoke(this, null), null);
                return;
            }
            Basic.SyncContext.Post(ExtractResponse, response);
        }

        private void ExtractResponse(object state)
        {
            WebResponse response = state as WebResponse;
            Stream responseStream = response.GetResponseStream();
            StreamReader reader = new StreamReader(responseStream);
            result = new StreamReader(responseStream).ReadToEnd();
            response.Close();
            responseStream.Close();
            responseStream.Dispose();
            reader.Close();
            reader.Dispose();
            completed.Invoke(this, null);
        }
    }
}
