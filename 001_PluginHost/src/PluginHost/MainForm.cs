/*
 * Builds the host's main window around one client and one skin engine. The constructor first lays
 * out the controls, then stores the skin and the client and hooks one handler onto every client
 * event, so all traffic from that client reaches this form's handlers. The fields hold the state
 * those handlers share: a timer, start and update times, a keep-alive count, groups marked for
 * auto-exit, queued items, loaded plugins and a log buffer. Two static lock objects are shared by
 * every instance. A failure while hooking events is written to the log instead of escaping the
 * constructor.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text;

using ValdaRio.Forms;
using ValdaRio.Framework;
using ValdaRio.Framework.SDK;

using SkinSharp;
using System.Threading;
using System.Collections.Generic;

namespace PluginHost
{
    internal sealed partial class MainForm : FormBase
    {
        /// <summary>
        /// Assigned only in the constructor, before any event is hooked, and it is the same
        /// instance whose events the constructor subscribes to.
        /// </summary>
        private QQClient client;
        /// <summary>
        /// Made by casting a 32-bit value read from ResourceData to Options. Instance field
        /// initializers run before the constructor body, so this read happens before
        /// InitializeComponent creates any control.
        /// </summary>
        private Options config = (Options)ResourceData.ReadInt32(12940);
        /// <summary>
        /// A System.Threading.Timer runs its callback on a thread-pool thread, so any callback
        /// given to it has to marshal onto the UI thread before touching controls.
        /// </summary>
        private System.Threading.Timer refreshTimer;
        /// <summary>
        /// Captured when the form object is created, which is slightly before the controls exist
        /// and before any client event can be hooked.
        /// </summary>
        private DateTime startTime = DateTime.Now;
        /// <summary>
        /// Starts at zero because it has no initializer.
        /// </summary>
        private int keepAliveCount;
        /// <summary>
        /// A HashSet ignores duplicate adds, so a group id is held at most once however many times
        /// it is added.
        /// </summary>
        private HashSet<uint> autoExitClusters = new HashSet<uint>();
        /// <summary>
        /// Typed as object, so anything can be queued and readers must cast each item back.
        /// </summary>
        private List<object> pendingMessages = new List<object>();
        /// <summary>
        /// Also starts at construction time, so right after start it and startTime differ by only
        /// the time between the two initializers.
        /// </summary>
        private DateTime lastUpdateTime = DateTime.Now;
        /// <summary>
        /// The 32-bit value from ResourceData widens to long without loss, because every int fits
        /// in a long.
        /// </summary>
        private long lastCheckTicks = ResourceData.ReadInt32(12944);
        /// <summary>
        /// Starts empty and is owned by this form instance.
        /// </summary>
        private List<Plugin> loadedPlugins = new List<Plugin>();
        /// <summary>
        /// Starts empty and is shared by everything in this instance that appends to it.
        /// </summary>
        private StringBuilder logBuffer = new StringBuilder();
        /// <summary>
        /// True for any non-zero stored value, not just 1. For example, a stored 2 also turns it
        /// on.
        /// </summary>
        private bool debugEnabled = ResourceData.ReadInt32(12948) != 0;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// The constructor calls InitializeComponent before doing anything else, so code that
        /// relies on these controls belongs after that call.
        /// </summary>
        private TabControl mainTabControl;
        private TabPage friendsTabPage;
        private ListView friendList;
        private ColumnHeader friendNameColumn;
        private ColumnHeader friendQqColumn;
        private ColumnHeader friendStatusColumn;
        private ColumnHeader friendRemarkColumn;
        private TabPage groupsTabPage;
        private TabPage messagesTabPage;
        private ListView clusterList;
        private ColumnHeader groupNameColumn;
        private ColumnHeader groupMemberCountColumn;
        private ColumnHeader groupOwnerColumn;
        private MenuStrip mainMenuStrip;
        private ToolStripMenuItem fileMenuItem;
        private TabPage logTabPage;
        private TextBox logBox;
        private ListView pluginList;
        private ColumnHeader pluginNameColumn;
        private ColumnHeader pluginVersionColumn;
        private ColumnHeader pluginAuthorColumn;
        private ColumnHeader pluginStatusColumn;
        private ColumnHeader pluginPathColumn;
        private ContextMenuStrip pluginContextMenu;
        private ToolStripMenuItem pluginEnableMenuItem;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel statusLabel;
        private NotifyIcon trayIcon;
        private ContextMenuStrip trayContextMenu;
        private ToolStripMenuItem trayShowMenuItem;
        private ToolStripMenuItem trayHideMenuItem;
        private ToolStripMenuItem trayExitMenuItem;
        private ToolStripMenuItem trayOptionsMenuItem;
        private ToolStripMenuItem trayAboutMenuItem;
        private ToolStripMenuItem trayLogMenuItem;
        private ToolTip toolTip;
        private ToolStripMenuItem autoLoginMenuItem;
        private ToolStripMenuItem autoReplyMenuItem;
        private ToolStripMenuItem keepAliveMenuItem;
        private ToolStripMenuItem reconnectMenuItem;
        private ToolStripMenuItem sendMessageMenuItem;
        private ToolStripMenuItem pluginMenuItem;
        private ToolStripMenuItem settingsMenuItem;
        private ToolStripMenuItem helpMenuItem;
        private ToolStripMenuItem aboutMenuItem;
        private ToolStripMenuItem exitMenuItem;
        private TabPage settingsTabPage;
        private TextBox passwordTextBox;
        private Label passwordLabel;
        private CheckBox rememberPasswordCheckBox;
        private Button loginButton;
        private TextBox accountTextBox;
        private Label accountLabel;
        private ToolStripMenuItem fontMenuItem;
        private ToolStripMenuItem colorMenuItem;
        private ToolStripMenuItem soundMenuItem;
        private ToolStripMenuItem notifyMenuItem;
        private ColumnHeader logTimeColumn;
        private ToolStripMenuItem clearLogMenuItem;
        private ToolStripMenuItem saveLogMenuItem;
        private ToolStripMenuItem copyLogMenuItem;
        private ToolStripMenuItem filterLogMenuItem;
        private ToolStripMenuItem proxyMenuItem;
        private ContextMenuStrip logContextMenu;
        private ToolStripMenuItem copyMenuItem;
        private GroupBox loginGroupBox;
        private LinkLabel registerLinkLabel;
        private TextBox nicknameTextBox;
        private TextBox signatureTextBox;
        private Label nicknameLabel;
        private Label signatureLabel;
        private LinkLabel forgotPasswordLinkLabel;
        private ComboBox statusComboBox;
        private Label statusCaptionLabel;
        private GroupBox proxyGroupBox;
        private ToolStripMenuItem proxyMenuItem2;
        private CheckBox useProxyCheckBox;
        private ToolStripMenuItem proxyAuthMenuItem;
        private ToolStripMenuItem proxyTestMenuItem;
        private ToolStripMenuItem proxyResetMenuItem;
        private ToolStripMenuItem proxyHistoryMenuItem;
        private ToolStripMenuItem proxyLogMenuItem;
        private ToolStripMenuItem proxySaveMenuItem;
        private ToolStripMenuItem proxyLoadMenuItem;
        private ToolStripMenuItem proxyClearMenuItem;
        private ToolStripMenuItem proxyDefaultMenuItem;
        private ToolStripMenuItem proxyHelpMenuItem;
        private ComboBox fileComboBox;
        private ToolStripMenuItem proxyUpdateMenuItem;
        private ContextMenuStrip friendContextMenu;
        private ToolStripMenuItem friendChatMenuItem;
        private ToolStripMenuItem deleteFriendsMenuItem;
        private CheckBox autoStartCheckBox;
        private ToolStripMenuItem friendInfoMenuItem;
        private ColumnHeader friendGroupColumn;
        private ToolStripMenuItem clusterDetailsMenuItem;
        private TextBox friendSearchTextBox;
        private CheckBox hideOnCloseCheckBox;
        private ToolStripMenuItem exitClusterMenuItem;
        private BackgroundWorker loadWorker;
        private CheckBox showTrayIconCheckBox;
        private ToolStripMenuItem friendAddMenuItem;
        private ToolStripMenuItem friendRemoveMenuItem;
        private ToolStripMenuItem friendRenameMenuItem;
        private CheckBox startMinimizedCheckBox;
        private ToolStripMenuItem friendMoveMenuItem;
        private NumericUpDown reconnectIntervalNumeric;
        private Label reconnectIntervalLabel;
        private CheckBox reconnectEnabledCheckBox;
        private ColumnHeader groupIdColumn;
        private Button applyButton;
        private CheckBox closeToTrayCheckBox;
        private ToolStripMenuItem groupMenuItem;
        private ToolStripMenuItem groupRefreshMenuItem;
        private NumericUpDown heartbeatNumeric;
        private Label heartbeatLabel;
        private NumericUpDown retryNumeric;
        private Label retryLabel;
        private NumericUpDown timeoutNumeric;
        private Label timeoutLabel;
        private TextBox mailSubject;
        private Label proxyHostLabel;
        private TextBox mailRecipient;
        private Label proxyPortLabel;
        private TextBox proxyUserTextBox;
        private Label proxyUserLabel;
        private Label proxyPasswordLabel;
        private CheckBox logToFileCheckBox;
        private CheckBox debugLogCheckBox;
        private CheckBox verboseLogCheckBox;
        private CheckBox autoReconnectCheckBox;
        private CheckBox rememberStatusCheckBox;
        private ComboBox languageComboBox;
        private TextBox themeNameTextBox;
        private Label themeNameLabel;
        private Label languageLabel;
        private GroupBox appearanceGroupBox;
        private TextBox skinPathTextBox;
        private CheckBox useSkinCheckBox;
        private CheckBox transparentCheckBox;
        private Label skinPathLabel;
        private Label transparencyLabel;
        private Label opacityLabel;
        private CheckBox showAvatarCheckBox;
        private CheckBox showStatusIconCheckBox;
        private ComboBox avatarSizeComboBox;
        private ComboBox fontComboBox;
        private Label fontLabel;
        private CheckBox boldFontCheckBox;
        private TextBox fontSizeTextBox;
        private ToolStripMenuItem pluginLoadMenuItem;
        private ToolStripMenuItem pluginUnloadMenuItem;
        private ToolStripMenuItem pluginReloadMenuItem;
        private CheckBox confirmExitCheckBox;
        private CheckBox playSoundCheckBox;
        private ToolStripMenuItem friendDetailsMenuItem;
        private TextBox bubbleTextBox;
        private Label bubbleLabel;
        private NumericUpDown bubbleDurationNumeric;
        private Label bubbleDurationLabel;
        private CheckBox bubbleEnabledCheckBox;
        private CheckBox blinkTrayCheckBox;
        private CheckBox minimizeOnStartCheckBox;
        private GroupBox networkGroupBox;
        private TextBox serverHostTextBox;
        private TextBox keywordsTextBox;
        private Label serverLabel;
        private ComboBox categoryComboBox;
        private Label serverRegionLabel;
        private CheckBox useHttpsCheckBox;
        private NumericUpDown maxConnectionsNumeric;
        private Label maxConnectionsLabel;
        private CheckBox compressTrafficCheckBox;
        private ToolStripMenuItem themeMenuItem;
        private TabPage aboutTabPage;
        private WebBrowser aboutBrowser;
        private ToolStripMenuItem updateMenuItem;
        /// <summary>
        /// Backing store for the skin property, which the constructor fills through the setter.
        /// </summary>
        private SkinH_Net skinHost;

        /// <summary>
        /// Static, so every MainForm instance locks on the same object. Being readonly, it cannot
        /// be swapped while one thread holds it.
        /// </summary>
        private static readonly object clusterListLock = new object();
        /// <summary>
        /// Static like clusterListLock, so it is shared by all instances, but unlike that field it
        /// is not readonly.
        /// </summary>
        private static object eventLock = new object();

        /// <summary>
        /// Takes the client whose events drive the window and the skin engine to keep. The client
        /// is stored before its events are hooked, so a handler that fires during subscription
        /// already finds the field set.
        /// </summary>
        public MainForm(QQClient qqClient, SkinH_Net skinEngine)
        {
            InitializeComponent();
            // One try covers every subscription. If one throws, none of the events after it get
            // hooked, and the logged message is the only sign of this.
            try
            {
                skin = skinEngine;
                client = qqClient;
                // Each handler is added with += rather than assigned, so handlers that other code
                // has attached to the same client stay in place and run as well.
                qqClient.Licence += new EventHandler<LicenceQQEventArgs>(OnLicence);
                qqClient.LoginStatusChanged += new EventHandler<LoginStatusChangedQQEventArgs>(OnLoginStatusChanged);
                qqClient.LoginSuccessed += new EventHandler<LoginSuccessedQQEventArgs>(OnLoginSucceeded);
                qqClient.SystemMessage += new EventHandler<SystemMessageQQEventArgs>(OnSystemMessage);
                qqClient.ReceiveNormalIM += new EventHandler<ReceiveNormalIMQQEventArgs>(OnNormalMessageReceived);
                qqClient.AddedToCluster += new EventHandler<AddedToClusterQQEventArgs>(HandleAddedToCluster);
                qqClient.AddedToClusterInvite += new EventHandler<AddedToClusterInviteQQEventArgs>(HandleAddedToClusterInvite);
                qqClient.AddMeFriend += new EventHandler<AddMeFriendQQEventArgs>(HandleAddMeFriend);
                qqClient.AddMeFriendNeedAuth += new EventHandler<AddMeFriendNeedAuthQQEventArgs>(HandleAddMeFriendNeedAuth);
                qqClient.AddToClusterNeedAuth += new EventHandler<AddToClusterNeedAuthQQEventArgs>(HandleAddToClusterNeedAuth);
                qqClient.CardChanged += new EventHandler<CardChangedQQEventArgs>(OnCardChanged);
                qqClient.ClusterAdminChanged += new EventHandler<ClusterAdminChangedQQEventArgs>(OnClusterAdminChanged);
                qqClient.KeepAlive += new EventHandler<KeepAliveQQEventArgs>(OnKeepAlive);
                qqClient.LostConnection += new EventHandler<LostConnectionQQEventArgs>(OnConnectionLost);
                qqClient.MemberExitCluster += new EventHandler<MemberExitClusterQQEventArgs>(OnMemberExitCluster);
                qqClient.QQLevel += new EventHandler<QQLevelQQEventArgs>(OnQQLevelChanged);
                qqClient.ReceiveClusterIM += new EventHandler<ReceiveClusterIMQQEventArgs>(OnClusterMessageReceived);
                qqClient.ReceiveSubjectIM += new EventHandler<ReceiveSubjectIMQQEventArgs>(OnSubjectMessageReceived);
                qqClient.ReceiveTempIM += new EventHandler<ReceiveTempIMQQEventArgs>(OnTempMessageReceived);
                qqClient.ReceiveVibration += new EventHandler<ReceiveVibrationQQEventArgs>(OnReceiveVibration);
                qqClient.RejectJoinCluster += new EventHandler<RejectJoinClusterQQEventArgs>(OnRejectJoinCluster);
                qqClient.SignatureChanged += new EventHandler<SignatureChangedQQEventArgs>(OnSignatureChanged);
                qqClient.StatusChanged += new EventHandler<StatusChangedQQEventArgs>(OnStatusChanged);
                qqClient.ClusterEvent += new EventHandler<ClusterEventArgs>(OnClusterEvent);
                qqClient.ClusterNoticeChanged += new EventHandler<ClusterNoticeChangedEventArgs>(OnClusterNoticeChanged);
                qqClient.VerifyImage += new EventHandler<VerifyImageQQEventArgs>(OnVerifyImage);
                qqClient.AddMeSubject += new EventHandler<AddMeSubjectQQEventArgs>(OnAddMeSubjectReceived);
                qqClient.QQClientStatusChanged += new EventHandler<QQClientStatusChangedQQEventArgs>(OnClientStatusChanged);
                qqClient.SilencedQQEvent += new EventHandler<SilencedQQEventArgs>(OnClusterMemberSilenced);
                qqClient.SignQQEvent += new EventHandler<SignQQEventArgs>(OnQQSigned);
                qqClient.QQPayEvent += new EventHandler<QQPayEventArgs>(OnPayReceived);
            }
            catch (Exception ex)
            {
                // Fetches the format text from StringTable. The array below is filled to match it.
                string format = StringTable.GetString(6335);
                // Both the array length and the two slot indices come from ResourceData, so the
                // format's placeholders and these slots must agree on position.
                object[] args = new object[ResourceData.ReadInt32(12952)];
                args[ResourceData.ReadInt32(12956)] = ex.Message;
                args[ResourceData.ReadInt32(12960)] = ex.StackTrace;
                // The exception's message and stack trace go into the log through the same Log
                // path used elsewhere, and construction then carries on normally.
                Log(format, args);
            }
        }

        /// <summary>
        /// Plain pass-through to skinHost with no checks, so whatever is set, null included, is
        /// stored and returned unchanged.
        /// </summary>
        public SkinH_Net skin
        {
            get
            {
                return skinHost;
            }
            set
            {
                skinHost = value;
            }
        }
    }
}
