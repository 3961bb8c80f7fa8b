/*
 * A plugin-market window shows a web page whose script can call DownloadNew through
 * ObjectForScripting. DownloadNew asks the market service for a file record by id and parses the
 * JSON into UserPluginFile. It then removes any earlier copy in the download folder and starts an
 * asynchronous download. OnDownloadCompleted moves back to the UI thread, reports any error,
 * unpacks ".dll.pk" files into the plugins folder and tells the user the download finished.
 */
namespace ValdaRio.Forms
{
    using ValdaRio.Framework;
    using ValdaRio.Framework.SDK;
    using ValdaRio.Framework.Utils;

    using Ionic.Zip;

    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Web.Script.Serialization;
    using System.Windows.Forms;

    /// <summary>
    /// The WebBrowser control can only expose this instance to page script as window.external if
    /// the class is COM-visible.
    /// </summary>
    [ComVisible(true)]
    public class FormPlugins : Form
    {
        /// <summary>
        /// The constructor sets this download folder before any download can start.
        /// </summary>
        private string pluginDir;

        private IContainer components;

        private WebBrowser wbMain;

        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool InternetSetCookie(string lpszUrlName, string lbszCookieName, string lpszCookieData);

        public FormPlugins()
        {
            pluginDir = Util.MapPath(@"plugins\Download", true);
            InitializeComponent();
        }

        private void FormPlugins_Load(object sender, EventArgs e)
        {
            Icon = new Icon(new MemoryStream(Convert.FromBase64String(SoftOEM.Instance.ICON)));
            // From here on, the page's script can call this form's public methods, such as
            // Download and DownloadNew.
            wbMain.ObjectForScripting = this;
            wbMain.Navigate(PluginConfig.Load().ServiceUrl(@"http://market.example/plugins"));
        }

        public void Download(int PluginId, int FileId)
        {
            // The file is fetched by its own id, as DownloadNew does.
            DownloadNew(FileId);
        }

        public void DownloadNew(int id)
        {
            try
            {
                // A network failure throws here and is caught below, where its message is shown in
                // a box.
                string text = Encoding.UTF8.GetString(new HttpWebClient().DownloadData(PluginConfig.Load().ServiceUrl(string.Format("http://market.example/api/downloadFileById/{0}", id))));
                if (text != null)
                {
                    // If the body is the JSON literal null, the result is null and control falls
                    // through to the not-found message.
                    UserPluginFile userPluginFile = new JavaScriptSerializer().Deserialize<UserPluginFile>(text);
                    if (userPluginFile != null)
                    {
                        // Only the name part is kept, so the file stays in the download folder.
                        string pluginFile = Path.Combine(pluginDir, Path.GetFileName(userPluginFile.File));
                        if (File.Exists(pluginFile))
                        {
                            File.Delete(pluginFile);
                        }
                        WebClient webClient = new WebClient();
                        webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(OnDownloadCompleted);
                        Uri address = new Uri(PluginConfig.Load().ServiceUrl(string.Format("http://market.example/ReleaseFiles/Plugins/{0}", id)));
                        // The local path is passed again as the user state, so the completion
                        // handler knows which file arrived; this method returns before the
                        // download ends.
                        webClient.DownloadFileAsync(address, pluginFile, pluginFile);
                        return;
                    }
                }
                MessageBox.Show("不存在该插件");
            }
            catch (Exception text)
            {
                MessageBox.Show(text.Message);
            }
        }
        
        private void OnDownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The completion event may be raised off the UI thread, so BeginInvoke runs this
            // handler again on the form's thread.
            if (InvokeRequired)
            {
                BeginInvoke(new AsyncCompletedEventHandler(OnDownloadCompleted), sender, e);
                return;
            }
            else if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
                return;
            }
            else if (e.UserState != null && e.UserState.ToString().EndsWith(".dll.pk", StringComparison.CurrentCultureIgnoreCase))
            {
                // For example, "a.dll.pk" matches and is extracted, while "a.zip" stays in the
                // download folder; entry names are decoded with the system default code page.
                using (ZipFile zipFile = new ZipFile(e.UserState.ToString(), Encoding.Default))
                {
                    zipFile.ExtractAll(Util.MapPath("plugins", true));
                }
            }
            // Reached after extraction or for a file that needs none.
            MessageBox.Show("下载插件完成");
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            wbMain = new WebBrowser();
            SuspendLayout();
            wbMain.Dock = DockStyle.Fill;
            wbMain.IsWebBrowserContextMenuEnabled = false;
            wbMain.Location = new Point(0, 0);
            wbMain.MinimumSize = new Size(20, 20);
            wbMain.Name = "wbMain";
            wbMain.Size = new Size(1039, 498);
            wbMain.TabIndex = 0;
            AutoScaleDimensions = new SizeF(6f, 12f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1039, 498);
            Controls.Add(wbMain);
            Name = "XFormPlugins";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "插件市场";
            Load += FormPlugins_Load;
            ResumeLayout(false);
        }

        /// <summary>
        /// JavaScriptSerializer fills these properties from the service's JSON by matching names;
        /// only File is read here.
        /// </summary>
        internal sealed class UserPluginFile
        {
            public int Id
            {
                get;
                set;
            }

            public int PluginId
            {
                get;
                set;
            }

            public string UserName
            {
                get;
                set;
            }

            public string File
            {
                get;
                set;
            }

            public string Ver
            {
                get;
                set;
            }

            public int DownCount
            {
                get;
                set;
            }

            public DateTime AddTime
            {
                get;
                set;
            }

            public bool Status
            {
                get;
                set;
            }
        }
    }
}
