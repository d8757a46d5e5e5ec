// Silverlight stand-in: System.Net.WebClient (Silverlight's System.Net.dll). Not Silverlight's code: requests go over
// real HTTP with HttpClient; a relative URI is taken relative to the XAP (Application.Current.Host.Source); the
// Completed events are raised on the UI dispatcher; a string is decoded in Encoding, a leading byte-order mark dropped.
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;

namespace System.Net
{
    public class WebClient
    {
        private static readonly HttpClient _http = new HttpClient();
        private CancellationTokenSource _cts;
        private readonly WebHeaderCollection _headers = new WebHeaderCollection();

        public WebClient()
        {
            Encoding = Encoding.UTF8;
            Uri src = Application.Current == null ? null : Application.Current.Host.Source;
            BaseAddress = src == null ? "" : src.AbsoluteUri;
            AllowReadStreamBuffering = true;
        }

        public string BaseAddress { get; set; }
        public Encoding Encoding { get; set; }

        /// <summary>The text in Encoding, a byte-order mark at its start (UTF-8 or UTF-16) taking precedence and dropped.</summary>
        private string Decode(byte[] bytes)
        {
            foreach (Encoding e in new Encoding[] { Encoding.UTF8, Encoding.Unicode, Encoding.BigEndianUnicode })
            {
                byte[] bom = e.GetPreamble();
                if (bytes.Length >= bom.Length && bom.SequenceEqual(bytes.Take(bom.Length))) return e.GetString(bytes, bom.Length, bytes.Length - bom.Length);
            }
            return Encoding.GetString(bytes);
        }
        public bool IsBusy { get { return _cts != null; } }
        /// <summary>
        /// AllowReadStreamBuffering is stored but never read: Run always reads the whole body into
        /// memory before raising a Completed event. In Silverlight, when it is false,
        /// OpenReadCompleted gets a stream before the download has finished.
        /// </summary>
        public bool AllowReadStreamBuffering { get; set; }
        public bool AllowWriteStreamBuffering { get; set; }
        /// <summary>
        /// Run never reads Credentials or UseDefaultCredentials, so no credentials are sent because
        /// of them. In Silverlight, credentials set here go with the request.
        /// </summary>
        public ICredentials Credentials { get; set; }
        public bool UseDefaultCredentials { get; set; }
        /// <summary>
        /// Assigning Headers does nothing in this stub: the assigned collection is dropped and the
        /// existing one stays in use. In Silverlight the setter replaces the collection.
        /// </summary>
        public WebHeaderCollection Headers { get { return _headers; } set { } }
        public WebHeaderCollection ResponseHeaders { get; private set; }

        public event DownloadStringCompletedEventHandler DownloadStringCompleted;
        public event OpenReadCompletedEventHandler OpenReadCompleted;
        public event UploadStringCompletedEventHandler UploadStringCompleted;
        /// <summary>
        /// DownloadProgressChanged is never raised in this stub, while Silverlight raises it as a
        /// download's bytes arrive.
        /// </summary>
        public event DownloadProgressChangedEventHandler DownloadProgressChanged;

        public void DownloadStringAsync(Uri address) { DownloadStringAsync(address, null); }

        public void DownloadStringAsync(Uri address, object userToken)
        {
            Run(address, userToken, HttpMethod.Get, null, Decode, (r, err, cancelled) =>
            {
                if (DownloadStringCompleted != null) DownloadStringCompleted(this, new DownloadStringCompletedEventArgs((string)r, err, cancelled, userToken));
            });
        }

        public void OpenReadAsync(Uri address) { OpenReadAsync(address, null); }

        public void OpenReadAsync(Uri address, object userToken)
        {
            Run(address, userToken, HttpMethod.Get, null, bytes => new MemoryStream(bytes), (r, err, cancelled) =>
            {
                if (OpenReadCompleted != null) OpenReadCompleted(this, new OpenReadCompletedEventArgs((Stream)r, err, cancelled, userToken));
            });
        }

        public void UploadStringAsync(Uri address, string data) { UploadStringAsync(address, "POST", data, null); }
        public void UploadStringAsync(Uri address, string method, string data) { UploadStringAsync(address, method, data, null); }

        public void UploadStringAsync(Uri address, string method, string data, object userToken)
        {
            Run(address, userToken, new HttpMethod(method ?? "POST"), data, Decode, (r, err, cancelled) =>
            {
                if (UploadStringCompleted != null) UploadStringCompleted(this, new UploadStringCompletedEventArgs((string)r, err, cancelled, userToken));
            });
        }

        public void CancelAsync() { CancellationTokenSource c = _cts; if (c != null) c.Cancel(); }

        private Uri Resolve(Uri address)
        {
            if (address.IsAbsoluteUri) return address;
            if (string.IsNullOrEmpty(BaseAddress)) throw new InvalidOperationException("A relative URI needs the XAP's address (StandInHost.XapUri).");
            return new Uri(new Uri(BaseAddress), address);
        }

        private void Run(Uri address, object token, HttpMethod method, string body, Func<byte[], object> make, Action<object, Exception, bool> done)
        {
            if (address == null) throw new ArgumentNullException("address");
            if (_cts != null) throw new NotSupportedException("WebClient does not support concurrent I/O operations.");
            Uri uri = Resolve(address);
            CancellationTokenSource cts = _cts = new CancellationTokenSource();
            Threading.Tasks.Task.Run(async () =>
            {
                object result = null; Exception error = null; bool cancelled = false;
                try
                {
                    using (HttpRequestMessage req = new HttpRequestMessage(method, uri))
                    {
                        if (body != null) req.Content = new StringContent(body, Encoding, "application/x-www-form-urlencoded");
                        foreach (string k in _headers.AllKeys) req.Headers.TryAddWithoutValidation(k, _headers[k]);
                        using (HttpResponseMessage resp = await _http.SendAsync(req, cts.Token))
                        {
                            byte[] bytes = await resp.Content.ReadAsByteArrayAsync();
                            if (!resp.IsSuccessStatusCode) throw new WebException("The remote server returned an error: (" + (int)resp.StatusCode + ") " + resp.ReasonPhrase + ".", WebExceptionStatus.UnknownError);
                            result = make(bytes);
                        }
                    }
                }
                catch (OperationCanceledException) { cancelled = true; }
                catch (WebException e) { error = e; }
                catch (Exception e) { error = new WebException("The remote server returned an error: NotFound.", e); }
                Dispatcher().BeginInvoke(() =>
                {
                    _cts = null;
                    done(result, error, cancelled);
                });
            });
        }

        private static System.Windows.Threading.Dispatcher Dispatcher() { return Deployment.Current.Dispatcher; }
    }

    public class DownloadStringCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly string _result;
        internal DownloadStringCompletedEventArgs(string result, Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { _result = result; }
        public string Result { get { RaiseExceptionIfNecessary(); return _result; } }
    }

    public class OpenReadCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly Stream _result;
        internal OpenReadCompletedEventArgs(Stream result, Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { _result = result; }
        public Stream Result { get { RaiseExceptionIfNecessary(); return _result; } }
    }

    public class UploadStringCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly string _result;
        internal UploadStringCompletedEventArgs(string result, Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { _result = result; }
        public string Result { get { RaiseExceptionIfNecessary(); return _result; } }
    }

    public class DownloadProgressChangedEventArgs : ProgressChangedEventArgs
    {
        internal DownloadProgressChangedEventArgs(int percent, object userState, long received, long total) : base(percent, userState) { BytesReceived = received; TotalBytesToReceive = total; }
        public long BytesReceived { get; private set; }
        public long TotalBytesToReceive { get; private set; }
    }

    public delegate void DownloadStringCompletedEventHandler(object sender, DownloadStringCompletedEventArgs e);
    public delegate void OpenReadCompletedEventHandler(object sender, OpenReadCompletedEventArgs e);
    public delegate void UploadStringCompletedEventHandler(object sender, UploadStringCompletedEventArgs e);
    public delegate void DownloadProgressChangedEventHandler(object sender, DownloadProgressChangedEventArgs e);
}
