// Stand-in of Android.Webkit (WebView, WebSettings, WebViewClient) for the device host: the view shows the URL or HTML it was given and navigates when the host's `open URL` says so.
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        private readonly WebSettings settings = new DeviceWebSettings();
        private WebViewClient client;
        private string html;

        public WebView(Context context) : base(context)
        {
        }

        public virtual WebSettings Settings
        {
            get { return settings; }
        }

        public virtual string Url { get; private set; }

        public virtual void SetWebViewClient(WebViewClient client)
        {
            this.client = client;
        }

        public virtual void LoadUrl(string url)
        {
            // No page is fetched or drawn: the URL is recorded and only the client's start and
            // finish callbacks are posted, where Android loads and renders the page.
            Url = url;
            html = null;
            PageLoad(url);
        }

        public virtual void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            html = data ?? string.Empty;
            Url = baseUrl;
            PageLoad(baseUrl ?? "about:blank");
        }

        // The page starts and finishes loading after the current UI message, as a real page does.
        private void PageLoad(string url)
        {
            WebViewClient c = client;
            if (c == null)
            {
                return;
            }
            Looper.MainLooper.Post(() =>
            {
                c.OnPageStarted(this, url, null);
                Looper.MainLooper.Post(() => c.OnPageFinished(this, url));
            });
        }

        // The user follows a link in the page (the host's `open URL`).
        internal void Navigate(string url)
        {
            if (client != null && client.ShouldOverrideUrlLoading(this, url))
            {
                return;
            }
            LoadUrl(url);
        }

        internal override string Describe()
        {
            if (html != null)
            {
                string body = Regex.Replace(html, "<(style|script|head)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                string text = Regex.Replace(Regex.Replace(body, "<[^>]*>", " "), "\\s+", " ").Trim();
                if (text.Length > 200)
                {
                    text = text.Substring(0, 200) + "...";
                }
                return "html=" + Quote(text);
            }
            return Url == null ? "(blank)" : "url=" + Url;
        }

        private sealed class DeviceWebSettings : WebSettings
        {
            /// <summary>
            /// The flag is only stored; no script runs whatever its value.
            /// </summary>
            public override bool JavaScriptEnabled { get; set; }
        }
    }

    public abstract class WebSettings : Java.Lang.Object
    {
        public abstract bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public WebViewClient()
        {
        }

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return false;
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }
}
