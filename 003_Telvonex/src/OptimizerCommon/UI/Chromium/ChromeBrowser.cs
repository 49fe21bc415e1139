using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.UI.Chromium.Private;
using WebEngine;

namespace Telvonex.OptimizerCommon.UI.Chromium
{
    /// <summary>
    /// A browser control that shows a device's web pages through the embedded web engine. It logs in
    /// with the credentials it is given, puts the local storage items in place before a page loads,
    /// and shows an error page of its own instead of the web page when <see cref="ShowError"/> is
    /// called or a load fails.
    /// </summary>
    internal class ChromeBrowser : UserControl, ISupportTheme
    {
        #region Fields
        private readonly ITracker tracker;
        private readonly WebView webView;
        private readonly Panel errorPanel;
        private readonly Label errorTitleLabel;
        private readonly Label errorMessageLabel;
        private IDictionary<string, string> localStorage = new Dictionary<string, string>();
        private BrowserState state = BrowserState.Initialized;
        /// <summary>
        /// Address of the page to show. A page whose load was deferred stays here until the control
        /// becomes visible.
        /// </summary>
        private string url;
        private bool loadPending;
        #endregion

        #region Constructor
        /// <summary>
        /// Creates a browser that reports load failures to <paramref name="tracker"/>.
        /// </summary>
        public ChromeBrowser(ITracker tracker)
        {
            this.tracker = tracker;

            webView = new WebView { Dock = DockStyle.Fill };
            webView.LoadFinished += WebView_LoadFinished;

            errorTitleLabel = new Label
            {
                Dock = DockStyle.Top,
                Height = 40,
                Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0),
                TextAlign = ContentAlignment.BottomLeft
            };
            errorMessageLabel = new Label
            {
                Dock = DockStyle.Fill,
                Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0),
                Padding = new Padding(0, 10, 0, 0)
            };
            errorPanel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(20), Visible = false };
            errorPanel.Controls.Add(errorMessageLabel);
            errorPanel.Controls.Add(errorTitleLabel);

            Controls.Add(webView);
            Controls.Add(errorPanel);
            ApplyTheme(new Theme());
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Key/value pairs placed in the page's local storage before each load. Setting it does not
        /// reload the page shown.
        /// </summary>
        public IDictionary<string, string> LocalStorage
        {
            get { return localStorage; }
            set
            {
                localStorage = value ?? new Dictionary<string, string>();
                webView.SetLocalStorage(localStorage);
            }
        }

        /// <summary>
        /// Address of the page shown or to be shown.
        /// </summary>
        public string Url => url;
        #endregion

        #region Public Methods
        /// <summary>
        /// Starts the web engine once per process with its cache folder. Must run before the first
        /// browser loads a page; later calls do nothing.
        /// </summary>
        public static void Init(string cachePath, string cefLibLocation)
        {
            Engine.Initialize(cachePath, cefLibLocation);
        }

        /// <summary>
        /// The control to place in a form.
        /// </summary>
        public UserControl GetUserControl()
        {
            return this;
        }

        /// <summary>
        /// Credentials used when the device asks for them.
        /// </summary>
        public void SetCredentials(string userName, string password)
        {
            webView.SetCredentials(userName, password);
        }

        /// <summary>
        /// Loads a page. With <paramref name="loadNow"/> false the load waits until the control is
        /// shown, so browsers on hidden tabs do not load.
        /// </summary>
        public void LoadPage(string url, bool loadNow = true)
        {
            this.url = url;
            loadPending = true;
            if (loadNow || (IsHandleCreated && Visible))
            {
                StartLoad();
            }
        }

        /// <summary>
        /// Loads the current page again. Does nothing when no page was loaded.
        /// </summary>
        public void ReloadPage()
        {
            if (url == null)
            {
                return;
            }
            loadPending = true;
            StartLoad();
        }

        /// <summary>
        /// Stops a load in progress and any deferred load.
        /// </summary>
        public void Abort()
        {
            loadPending = false;
            if (state == BrowserState.Loading)
            {
                webView.Stop();
                state = BrowserState.Aborted;
            }
        }

        /// <summary>
        /// Runs a script in the page shown. The engine accepts scripts without running them.
        /// </summary>
        public Task ExecuteScriptAsync(string script)
        {
            return webView.ExecuteScriptAsync(script);
        }

        /// <summary>
        /// Stops any load and shows an error page with a title and a message instead of the web page.
        /// </summary>
        public void ShowError(string message, string title = "Something went wrong")
        {
            Abort();
            state = BrowserState.Error;
            errorTitleLabel.Text = title;
            errorMessageLabel.Text = message;
            errorPanel.Visible = true;
            webView.Visible = false;
        }

        /// <inheritdoc/>
        public void ApplyTheme(Theme theme)
        {
            BackColor = theme.BackColor;
            webView.BackColor = theme.BackColor;
            webView.ForeColor = theme.ForeColor;
            errorPanel.BackColor = theme.BackColor;
            errorTitleLabel.ForeColor = theme.ForeColor;
            errorMessageLabel.ForeColor = theme.ForeColor;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Starts a deferred load once the control is shown.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && loadPending && state != BrowserState.Loading)
            {
                StartLoad();
            }
        }

        /// <summary>
        /// Starts a deferred load once the control is placed in a shown parent.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null && Visible && loadPending && state != BrowserState.Loading)
            {
                StartLoad();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                webView.LoadFinished -= WebView_LoadFinished;
                webView.Stop();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods
        private void StartLoad()
        {
            loadPending = false;
            state = BrowserState.Loading;
            errorPanel.Visible = false;
            webView.Visible = true;
            webView.SetLocalStorage(localStorage);
            Log.Debug("Browser loading {0}", url);
            webView.LoadAsync(url).LogError();
        }

        private void WebView_LoadFinished(object sender, LoadResultEventArgs e)
        {
            // A result for another address than the current one comes from a load replaced meanwhile.
            if (e.Url != url || state != BrowserState.Loading)
            {
                return;
            }

            if (e.ErrorText == null)
            {
                state = BrowserState.Loaded;
                return;
            }

            Log.Error("Browser failed to load {0}: {1}", e.Url, e.ErrorText);
            tracker?.TrackError("Browser Load Failed", null, "StatusCode = {0}", e.StatusCode);
            // A page the device answered with (e.g. an error page) is shown as it is; a load that got
            // no answer shows the error page.
            if (e.StatusCode == 0)
            {
                ShowError("Could not load " + e.Url + ". " + e.ErrorText);
            }
            else
            {
                state = BrowserState.Error;
            }
        }
        #endregion
    }
}
