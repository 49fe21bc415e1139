using CustomTransform.TransformTable;
using DirectShowLib;
using Newtonsoft.Json;
using System.Drawing.Imaging;
using Microsoft.Win32;
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Threading;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Live;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.UI;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Tracking;
using PelreTro.Option;
using PelreTro.Utility;
using Telvonex.OptimizerCommon.Administration;
using GarlaLio.Client;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PelreTro.Client.Forms;
using Telvonex.OptimizerCommon.DriverCommands;
using System.Text.RegularExpressions;
using System.Diagnostics;
using Client.Application.Hotkey;
using Client.Application.Hotkey.Private;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.ApplicationTracking;
using Message = VideoOS.Platform.Messaging.Message;
using BitmapData = VideoOS.Platform.Data.BitmapData;

namespace PelreTro.Client
{
    /// <summary>
    /// User control class which is placed in the View Item.
    /// User control is initiated with a VideoOS.Platform.Item in the Init() method.
    /// </summary>
    internal partial class DewarpViewItemUserControl : ViewItemUserControl, ISendDriverCommands
    {
        #region Private fields
        /// <summary>
        /// Settings object for this view item: it supplies and stores the selected camera, mount,
        /// view type, overview checkbox, identifier, initial position, selected transform table and
        /// custom transform string, and its PropertyChangedEvent makes this control re-apply the
        /// workspace mode.
        /// </summary>
        private readonly DewarpViewItemManager _viewItemManager;

        /// <summary>
        /// Camera item resolved from the configuration each time a live or playback session opens;
        /// ShowBitmap puts its FQID into the playback time information, and
        /// ViewItemManagerPropertyChangedEvent compares against it to skip reopening the same
        /// camera.
        /// </summary>
        private Item _selectedItem;
        /// <summary>
        /// Chooses YV12 (three planes) over BGR32 (one plane) everywhere at once: source formats,
        /// the media subtype and buffer size in InitAMV, the header bit count and plane count, and
        /// the flag passed with each rendered sample, so all of these stay consistent.
        /// </summary>
        private bool isYV12 = true;
        /// <summary>
        /// Playback source owned by BitmapFetchThread: that thread swaps it in, initializes,
        /// resizes, reads from and closes it.
        /// </summary>
        VideoOS.Platform.Data.BitmapVideoSource _bitmapVideoSource;
        /// <summary>
        /// Hand-off slot guarded by _bitmapVideoSourceNextLock: OpenPlaybackSession puts a freshly
        /// created source here, and the fetch thread takes it over; after an error the fetch thread
        /// parks its current source here so it is initialized again after the wait.
        /// </summary>
        VideoOS.Platform.Data.BitmapVideoSource _bitmapVideoSourceNext = null;
        /// <summary>
        /// Live source created in OpenLiveSession and closed and set to null in CloseLiveSession;
        /// its content and status events feed the frame queue and the status icons.
        /// </summary>
        BitmapLiveSource _bitmapLiveSource;
        /// <summary>
        /// Forces the fetch loop and ShowBitmap2 to render a playback frame even when its time
        /// equals the one already shown, for example after a resize or when the renderer lost its
        /// last picture; ShowBitmap2 clears it when it renders.
        /// </summary>
        private bool _redisplay;
        
        /// <summary>
        /// Once Close sets this, ModeHandler ignores mode changes and timer_Tick no longer starts
        /// rendering.
        /// </summary>
        private bool closed = false; // bool indicating if view is closed
        private SelectMountTypeForm mountTypeForm = new SelectMountTypeForm(); // Form used for selecting camera mount type
        /// <summary>
        /// Set whenever the camera dialog opens and consumed once by InitDewarp, so the mount
        /// dialog follows a camera choice made through the dialog.
        /// </summary>
        private bool showMountDialog = false; // bool check if dialog should be shown when init
        private object _playbackTimeChangedReceiver; // Subscription object containing the registered receiver.
        private object _playbackCommandReceiver; // Subscription object containing the registered receiver.
        private object _themeChangedReceiver; // Subscription object containing the registered receiver.
        private object _shownWorkSpaceChangedReceiver; // Subscription object containing the registered receiver.
        private object _selectedViewChangedReceiver; // Subscription object containing the registered receiver.
        private object _workSpaceStateChangedReceiver; // Subscription object containing the registered receiver.

        /// <summary>
        /// Created by InitDewarp (argument false) or InitCustomTransform (argument true); most
        /// calls use ?. because input, menu and message handlers can run before either has been
        /// called.
        /// </summary>
        Transformer.Transform _transform;

        /// <summary>
        /// Pending timeline step for the fetch thread: PlaybackCommandHandler stores one, the loop
        /// executes it once while this view is selected and then resets it to None.
        /// </summary>
        enum MyPlayCommand
        {
            None = 0,
            Start = 1,
            End, NextSequence, PrevSequence,
            NextFrame, PrevFrame
        };

        /// <summary>
        /// Even-numbered output size taken from the picture box; while either is zero, neither
        /// ShowBitmap2 nor LiveViewThread renders anything.
        /// </summary>
        int _newWidth, _newHeight;
        /// <summary>
        /// Set by OnResizePictureBox and cleared by the fetch thread after it passes _newWidth and
        /// _newHeight to the playback source.
        /// </summary>
        bool _setResolution;
        MyPlayCommand _nextCommand = MyPlayCommand.None;
        /// <summary>
        /// True while this view was the last one to receive joystick movement, so a single zero
        /// move is sent when selection or the active window moves away and the view stops turning.
        /// </summary>
        private bool previousFocus = false;

        /// <summary>
        /// Duration of one frame in 100-ns ticks, 10 000 000 divided by the frame rate; 25 fps
        /// gives 400 000. Zero means unknown, which blocks StartRendering and live rendering until
        /// it is derived from frame timestamps.
        /// </summary>
        private long myAvgTimePerFrame = 0;
        /// <summary>
        /// Passed to RenderVideoSample in forward or reverse playback when the new frame lies more
        /// than ten frame times from the previous one.
        /// </summary>
        private bool isNewSegment = false;
        /// <summary>
        /// Ticks of the last playback frame handed to the renderer; zero after a stream reset
        /// disables gap detection for the next frame.
        /// </summary>
        private long myPreviousRenderTime = 0;
        /// <summary>
        /// True once UpdateRendering has initialized the renderer, false again after a session
        /// closes; SaveDewarpPosition does nothing while false, so a stored position is not
        /// overwritten before video was shown.
        /// </summary>
        private bool transformInited = false;
        /// <summary>
        /// BeginTime ticks of the previous live frame, zero when none; consecutive values give the
        /// live frame time and the FPS label.
        /// </summary>
        private long myPreviousBeginTime = 0;
        /// <summary>
        /// Sizes used at the last renderer initialization; UpdateRendering compares them to decide
        /// whether to rebuild, and GetCurrentImage sizes its capture buffer from the output pair.
        /// </summary>
        private int myPreviousInputWidth;
        private int myPreviousInputHeight;
        private int myPreviousOutputWidth;
        private int myPreviousOutputHeight;
        /// <summary>
        /// Serializes the per-frame preparation and rendering steps in ShowBitmap2 and
        /// LiveViewThread.
        /// </summary>
        private object myLock = new object();
        /// <summary>
        /// Guards isAMVRunning together with renderer start, stop and rebuild; it is held while
        /// UpdateRendering's task is waited on.
        /// </summary>
        private object isAMVRunningLock = new object();
        private bool isAMVRunning;
        public event SendCommandEventHandler OnSendDriverCommand;
        /// <summary>
        /// Sensitivity last pushed to the transform; each joystick event compares it with the
        /// global setting and pushes a change.
        /// </summary>
        private int myCurrentJoystickSensitivity = 0;
        private bool cameraViewCheckBox = false;

        /// <summary>
        /// Parameter group asked for by the param.cgi list request; HandleResponse looks for this
        /// name followed by "=yes" in the reply before using the transform-table API.
        /// </summary>
        string identificationProperty = "Properties.TransformTable.TransformTable";
        string apiPath = "telvonex-cgi/transform-table.cgi";
        string paramCgiPath = "telvonex-cgi/view/param.cgi";

        /// <summary>
        /// True from ShowBitmap until ShowBitmap2 returns; while set, the fetch loop sends no new
        /// request to the playback source.
        /// </summary>
        private bool _requestInProgress = false;

        /// <summary>
        /// Window handle of the picture box, given to the renderer in InitAMV and used as the
        /// joystick window when WPF is not available.
        /// </summary>
        private IntPtr myWindow;

        /// <summary>
        /// Set after a frame was rendered with shifted timestamps, so the next playback render
        /// stops and restarts the renderer before sending samples again.
        /// </summary>
        private bool isAMVPlaybackRestartRequired;
        /// <summary>
        /// Set by UpdateRendering after it restarted the renderer; LiveViewThread clears it before
        /// each rebuild check and drops the frame that caused a restart.
        /// </summary>
        private bool viewerRestarted = false;

        /// <summary>
        /// Ends BitmapFetchThread; only Close sets it.
        /// </summary>
        private bool _stop = false;
        /// <summary>
        /// Created once by InitTransform and set back to null when the thread exits.
        /// </summary>
        Thread _fetchThread;
        /// <summary>
        /// Null when no live thread runs; OpenLiveSession starts a new thread only then, and the
        /// thread sets it back to null on every exit.
        /// </summary>
        Thread liveViewThread = null;
        /// <summary>
        /// Playback time to show next; MinValue means no request. Timeline messages, resizes and
        /// ShowBitmap write it, the fetch loop reads and clears it.
        /// </summary>
        DateTime _nextToFetchTime = DateTime.MinValue;
        Point inputDimensions = new Point(0, 0);
        /// <summary>
        /// Mount used at the last renderer initialization; a different mount in the view item makes
        /// UpdateRendering rebuild.
        /// </summary>
        string previousCameraMount = "";

        /// <summary>
        /// Time of the last playback frame rendered; the fetch loop compares requests against it,
        /// and reopening playback resumes from it.
        /// </summary>
        private DateTime _currentShownTime = DateTime.MinValue;
        Stopwatch sw = new Stopwatch();

        /// <summary>
        /// Previous, current and next times of the last shown playback frame; a request inside that
        /// interval counts as the same frame.
        /// </summary>
        private PlaybackTimeInformationData _currentTimeInformation;

        /// <summary>
        /// Gate flags for the two session types; they start true so nothing renders before a
        /// session opens.
        /// </summary>
        bool _stopPlayback = true;
        bool _stopLive = true;

        /// <summary>
        /// When set, the first OnResize after the renderer runs replaces the picture box image with
        /// black; opening a session sets it again.
        /// </summary>
        private bool removeBackground = true;

        private IDriverCommandService driverCommandService;

        /// <summary>
        /// Latest render margin reported by the transform through OnStreamInfo; it is only logged
        /// here.
        /// </summary>
        private long renderMargin = 0;
        private ISnapshotService snapshotService;

        private ICameraService cameraService;

        /// <summary>
        /// Frames per FPS label update, fixed from the frame time at the first update: 400 000
        /// ticks gives 10 000 000 / 400 000 + 1 = 26.
        /// </summary>
        private long samples = 0;
        private long numFramesRendered = 0;
        /// <summary>
        /// Running means the picture box changed size since the last tick; timer_Tick then
        /// recomputes the output size, starts rendering and resets it.
        /// </summary>
        private Stopwatch myTimeSinceLastResize = new Stopwatch();
        private HorizonCalibration horizonCalibrationForm = null;
        /// <summary>
        /// One black pixel, stretched to the picture box size to blank the view.
        /// </summary>
        private readonly Bitmap _blackImage = new Bitmap(1, 1);
        private FollowServerSettingsService followServerSettingsService;
        /// <summary>
        /// Playback mode seen at the last completed render; "" before the first one, which makes
        /// the first frame use the shifted-timestamp path.
        /// </summary>
        private string myPreviousPlaybackMode = "";
        private string playbackMode = "Stop"; // Stop, Forward or Reverse
        /// <summary>
        /// Times the interval between live clock calibrations; it restarts when the first frame
        /// after a reset arrives.
        /// </summary>
        private Stopwatch timestampAdjustTimer = new Stopwatch();
        private List<object> _messageRegistrationObjects = new List<object>();
        /// <summary>
        /// Collects UtcNow − BeginTime samples from live frames; its offset becomes timeOffset.
        /// </summary>
        private TimeAdjuster timeAdjuster = new TimeAdjuster();
        /// <summary>
        /// Collects render margins from OnStreamInfo; its offset and spread drive the live
        /// timestamp correction.
        /// </summary>
        private TimeAdjuster deviationAdjuster = new TimeAdjuster();

        private object queLock = new object();
        /// <summary>
        /// Live frames waiting to be rendered; the content event keeps at most ten and disposes the
        /// rest.
        /// </summary>
        private Queue<LiveSourceBitmapContent> queue = new Queue<LiveSourceBitmapContent>();
        /// <summary>
        /// Set for every arriving frame and by CloseLiveSession, so LiveViewThread wakes both to
        /// render and to quit.
        /// </summary>
        private AutoResetEvent waitForFrame = new AutoResetEvent(false);
        /// <summary>
        /// Milliseconds each live frame waited in the queue, measured from the CustomData stamp set
        /// on arrival.
        /// </summary>
        private TimeAdjuster holdTimes = new TimeAdjuster();
        /// <summary>
        /// Milliseconds per LiveViewThread loop pass, only used in log output.
        /// </summary>
        private TimeAdjuster renderingTotalTimes = new TimeAdjuster();
        /// <summary>
        /// Render margin the live timestamp correction aims for; InitAMV raises it from 500000 to
        /// 2000000 in compatibility mode.
        /// </summary>
        private long renderMarginTarget = 500000;
        /// <summary>
        /// Static, so toggling it with Ctrl+Shift+P affects every dewarp view in the process; when
        /// false, thumbnails are neither loaded nor saved.
        /// </summary>
        private static bool useInitSnapshot = true;
        private static bool showOutputFramerate = false;
        /// <summary>
        /// Transform tables keyed by table id; Item1 holds the base64 table data once fetched (the
        /// description before that), Item2 the description shown in menus and tooltips.
        /// </summary>
        private Transforms _transforms = new Transforms();
        private readonly object _bitmapVideoSourceNextLock = new object();
        /// <summary>
        /// Wall-clock UTC time of the first live frame after a reset; corrected live timestamps are
        /// measured from it, and MinValue means the next frame restarts calibration.
        /// </summary>
        private DateTime myFirstReceiveTimeUTCNow = DateTime.MinValue;
        private readonly object openLiveSessionLock = new object();
        private readonly object openPlaybackSessionLock = new object();
        /// <summary>
        /// Position string of the view, optionally ending with the HomePosition marker;
        /// UpdateRendering strips the marker before using it as a start position.
        /// </summary>
        private string dewarpPosition = "not set";

        /// <summary>
        /// Clock offset between live frame BeginTime and local UTC in ticks; long.MaxValue means
        /// not yet calibrated, and live frames are then timed by arrival.
        /// </summary>
        private long timeOffset = long.MaxValue;
        /// <summary>
        /// Milliseconds between live calibrations: 2000 at first and 10000 once the render margin
        /// spread is below 200000 ticks; nothing in this class lowers it again.
        /// </summary>
        private long timeCalibrationInterval = 2000;

        /// <summary>
        /// Sum of the corrections applied so far to live timestamps to keep the render margin near
        /// renderMarginTarget.
        /// </summary>
        private long totalTimeOffsetDev = 0;
        private long lastTimeStamp = 0;
        /// <summary>
        /// Restarted on each rendered frame; timer_Tick resets it after more than two idle seconds,
        /// and a zero reading afterwards marks the first new frame, which switches the status icons
        /// back.
        /// </summary>
        private Stopwatch timeSinceLastRenderedFrame = new Stopwatch();
        /// <summary>
        /// A Windows Forms timer, so timer_Tick runs on the UI thread.
        /// </summary>
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Set once no frame time could be read from the camera; from then on the frame time keeps
        /// being derived from frame timestamps and may only shrink.
        /// </summary>
        private bool FPSNotAvailable;
        private double myFrameRate = 0;

        /// <summary>
        /// Workspace and state last applied by ModeHandler; Guid.Empty forces the next mode check
        /// to reopen sessions.
        /// </summary>
        private Guid currentWorkSpace = Guid.Empty;
        private WorkSpaceState currentWorkSpaceState;
        /// <summary>
        /// Window item hosting this view; CallModeHandlerWithCurrentState and InitTransform ask
        /// WindowHelper whether it shows live video.
        /// </summary>
        private Item currentWindowItem;
        /// <summary>
        /// Window most recently selected in the client; the joystick only moves this view when it
        /// matches this view's window.
        /// </summary>
        private Guid activeWindow = Guid.Empty;
        /// <summary>
        /// This view's window id, or Guid.Empty when the view sits in the primary display window.
        /// </summary>
        private Guid currentWindow = Guid.Empty;
        private Guid primaryDisplayWindow = Guid.Empty;

        private readonly ContextMenuStrip _myMenu = new ContextMenuStrip();
        private readonly ToolStripMenuItem MenuMountPosition = new ToolStripMenuItem(PelreTro.Properties.Resources.MenuMountPosition);
        private readonly ToolStripMenuItem MenuViewType = new ToolStripMenuItem(PelreTro.Properties.Resources.MenuViewType);
        private readonly ToolStripMenuItem MenuClearHomePosition = new ToolStripMenuItem(PelreTro.Properties.Resources.MenuClearHomePosition);
        private readonly ToolStripMenuItem MenuSetHomePosition = new ToolStripMenuItem(PelreTro.Properties.Resources.MenuSetHomePosition);
        private readonly ToolStripMenuItem MenuGotoHomePosition = new ToolStripMenuItem(PelreTro.Properties.Resources.MenuGoToHomePosition);
        private readonly ToolStripMenuItem MenuSettingsDisabled = new ToolStripMenuItem(PelreTro.Properties.Resources.MenuSettingsDisabled);
        private readonly ToolStripMenuItem MenuViewType_Normal = new ToolStripMenuItem(PelreTro.Properties.Resources.MenuViewType_Normal);
        private readonly ToolStripMenuItem MenuViewType_NormalOverview = new ToolStripMenuItem(PelreTro.Properties.Resources.MenuViewType_NormalOverview);
        private readonly ToolStripMenuItem MenuViewType_Quad = new ToolStripMenuItem(PelreTro.Properties.Resources.MenuViewType_Quad);
        private readonly ToolStripMenuItem MenuViewType_Panorama = new ToolStripMenuItem(PelreTro.Properties.Resources.MenuViewType_Panorama);
        private readonly ToolStripMenuItem MenuViewTypeFasett = new ToolStripMenuItem(PelreTro.Properties.Resources.MenuViewTypeFasett);
        /// <summary>
        /// Given the name "Calibrate" so _myMenu.Items["Calibrate"] finds it; its text switches
        /// between start and exit calibration.
        /// </summary>
        private readonly ToolStripMenuItem MenuViewTypeFasettCalibration = new ToolStripMenuItem(PelreTro.Properties.Resources.MenuViewTypeFasettCalibration, null, null, "Calibrate");

        private readonly bool isFasettConfigEnabled;

        private long diffSum = 0;

        /// <summary>
        /// Set when a home position exists; while true, closing a session or the view does not
        /// overwrite the stored position.
        /// </summary>
        private bool isHomePositionSet = false;

        /// <summary>
        /// Set when renderer initialization or start failed; timer_Tick then stops retrying
        /// StartRendering for this control.
        /// </summary>
        private bool couldNotStart = false;

        /// <summary>
        /// Overlay setting applied at the last exclude-rectangle update; reset to false on restarts
        /// and session closes so the rectangle is applied again.
        /// </summary>
        private bool previousGlobalShowOverlay = false;
        /// <summary>
        /// Set by OnEndStreamReset; the fetch loop then resends the current playback frame even
        /// though the mode did not change.
        /// </summary>
        private bool amvActiveCalledWithoutStart = false;
        private TextOverlay textOverlay;
        private ToolTip toolTip1 = new ToolTip();
        /// <summary>
        /// Forces UpdateRendering to rebuild the renderer; set after a session unlock and when the
        /// live source reports lost video.
        /// </summary>
        private bool isAMVRestartRequired = false;
        /// <summary>
        /// Limits render-failure tracking to one report per session; session open and close reset
        /// it.
        /// </summary>
        private bool hasTrackedOnce = false;

        /// <summary>
        /// Set when a Fasett camera has no stored roll and pitch, so horizon calibration can be
        /// opened after the renderer starts.
        /// </summary>
        private bool customTransformInitialCalibration = false;

        #endregion

        #region Constructor

        /// <summary>
        /// Create an instance of the DewarpViewItemUserControl user control..
        /// </summary>
        public DewarpViewItemUserControl(DewarpViewItemManager viewItemManager)
        {
            // The manager must be assigned before InitializeComponent, whose event wiring can
            // reach handlers that read it.
            _viewItemManager = viewItemManager;

            // Init user control
            InitializeComponent();
            // The single pixel is painted black once here; later it is scaled with new
            // Bitmap(_blackImage, size) to blank the view.
            Graphics graphics = Graphics.FromImage(_blackImage);
            graphics.FillRectangle(Brushes.Black, 0, 0, 1, 1);
            graphics.Dispose();

            // Init colors from theme
            ClientControl.Instance.RegisterUIControlForAutoTheming(panelMain);
            // Header colors come from the current theme; panelMain follows theme changes through
            // auto-theming.
            panelTitleBar.BackColor = ClientControl.Instance.Theme.ViewItemHeaderColor;
            panelTitleBar.ForeColor = ClientControl.Instance.Theme.ViewItemHeaderTextColor;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Registers the session, property and client message handlers; Init calls it once, and
        /// RemoveApplicationEventListeners undoes every registration made here.
        /// </summary>
        private void SetUpApplicationEventListeners()
        {
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
            _viewItemManager.PropertyChangedEvent += ViewItemManagerPropertyChangedEvent;

            // The two playback receivers are filtered to this view's window, so time and button
            // messages from other windows' playback controllers do not reach this view.
            _playbackTimeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(new MessageReceiver(PlaybackTimeChangedHandler), new PlaybackControllerFilter("SmartClient.PlaybackCurrentTimeIndication", WindowInformation));
            _playbackCommandReceiver = EnvironmentManager.Instance.RegisterReceiver(new MessageReceiver(PlaybackCommandHandler), new PlaybackControllerFilter("SmartClient.PlaybackIndication", WindowInformation));
            _themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(new MessageReceiver(ThemeChangedIndicationHandler), new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
            _shownWorkSpaceChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(ShownWorkSpaceChangedHandler, new MessageIdFilter(MessageId.SmartClient.ShownWorkSpaceChangedIndication));
            _selectedViewChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(new MessageReceiver(SelectedViewChangedIndicationHandler), new MessageIdFilter("SmartClient.SelectedViewChangedIndication"));
            _workSpaceStateChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(new MessageReceiver(WorkSpaceStateChangedIndicationHandler), new MessageIdFilter(MessageId.SmartClient.WorkSpaceStateChangedIndication));
        }

        /// <summary>
        /// Each receiver object is unregistered and cleared; Close calls this after the sessions
        /// are shut.
        /// </summary>
        private void RemoveApplicationEventListeners()
        {
            SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
            _viewItemManager.PropertyChangedEvent -= ViewItemManagerPropertyChangedEvent;
            
            EnvironmentManager.Instance.UnRegisterReceiver(_playbackTimeChangedReceiver);
            _playbackTimeChangedReceiver = null;
            EnvironmentManager.Instance.UnRegisterReceiver(_playbackCommandReceiver);
            _playbackCommandReceiver = null;
            EnvironmentManager.Instance.UnRegisterReceiver(_themeChangedReceiver);
            _themeChangedReceiver = null;
            EnvironmentManager.Instance.UnRegisterReceiver(_shownWorkSpaceChangedReceiver);
            _shownWorkSpaceChangedReceiver = null;
            EnvironmentManager.Instance.UnRegisterReceiver(_selectedViewChangedReceiver);
            _selectedViewChangedReceiver = null;
            EnvironmentManager.Instance.UnRegisterReceiver(_workSpaceStateChangedReceiver);
            _workSpaceStateChangedReceiver = null;
        }

        /// <summary>
        /// Stores the render margin the transform reports and feeds it to deviationAdjuster, which
        /// the live calibration averages to adjust timestamps.
        /// </summary>
        private void OnStreamInfo(long currentRenderMargin)
        {
                renderMargin = currentRenderMargin;
                deviationAdjuster.AddValue(renderMargin);
        }

        

        /// <summary>
        /// Called by the transform when its stream resets: all live and playback timing starts
        /// over, so the next live frame restarts the wall-clock base and the offset calibration.
        /// </summary>
        private void OnBeginStreamReset()
        {
            myFirstReceiveTimeUTCNow = DateTime.MinValue;
            timeOffset = long.MaxValue;
            myPreviousRenderTime = 0;
            myPreviousBeginTime = 0;
            totalTimeOffsetDev = 0;
            lastTimeStamp = 0;
            timestampAdjustTimer.Reset();
            _transform.ResetTimestamps();
        }

        /// <summary>
        /// Marks that the renderer finished a reset, so the fetch loop resends the current playback
        /// frame when stopped.
        /// </summary>
        private void OnEndStreamReset()
        {
            amvActiveCalledWithoutStart = true;
        }
        /// <summary>
        /// Owner-drawn tooltips use the theme colors assigned to toolTip1 in Init.
        /// </summary>
        private void toolTip1_Draw(object sender, DrawToolTipEventArgs e)
        {
            e.DrawBackground();
            e.DrawBorder();
            e.DrawText();
        }
        #endregion

        #region IPluginUserControl members
        /// <summary>
        /// Called when it is time for the UserControl implementation of this class to create and initialize child controls etc.
        /// </summary>
        public override void Init()
        {
            // Any exception is tracked and Init returns; the steps after the failing one, such as
            // listener registration or renderer setup, are then skipped.
            try
            {
                // Status icons start with only the idle icon shown until frames or live status
                // arrive.
                transformInited = false;
                picYellow.Visible = false;
                picGrey.Visible = true;
                picGrey.BringToFront();
                picLive.Visible = false;
                picRec.Visible = false;
                picMotionDetected.Visible = false;
                picCameraDisconnected.Visible = false;

                toolTip1.ShowAlways = true;
                // OwnerDraw makes toolTip1_Draw paint the tips with the theme colors set below.
                toolTip1.OwnerDraw = true;
                toolTip1.Draw += new DrawToolTipEventHandler(toolTip1_Draw);
                toolTip1.BackColor = ClientControl.Instance.Theme.BackgroundColor;
                toolTip1.ForeColor = ClientControl.Instance.Theme.TextColor; 
                toolTip1.SetToolTip(this.picLive, "Showing live video.");
                toolTip1.SetToolTip(this.picRec, "Recording Video.");
                toolTip1.SetToolTip(this.picMotionDetected, "Motion was detected. Click the view to acknowledge this message.");
                toolTip1.SetToolTip(this.picGrey, "The video has not changed for more than 2 seconds.");
                toolTip1.SetToolTip(this.picYellow, "Playing back recorded video.");
                toolTip1.SetToolTip(this.picCameraDisconnected, "The camera is not connected.");
                horizonPanel.BackColor = Color.Red;
                MenuMountPosition.Click += new EventHandler(MenuMountPosition_Click);
                MenuViewType_Normal.Click += MenuViewType_Normal_Click;
                MenuViewType_NormalOverview.Click += MenuViewType_NormalOverview_Click;
                MenuViewType_Panorama.Click += new EventHandler(MenuViewType_Panorama_Click);
                MenuSetHomePosition.Click += new EventHandler(MenuSetHomePosition_Click);
                MenuGotoHomePosition.Click += new EventHandler(MenuGotoHomePosition_Click);
                MenuClearHomePosition.Click += new EventHandler(MenuClearHomePosition_Click);
                MenuViewTypeFasettCalibration.Click += new EventHandler(MenuViewTypeFasettCalibration_Click);

                //Remember primary window for adjusting the active window
                if (WindowInformation.WindowId == Kind.Window)
                {
                    // The primary window is remembered so a view in it can be compared with the
                    // active window for joystick control.
                    primaryDisplayWindow = WindowInformation.Window.FQID.ObjectId;
                }

                // When no positions are cached yet and the client is older than the version
                // XProtectVersions.Version2018R2 names, a popup warns about limited compatibility.
                if (VideoDewarpDefinition.DewarpPosition.Count == 0 && !XProtectVersionService.IsSameOrNewerClientVersion(XProtectVersions.Version2018R2))
                {
                    var warnAboutDewarpingNotCommpatibleWithRepository = string.Format(PelreTro.Properties.Resources.XProtectNotFullyCompatibleWithDewarp, PelreTro.Properties.Resources.DewarpNiceName);
                    MessageHandler.ShowMessage(Guid.NewGuid(), SmartClientMessageDataType.PopUp, warnAboutDewarpingNotCommpatibleWithRepository);
                }

                // currentWindow becomes Guid.Empty for views in the primary window; Close stops
                // the joystick only for such views, and mode messages without a sender reach only
                // them.
                currentWindow = WindowInformation.Window.FQID.ObjectId;
                currentWindowItem = WindowInformation.Window;
                if (currentWindow == primaryDisplayWindow)
                {
                    currentWindow = Guid.Empty;
                }

                followServerSettingsService = new FollowServerSettingsService();
                //Load dewarp position from server settings
                if (_viewItemManager.Identifier != null)
                {
                    // An empty identifier is replaced by a new GUID string and stored through the
                    // manager, so positions and thumbnails have a key.
                    if (_viewItemManager.Identifier.Equals(""))
                    {
                        _viewItemManager.Identifier = Guid.NewGuid().ToString();
                        Log.Info("Created indentifier");
                    }

                    // Server settings are loaded once here; an absent Position map is replaced
                    // with an empty one before use.
                    var settings = followServerSettingsService.Load();
                    if (settings.Position == null)
                    {
                        settings.Position = new Dictionary<string, string>();
                    }

                    // Position lookup order: the static cache shared by all views, then the server
                    // settings, and as a last resort the manager's Position, which is then written
                    // to the server and cached.
                    if (VideoDewarpDefinition.DewarpPosition.ContainsKey(_viewItemManager.Identifier))
                    {
                        dewarpPosition = VideoDewarpDefinition.DewarpPosition[_viewItemManager.Identifier];
                        Log.Info($"Found stored position: {dewarpPosition}, n:{VideoDewarpDefinition.DewarpPosition.Count}");
                    }
                    else
                    {
                        if (!settings.Position.ContainsKey(_viewItemManager.Identifier))
                        {
                            settings.Position.Add(_viewItemManager.Identifier, _viewItemManager.Position);
                            followServerSettingsService.Save(settings);
                        }

                        dewarpPosition = settings.Position[_viewItemManager.Identifier];
                        VideoDewarpDefinition.DewarpPosition.Add(_viewItemManager.Identifier, dewarpPosition);
                        Log.Info("Added new position: " + dewarpPosition);
                    }

                    // SaveDewarpPosition appends the HomePosition marker after the position, so a
                    // marker found past index 0 means a home position was stored.
                    if (dewarpPosition.IndexOf(PelreTro.Properties.Resources.HomePosition) > 0)
                    {
                        isHomePositionSet = true;
                    }

                }
                else
                {
                    Log.Error("_viewItemManager.Identifier == null");
                }

                activeWindow = currentWindow;

                try
                {
                    // Thumbnails live in a folder under the application data path; when this fails
                    // snapshotService stays null, and thumbnail loading and saving are skipped.
                    snapshotService = new SnapshotService(Definitions.ApplicationDataPath + "\\" + VideoDewarpDefinition.ThumbnailsFolder + "\\");
                }
                catch (Exception ex)
                {
                    snapshotService = null;

                    
                    Tracker.Instance.TrackException(ex, "Could not create snapshotservice");
                }
                textOverlay = new TextOverlay();
                // Offline mode uses OfflineCameraService instead of querying the camera.
                if (EnvironmentManager.Instance.SmartClientInOfflineMode)
                {
                    cameraService = new OfflineCameraService();
                }
                else
                {
                    try
                    {
                        cameraService = new CameraService();
                    }
                    catch (TypeLoadException e)
                    {
                        Tracker.Instance.TrackError("Type Load Error", e, "Type: " + e.TypeName + " on " + VideoOS.Platform.EnvironmentManager.Instance.EnvironmentProduct);
                    }
                    catch (Exception ex)
                    {
                        cameraService = null;

                        Tracker.Instance.TrackException(ex, "Could not create cameraService");
                    }
                }

                try
                {
                    // Driver commands carry the transform-table probe; AddSender(this) registers
                    // this control, so its OnSendDriverCommand requests are sent and replies reach
                    // HandleResponse.
                    driverCommandService = new Telvonex.OptimizerCommon.DriverCommands.DriverCommandService();
                    driverCommandService.Start();
                    driverCommandService.AddSender(this);
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex, "Unhandled Exception at driverCommandService creation.");
                }
                

                SetUpApplicationEventListeners();

                removeBackground = true;
                previousFocus = false;

                myPreviousInputWidth = 0;
                myPreviousInputHeight = 0;
                myPreviousOutputWidth = 0;
                myPreviousOutputHeight = 0;
                
                // Reading Handle creates the picture box window if needed; the renderer draws into
                // it.
                myWindow = pictureBox.Handle;

                // Without a stored camera the user picks one, and setup continues only after a
                // selection. With one, the order is a stored custom transform string first, then
                // the Fasett probe, then plain dewarping.
                if (_viewItemManager.SelectedCamera == null)
                {
                    if (ShowSelectCameraDialog() && _viewItemManager.SelectedCamera != null)
                    {
                        CheckIfFasettIsSupported();
                    }
                }
                else
                {
                    cameraService.PopulateCameraProperties(_viewItemManager.SelectedCamera);
                    ReadFPSAndResolution();
                    if (_viewItemManager.CustomTransform != null && _viewItemManager.CustomTransform != "")
                    {
                        _transforms.SetTransformString(_viewItemManager.CustomTransform);
                        InitCustomTransform(true);
                    }
                    else if (cameraService.IsFasettCamera())
                    {
                        CheckIfFasettIsSupported();
                    }
                    else
                    {
                        InitDewarp();
                    }
                   
                    
                }
                
                // Each camera model with dynamic frame rate is appended to a static list, so a
                // model warns once per process; the list "A, B, " is shown as "A, B" after
                // trimming the trailing space and comma.
                if (cameraService.ZipstreamDynamicFPS && !VideoDewarpDefinition.DevicesWithDynamicFPSEnabled.Contains(cameraService.ModelName))
                {
                    VideoDewarpDefinition.DevicesWithDynamicFPSEnabled += cameraService.ModelName + ", ";
                    var warnAboutZipStreamMode = string.Format(PelreTro.Properties.Resources.WarnAboutZipStreamFPSModeDynamic, VideoDewarpDefinition.DevicesWithDynamicFPSEnabled.TrimEnd(' ').TrimEnd(','));
                    // A popup is much better, the balloon does not work with multiple displays
                    MessageHandler.ShowMessage(Guid.Parse("5a697b4a-ed2f-4131-95a0-31c8143e2ac5"), SmartClientMessageDataType.PopUp, warnAboutZipStreamMode);
                }

                // Registration is kept in _messageRegistrationObjects so Close can unregister it.
                _messageRegistrationObjects.Add(EnvironmentManager.Instance.RegisterReceiver(new MessageReceiver(SetViewItemBackgroundMessageReceiver), new MessageIdFilter(VideoDewarpDefinition.SetViewItemBackgroundMessage)));
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, "Unhandled Exception in Init");
            }
        }

        /// <summary>
        /// Reset button of the horizon calibration form.
        /// </summary>
        private void HorizonCalibrationResetEvent(object sender, EventArgs e)
        {
            _transform.ResetHorizonCalibration();
        }

        /// <summary>
        /// Turns calibration nudges into the same key presses the keyboard sends: positive pitch W,
        /// negative S, negative roll A, positive roll D; a nudge with both values nonzero sends two
        /// keys.
        /// </summary>
        private void CalibrationEventHandler(object sender, CalibrationArgs e)
        {
            if(e.Pitch > 0)
            {
                _transform.SetKeyDown((int)Keys.W);
            }
            if (e.Pitch < 0)
            {
                _transform.SetKeyDown((int)Keys.S);
            }
            if (e.Roll < 0)
            {
                _transform.SetKeyDown((int)Keys.A);
            }
            if (e.Roll > 0)
            {
                _transform.SetKeyDown((int)Keys.D);
            }
        }

        /// <summary>
        /// Modal error display used for driver command failures.
        /// </summary>
        private void ShowErrorDialog(string errorMsg)
        {
            InfoDisplay err = new InfoDisplay(errorMsg);
            err.ShowDialog();
        }

        /// <summary>
        /// Common tail of both transform setups: shows the stored home thumbnail (or setup text),
        /// builds the context menu, starts the fetch thread once, hooks the joystick, starts the 25
        /// ms timer and prepares the text overlay exclusion for live views.
        /// </summary>
        private void InitTransform()
        {
            if (useInitSnapshot && snapshotService != null)
            {
                try
                {
                    // Thumbnail lookup uses camera id, view identifier and the home marker.
                    var bm = snapshotService.GetThumbnail(_viewItemManager.SelectedCamera.FQID.ObjectId.ToString(), _viewItemManager.Identifier, false, PelreTro.Properties.Resources.HomePosition);
                    if (bm != null)
                    {
                        // Cut if view is not live --- has to be live view
                        if (ClientControl.Instance.WorkSpaceState == WorkSpaceState.Setup)
                        {
                            ShowSetupText();
                        }
                        else
                        {
                            UpdatePictureBoxImage(bm);
                        }
                    }
                    else
                    {
                        Log.Debug("No snapshot found");
                    }
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex, "Unhandled Exception when loading snapshot");
                }
            }

            // The menu depends on _transforms and the camera type, so it is rebuilt after each
            // transform setup.
            CreatePopUpMenu();

            _transform?.SetJoystickSensitivity(DewarpSettingsManager.GlobalJoystickSensitivity);
            myCurrentJoystickSensitivity = DewarpSettingsManager.GlobalJoystickSensitivity;
            // Only one fetch thread runs per control; InitTransform can run again after a new
            // camera, and the existing thread keeps running.
            if (_fetchThread == null)
            {
                _fetchThread = new Thread(BitmapFetchThread);

                _fetchThread.Start();
            }
            myWindow = pictureBox.Handle;
            // The joystick is bound to the client main window, or to the picture box handle when
            // WPF is not there.
            WelviTor.JoystickStart(JoystickWindow());
            WelviTor.JoystickMove += OnJoystickMove;
            if (WelviTor.IsDeviceAttached())
            {
                Tracker.Instance.SetProperty("Joystick Attached", DewarpSettingsManager.GlobalJoystickSensitivity.ToString());
            }

            cameraViewCheckBox = _viewItemManager.CameraViewCheckBox;
            // 25 ms ticks: timer_Tick checks idle time and pending resizes at that rate.
            timer.Interval = 25;

            timer.Tick += new EventHandler(timer_Tick);

            timer.Start();

            try
            {
                // Text overlay exclusion needs the camera and applies only in live windows outside
                // offline mode.
                if (!EnvironmentManager.Instance.SmartClientInOfflineMode && WindowHelper.IsLiveWorkSpace(currentWindowItem))
                {
                    textOverlay.SetupTextOverlayExcludeAsync(_viewItemManager.SelectedCamera.FQID).Track(Tracker.Instance, "Setup Text Overlay Exclude");
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackEvent("Setup Text Overlay Exclude Failed!", "Error", e.Message);
                // Rethrown so Init's catch tracks it as well; the steps after InitTransform in
                // Init are then skipped.
                throw e;
            }

        }

        /// <summary>
        /// The client's main window for the joystick; where WPF is not there (Mono), the handle of
        /// this view's own window.
        /// </summary>
        private object JoystickWindow()
        {
            // Any failure reaching WPF falls back to the picture box handle captured in myWindow.
            try
            {
                return WpfMainWindow();
            }
            catch (Exception)
            {
                return myWindow;
            }
        }

        /// <summary>In its own method: under Mono WPF does not load.</summary>
        private static object WpfMainWindow() => System.Windows.Application.Current.MainWindow;

        /// <summary>
        /// Frame rate from the camera properties; 30 fps gives 10 000 000 / 30 = 333 333 ticks. A
        /// zero rate leaves myAvgTimePerFrame unchanged, so it is derived from frame timestamps
        /// later.
        /// </summary>
        void ReadFPSAndResolution()
        {
            myFrameRate = cameraService.Framerate;
            if (myFrameRate > 0)
            {
                myAvgTimePerFrame = (long)((double)10000000 / cameraService.Framerate);
                Log.Info("Framerate:{0}", myFrameRate);
            }

        }

        /// <summary>
        /// Standard dewarping: a new transform (argument false) with the three stream callbacks,
        /// the camera model when known, and the mount dialog when a camera was just picked, before
        /// the shared InitTransform.
        /// </summary>
        private void InitDewarp()
        {
                _transform =  new Transformer.Transform(false);
                _transform.OnStreamInfoHandler += new Transformer.OnStreamInfoDelegate(OnStreamInfo);
                _transform.OnBeginStreamResetHandler += new Transformer.OnBeginStreamResetDelegate(OnBeginStreamReset);
                _transform.OnEndStreamResetHandler += new Transformer.OnEndStreamResetDelegate(OnEndStreamReset);
             

                if (cameraService.ModelName != "")
                {
                    _transform?.SetCameraModel(cameraService.ModelName);
                }
                // The dialog appears only once after a camera selection, because the flag is
                // cleared right after.
                if (showMountDialog)
                {
                    ShowSelectMountDialog(true);
                    showMountDialog = false;
                }

            InitTransform();
        }

        /// <summary>
        /// Stores all tables as one string in the view item, so the next Init can rebuild
        /// client-side stitching without asking the camera.
        /// </summary>
        private void SaveCustomTransform()
        {
            _viewItemManager.CustomTransform = _transforms.GetTransformString();
        }

        /// <summary>
        /// Client-side transform setup: a new transform (argument true) with the same callbacks;
        /// with stitching, the selected table is decoded from base64 and handed over before
        /// InitTransform.
        /// </summary>
        private void InitCustomTransform(bool clientSideStitching)
        {
            _transform = new Transformer.Transform(true);
            
            _transform.OnStreamInfoHandler += new Transformer.OnStreamInfoDelegate(OnStreamInfo);
            _transform.OnBeginStreamResetHandler += new Transformer.OnBeginStreamResetDelegate(OnBeginStreamReset);
            _transform.OnEndStreamResetHandler += new Transformer.OnEndStreamResetDelegate(OnEndStreamReset);

            if (clientSideStitching)
            {
				byte[] transformData = null;
                // Every entry whose key matches SelectedTransform overwrites transformData; with
                // an empty selection every entry matches, so the last table enumerated wins. With
                // no match, SetTransform receives null and clears the data.
                foreach (var keyValue in _transforms)
                {
                    if (keyValue.Key == _viewItemManager.SelectedTransform || _viewItemManager.SelectedTransform == "")
                    {
                        transformData = Convert.FromBase64String(keyValue.Value.Item1);
                    }
                }
                SetTransform(transformData);
            }
            
 
            InitTransform();
        }
        
        /// <summary>
        /// Setting transformData effects the next init. Requires a restart of AMV
        /// </summary>
        /// <param name="byteArray"></param>
        private void SetTransform(byte[] byteArray)
        {
            if (byteArray != null)
            {
                // The bytes are copied to unmanaged memory whose pointer and length go to the
                // transform; this method keeps no reference to that buffer.
                IntPtr transformData = Marshal.AllocHGlobal(byteArray.Length);
                Marshal.Copy(byteArray, 0, transformData, byteArray.Length);
                int transformSize = byteArray.Length;
                _transform?.SetTransformData(transformData, transformSize);
            }
            else
            {
                _transform?.SetTransformData(IntPtr.Zero, 0);
            }
        }

        /// <summary>
        /// Handles commands sent to view items of this dewarper: select camera, open config menu,
        /// snapshot to file and copy to clipboard. Every failure is tracked and the method returns
        /// null.
        /// </summary>
        private object SetViewItemBackgroundMessageReceiver(VideoOS.Platform.Messaging.Message message, FQID sender, FQID related)
        {
            try
            {
                //Get ALL children of the viewItem we are running inside (includes the item we belong to)
                List<Item> children = WindowInformation.ViewAndLayoutItem.GetChildren();

                // The view item's ObjectIdString is parsed as the integer position of this item
                // among the layout's children; an index past the list ends handling with a log
                // entry.
                int myIndex = int.Parse(_viewItemManager.FQID.ObjectIdString);
                if (int.Parse(_viewItemManager.FQID.ObjectIdString) >= children.Count)
                {
                    Log.Error($"Index out of range, index={myIndex} collection:{children.Count}");
                    return null;
                }
                Item selectedItem = children[myIndex];

                VideoDewarpDefinition.MessageData messageData = message?.Data as VideoDewarpDefinition.MessageData;

                if ((messageData != null) && (selectedItem != null))
                {
                    // A null item or window FQID addresses every dewarp view; otherwise the
                    // message must name this item and this window.
                    if ((messageData.ViewItemInstanceFQID == null) ||
                        (messageData.ViewItemInstanceFQID.Equals(selectedItem.FQID)))
                    {
                        if ((messageData.WindowFQID == null) ||
                            (messageData.WindowFQID.Equals(WindowInformation.Window.FQID)
                        ))
                        {
                            
                            if (messageData.MessageType == VideoDewarpDefinition.MessageType.SelectCamera)
                            {
                                Tracker.Instance.TrackEvent("Select Camera Clicked");
                                if (ShowSelectCameraDialog() && _viewItemManager.SelectedCamera != null)
                                {

                                    // Both sessions are closed under their locks before the camera
                                    // changes, so no worker renders frames from the old camera.
                                    lock (openLiveSessionLock)
                                    {
                                        CloseLiveSession();
                                    }

                                    lock (openPlaybackSessionLock)
                                    {
                                        ClosePlaybackSession();
                                    }
                                    // The old picture is replaced by black at the picture box
                                    // size, and the table set is cleared before the new camera is
                                    // probed.
                                    UpdatePictureBoxImage(new Bitmap(_blackImage, pictureBox.Size));
                                    _transforms.Clear();
                                    CheckIfFasettIsSupported();
                                    ReadFPSAndResolution();
                                    // Starting the resize stopwatch lets the next timer tick
                                    // compute the size and call StartRendering.
                                    myTimeSinceLastResize.Start();
                                    // Guid.Empty makes StartRendering re-apply the workspace mode
                                    // and open a session for the new camera.
                                    currentWorkSpace = Guid.Empty;
                                }
                            }
                            else if (messageData.MessageType == VideoDewarpDefinition.MessageType.ConfigureDewarper)
                            {
                                Tracker.Instance.TrackEvent("Show Config Clicked");
                                ShowConfigMenu();
                            }
                            else if (messageData.MessageType == VideoDewarpDefinition.MessageType.TakeSnapshot)
                            {
                                Tracker.Instance.TrackEvent("Snapshot Clicked");
                                // The format puts day before month; the millisecond is appended so
                                // two snapshots in the same second get different names.
                                string dateTimeForFilename = DateTime.Now.ToString("yyyy-dd-MM - HH-mm-ss");
                                string snapshotFilename = _viewItemManager.SelectedCamera.Name + " " + dateTimeForFilename + "." + DateTime.Now.Millisecond + ".png";

                                try
                                {
                                    // Snapshots and clipboard copies use the undarkened image;
                                    // thumbnails ask for a darkened one.
                                    Bitmap bm = GetCurrentImage(false);
                                    if (bm != null)
                                    {
                                        snapshotService.SaveSnapshot(bm, DewarpSettingsManager.GlobalSnapshotPath, snapshotFilename);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    InfoDisplay err = new InfoDisplay(string.Format(PelreTro.Properties.Resources.CouldNotSaveSnapshot, snapshotFilename, ex.Message));
                                    err.ShowDialog();
                                    Tracker.Instance.TrackError("Could not save snapshot", ex);
                                }
                            }
                            else if (messageData.MessageType == VideoDewarpDefinition.MessageType.CopyToClipboard)
                            {
                                Tracker.Instance.TrackEvent("Copy to Clipboard Clicked");

                                try
                                {
                                    Image currentImage = GetCurrentImage(false);
                                    if (currentImage != null)
                                    {
                                        Clipboard.SetImage(currentImage);
                                    }
                                    else
                                    {
                                        Log.Error("Could not retrieve an image to copy to clipboard.");
                                        InfoDisplay err1 = new InfoDisplay(PelreTro.Properties.Resources.CouldNotCopyImageToClipboard);
                                        err1.ShowDialog();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    InfoDisplay err = new InfoDisplay(PelreTro.Properties.Resources.CouldNotCopyImageToClipboard + "\n" + ex.Message);
                                    err.ShowDialog();
                                    Tracker.Instance.TrackError("Could not copy image to Clipboard", ex);
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, "Unhandled Exception in SetViewItemBackgroundMessageReceiver");
            }
            return null;
        }

        /// <summary>
        /// Display setup text
        /// </summary>
        /// <param name="image"></param>
        private void UpdatePictureBoxImage(Image image)
        {
            // Marshals to the UI thread when needed. The picture box takes the image and the
            // previous one is disposed, so callers must hand over an image they no longer use.
            if (this.InvokeRequired)
            {
                // This is a worker thread so delegate the task.
                this.BeginInvoke(new UpdatePictureBoxImageDelegate(this.UpdatePictureBoxImage), image);
            }
            else
            {
                Image prevImage = pictureBox.Image;
                pictureBox.Image = image;
                if (prevImage != null)
                {
                    prevImage.Dispose();
                }
            }
        }
        /// <summary>
        /// Display setup text
        /// </summary>
        private void ShowSetupText()
        {
            // Setup text is the camera model, plus "WxH" when both resolution sides are positive.
            string text = string.Format(cameraService.ModelName); 
            if (cameraService.Resolution.Width > 0)
            {
                if (cameraService.Resolution.Height > 0)
                {
                    text += string.Format(" {0}x{1}", cameraService.Resolution.Width, cameraService.Resolution.Height);
                }
            }

            ShowText(PelreTro.Properties.Resources.DewarpNiceName, text);
        }

        /// <summary>
        /// Display information text
        /// </summary>
        /// <param name="title"></param>
        /// <param name="text"></param>
        private delegate void ShowTextDelegate(string title, string text);
        /// <summary>
        /// Delegate used to re-enter UpdatePictureBoxImage on the UI thread.
        /// </summary>
        private delegate void UpdatePictureBoxImageDelegate(Image image);
        /// <summary>
        /// Draws a title and optional text centered over a grey copy of the snapshot bitmap (when
        /// there is one) into a new picture box-sized image; calls from worker threads re-enter on
        /// the UI thread.
        /// </summary>
        private void ShowText(string title, string text)
        {
            if (this.InvokeRequired)
            {
                // This is a worker thread so delegate the task.
                this.BeginInvoke(new ShowTextDelegate(this.ShowText), title, text);
            }
            else
            {
                Bitmap bm = new Bitmap(pictureBox.Width, pictureBox.Height);
                Graphics graphics = Graphics.FromImage(bm);

                Image snapshotImage = snapshotService.GetBitmap();
                if (snapshotImage != null)
                {
                    DrawGrayScaleImage(graphics, snapshotImage, 0.5f);
                }

                Font fontTitle, fontText;
                //use bigger fonts if it can fit
                if (pictureBox.Width > 260)
                {
                    fontTitle = CreateFont(24, FontStyle.Regular);
                    fontText = CreateFont(12, FontStyle.Regular);
                }
                else
                {
                    fontTitle = CreateFont(8, FontStyle.Bold);
                    fontText = CreateFont(8, FontStyle.Regular);
                }

                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                Rectangle area = new Rectangle(new Point(0, 0), bm.Size);

                // The title is drawn twice, first one pixel down and right in a darker grey, to
                // give it a shadow.
                Rectangle shadow = area;
                shadow.Offset(1, 1);
                graphics.DrawString(title, fontTitle, new SolidBrush(Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey9), shadow, format);
                graphics.DrawString(title, fontTitle, new SolidBrush(Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey4), area, format);

                if (!string.IsNullOrEmpty(text))
                {
                    Rectangle areaText = area;
                    // The body text keeps the centered layout but moves down by the title font
                    // height plus half the text font height, so it sits below the title.
                    areaText.Offset(0, fontTitle.Height + fontText.Height/2);
                    graphics.DrawString(text, fontText, new SolidBrush(Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey4), areaText, format);
                }
                // The finished bitmap is handed to the picture box, which disposes the previous
                // image.
                UpdatePictureBoxImage(bm);
                graphics.Dispose();            
            }
        }

        private Font CreateFont(float emSize, FontStyle style)
        {
            // All overlay text uses Segoe UI in points.
            return new Font("Segoe UI", emSize, style, GraphicsUnit.Point, ((byte)(0)));
        }

        /// <summary>
        /// Each output channel is 0.3·R + 0.59·G + 0.11·B scaled by intensity; at 0.5 a white pixel
        /// becomes 50% grey. The image fills the full height and is centered horizontally, with
        /// black around it.
        /// </summary>
        private void DrawGrayScaleImage(Graphics g, Image image, float intensity)
        {
            //Convert to grayscale image and set view to 50%
            ColorMatrix cm = new ColorMatrix(new float[][]
                    {
                        new float[] {0.3f * intensity, 0.3f * intensity, 0.3f * intensity,  0, 0},
                        new float[] {0.59f * intensity, 0.59f * intensity, 0.59f * intensity, 0, 0},
                        new float[] {0.11f * intensity, 0.11f * intensity, 0.11f * intensity, 0, 0},
                        new float[] {0, 0, 0, 1, 0},
                        new float[] {0, 0, 0, 0, 1}
                    });

            ImageAttributes attributes = new ImageAttributes();
            attributes.SetColorMatrix(cm);
            
            // imageHeight holds the scaled width: a 1920×1080 image in a 320×240 area gives ratio
            // 1.778, width round(240·1.778) = 427 and xStart = (320 − 427)/2 → −53, so both sides
            // are cropped.
            double ratio = 1.0*image.Width/image.Height;

            var imageHeight = (int)Math.Round(g.VisibleClipBounds.Height * ratio);
            var xStart = (int)((g.VisibleClipBounds.Width - imageHeight)/2.0f);

            var rectangle = new Rectangle(xStart, 0, imageHeight, (int)g.VisibleClipBounds.Height);
            g.FillRectangle(new SolidBrush(Color.Black), g.VisibleClipBounds);
            g.DrawImage(image, rectangle, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);

        }
        /// <summary>
        /// Opens the camera picker centered on this control and, when a camera is chosen, clears
        /// the stored transform and position, reads the camera properties and shows its overview
        /// thumbnail. Returns true only for a confirmed choice.
        /// </summary>
        private bool ShowSelectCameraDialog()
        {
            // Set before the dialog opens, so the next InitDewarp asks for the mount even when the
            // user cancels here.
            showMountDialog = true;
            Assembly assembly = Assembly.GetExecutingAssembly();
            string assemblyName = assembly.GetName().Name;

            ItemPickerForm selectItemForm = new ItemPickerForm();
            selectItemForm.KindFilter = Kind.Camera;
            selectItemForm.AutoAccept = true;
            selectItemForm.Text = PelreTro.Properties.Resources.SelectCamera;
            // The window icon is an embedded resource; when the stream is missing the form keeps
            // its default icon.
            var imageStream = assembly.GetManifestResourceStream(assemblyName + ".Resources.CameraDark_16x16.png");
            if (imageStream != null)
            {
                Bitmap seractivatePicture = new Bitmap(Image.FromStream(imageStream));
                selectItemForm.Icon = Icon.FromHandle(seractivatePicture.GetHicon());
            }

            // Show form centered on this control
            Point p = this.panelMain.PointToScreen(Point.Empty);
            selectItemForm.StartPosition = FormStartPosition.Manual;
            // Centering uses panelMain's screen origin plus half of this control's size minus half
            // of the form's size.
            selectItemForm.Location = new Point((p.X + Size.Width / 2) - (selectItemForm.Width / 2), (p.Y + Size.Height / 2) - (selectItemForm.Height / 2));

            selectItemForm.Init(VideoOS.Platform.Configuration.Instance.GetItems());
            var diagRes = selectItemForm.ShowDialog();
            if (diagRes == DialogResult.OK)
            {
                // A new camera starts without custom transform and without a stored position.
                _viewItemManager.CustomTransform = "";
                dewarpPosition = "";
                _viewItemManager.SelectedCamera = selectItemForm.SelectedItem;
                cameraService.PopulateCameraProperties(_viewItemManager.SelectedCamera);
                Tracker.Instance.TrackEvent("Select camera", "Camera Model", cameraService.ModelName);

                if (useInitSnapshot && snapshotService != null)
                {
                    try
                    {
                        // Empty identifier and true ask for the camera-wide overview thumbnail
                        // rather than this view's thumbnail.
                        var bm = snapshotService.GetThumbnail(_viewItemManager.SelectedCamera.FQID.ObjectId.ToString(), "", true, PelreTro.Properties.Resources.HomePosition);
                        if (bm != null)
                        {
                            // Cut if view is not live --- has to be live view
                            if (WorkSpaceState.Setup == ClientControl.Instance.WorkSpaceState)
                            {
                                ShowSetupText();
                            }
                            else
                            {
                                UpdatePictureBoxImage(bm);
                            }
                        }
                        else
                        {
                            Log.Debug("No snapshot found");
                        }
                    }
                    catch (Exception ex)
                    {
                        Tracker.Instance.TrackException(ex, "Unhandled Exception when loading overview thumbnail");
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Show select mount type dialog
        /// </summary>
        private void ShowSelectMountDialog(bool newCamera)
        {
            // A missing manager or form is only reported; otherwise the dialog opens centered on
            // the control.
            if (_viewItemManager == null || mountTypeForm == null)
            {
                Tracker.Instance.TrackError((_viewItemManager == null ? "_viewItemManager" : "mountTypeForm") + " was null!");
            }
            else
            {
                try
                {
                    mountTypeForm.StartPosition = FormStartPosition.Manual;
                    Point p = this.panelMain.PointToScreen(Point.Empty);
                    mountTypeForm.Location = new Point((p.X + Size.Width / 2) - (mountTypeForm.Width / 2), (p.Y + Size.Height / 2) - (mountTypeForm.Height / 2));
                    // A newly picked camera defaults to ceiling mount; later calls preselect the
                    // stored mount.
                    if (newCamera)
                    {
                        mountTypeForm.SetValue(PelreTro.Properties.Resources.MountType_Ceiling);
                    }
                    else
                    {
                        mountTypeForm.SetValue(_viewItemManager.CameraMount);
                    }

                    mountTypeForm.ShowDialog();

                    if (mountTypeForm.DialogResult == DialogResult.OK)
                    {
                        _viewItemManager.CameraMount = mountTypeForm?.MountType;
                        _transform?.SetCameraMount(_viewItemManager?.CameraMount);
                        // Quad view is not offered for wall mounts, so choosing wall while Quad is
                        // active switches to Normal.
                        if (_viewItemManager.CameraMount.Equals(PelreTro.Properties.Resources.MountType_Wall) && _viewItemManager.CameraView != null && _viewItemManager.CameraView.Equals(PelreTro.Properties.Resources.MenuViewType_Quad))
                        {
                            Set_MenuViewType_Normal();
                        }
                    }
                }
                catch (NullReferenceException ex)
                {
                    string nullObject = (_viewItemManager == null) ? "_viewItemManager" : ((mountTypeForm == null) ? "mountTypeForm" : "Something");
                    Tracker.Instance.TrackError(nullObject + " was null! Error:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Rebuilds the context menu from scratch. Without admin rights or operator control it
        /// holds one disabled entry; a camera without tables and not Fasett gets home, mount and
        /// view items; with Fasett config enabled, one entry per transform table; otherwise home
        /// and calibration items.
        /// </summary>
        private void CreatePopUpMenu()
        {
            _myMenu.Items.Clear();
            _myMenu.ShowCheckMargin = false;
            _myMenu.ShowImageMargin = false;
            // The non-short-circuit & evaluates both flags; the result is the same as with &&.
            if(!VideoDewarpDefinition.isAdmin & !DewarpSettingsManager.GlobalAllowOperatorControl)
            {
                MenuSettingsDisabled.Enabled = false;
                _myMenu.Items.Add(MenuSettingsDisabled);
            }
            else if ((_transforms.Count == 0 && !cameraService.IsFasettCamera()))
            {
                MenuViewType_Quad.Click += MenuViewType_Quad_Click;
                _myMenu.Items.AddRange(new ToolStripItem[] { MenuSetHomePosition, MenuClearHomePosition, new ToolStripSeparator(), MenuMountPosition, MenuViewType, new ToolStripSeparator(), MenuGotoHomePosition });
            }
            else if (isFasettConfigEnabled)
            {
                ToolStripMenuItem defaultCfg = CreateMenuItem("None", null, _viewItemManager.SelectedTransform == "None", null);
                MenuViewTypeFasett.DropDownItems.Clear();
                MenuViewTypeFasett.DropDownItems.Add(defaultCfg);
                foreach (KeyValuePair<string, Tuple<string, string>> keyValue in _transforms)
                {
                    // An entry is checked when its key is the selected transform or when no
                    // transform is selected, so with an empty selection every table entry shows
                    // checked.
                    ToolStripMenuItem menuItem = CreateMenuItem(keyValue.Key, keyValue.Value.Item2, (_viewItemManager.SelectedTransform == keyValue.Key) || _viewItemManager.SelectedTransform == "", keyValue);
                    MenuViewTypeFasett.DropDownItems.Add(menuItem);
                }
                _myMenu.Items.AddRange(new ToolStripItem[] { MenuViewTypeFasett });
            }
            else
            {
                _myMenu.Items.AddRange(new ToolStripItem[] { MenuSetHomePosition, MenuClearHomePosition, new ToolStripSeparator(), MenuViewTypeFasettCalibration, new ToolStripSeparator(), MenuGotoHomePosition });
            }

            _myMenu.Renderer = Telvonex.OptimizerCommon.UI.Util.ThemeToolStripRenderer.Create();
            _myMenu.DefaultDropDownDirection = ToolStripDropDownDirection.Left;
        }

        /// <summary>
        /// Builds a menu entry that opens leftwards; the tag carries the table's key and data pair,
        /// which MenuItem_Click reads to load that table.
        /// </summary>
        private ToolStripMenuItem CreateMenuItem(string text, string toolTipText, bool isChecked, object tag)
        {
            ToolStripMenuItem menuItem = new ToolStripMenuItem
            {
                Text = text,
                DropDownDirection = ToolStripDropDownDirection.Left,
                Checked = isChecked,
                Tag = tag
            };
            if (!string.IsNullOrEmpty(toolTipText))
            {
                menuItem.ToolTipText = toolTipText;
            }
            menuItem.Click += MenuItem_Click;
            return menuItem;
        }

        /// <summary>
        /// Show menu
        /// </summary>
        private void ShowConfigMenu()
        {
            // View type and home entries are only set up for admins, for operator control, or for
            // Fasett cameras; the menu opens in every case.
            if (VideoDewarpDefinition.isAdmin || DewarpSettingsManager.GlobalAllowOperatorControl || cameraService.IsFasettCamera())
            {
                if (_viewItemManager?.CameraView != null)
                {
                    // Home entries work only online and in Normal view or on Fasett cameras, and
                    // they stay disabled while the horizon panel shows calibration.
                    if (!EnvironmentManager.Instance.SmartClientInOfflineMode && (_viewItemManager.CameraView.Equals(PelreTro.Properties.Resources.MenuViewType_Normal) || cameraService.IsFasettCamera()))
                    {
                        MenuSetHomePosition.Enabled = !horizonPanel.Visible;
                        MenuGotoHomePosition.Enabled = (isHomePositionSet && !horizonPanel.Visible);
                        MenuClearHomePosition.Enabled = (isHomePositionSet && !horizonPanel.Visible);
                    }
                    else
                    {
                        MenuGotoHomePosition.Enabled = false;
                        MenuSetHomePosition.Enabled = false;
                        MenuClearHomePosition.Enabled = false;
                    }

                    // Quad is added for every mount except wall and removed for wall mounts.
                    if (!_viewItemManager.CameraMount.Equals(PelreTro.Properties.Resources.MountType_Wall))
                    {
                        MenuViewType?.DropDownItems?.Add(MenuViewType_Quad);
                    }
                    else
                    {
                        MenuViewType?.DropDownItems?.Remove(MenuViewType_Quad);
                    }

                    MenuViewType?.DropDownItems?.AddRange(new ToolStripItem[] { MenuViewType_Normal, MenuViewType_NormalOverview, MenuViewType_Panorama });
                    SetCheckMenueViewType();
                }
            }
            // The menu's right edge lines up with the control's right edge, and its bottom sits 10
            // pixels above the cursor.
            _myMenu?.Show(new Point(panelMain.PointToScreen(Point.Empty).X + Width - _myMenu.Width, (Cursor.Position.Y - _myMenu.Height) - 10));
        }

        /// <summary>
        /// Set checkbox of type menu
        /// </summary>
        private void SetCheckMenueViewType()
        {

            // All four view type entries are cleared, then one is checked: Normal with the
            // overview checkbox set checks NormalOverview, otherwise the entry matching
            // CameraView.
            MenuViewType_Normal.Checked = false;
            MenuViewType_NormalOverview.Checked = false;
            MenuViewType_Quad.Checked = false;
            MenuViewType_Panorama.Checked = false;

            if (_viewItemManager.CameraView.Equals(PelreTro.Properties.Resources.MenuViewType_Normal))
            {
                if (_viewItemManager.CameraViewCheckBox == true)
                {
                    MenuViewType_NormalOverview.Checked = true;
                }
                else
                {
                    MenuViewType_Normal.Checked = true;
                }
            }
            else if (_viewItemManager.CameraView.Equals(PelreTro.Properties.Resources.MenuViewType_Quad))
            {
                MenuViewType_Quad.Checked = true;
            }
            else if (_viewItemManager.CameraView.Equals(PelreTro.Properties.Resources.MenuViewType_Panorama))
            {
                MenuViewType_Panorama.Checked = true;
            }
        }

        /// <summary>
        /// Start calibration
        /// </summary>
        private void MenuViewTypeFasettCalibration_Click(object sender, EventArgs e)
        {
            // One handler serves both the menu entry and the calibration form's save event; the
            // menu text tells which step applies. Exiting clears the home position and saves the
            // position and, for Fasett cameras, the roll and pitch permanently.
            if (_myMenu.Items["Calibrate"].Text.Equals(PelreTro.Properties.Resources.MenuViewTypeFasettCalibration))
            {
                OpenHorizonCalibration();
            }
            else
            {
                CloseHorizonCalibration();
                _transform.IsCalibrationMode(false);
                isHomePositionSet = false;
                SaveDewarpPosition(true, isHomePositionSet);
            }
        }

        /// <summary>
        /// Shows the horizon marker, puts the transform in calibration mode, renames the menu entry
        /// to its exit text and opens the calibration form near the top right of the view.
        /// </summary>
        private void OpenHorizonCalibration()
        {
            horizonPanel.Visible = true;
            _transform.IsCalibrationMode(true);
            _myMenu.Items["Calibrate"].Text = PelreTro.Properties.Resources.ExitHorizonCalibration;

            horizonCalibrationForm = new HorizonCalibration();
            Point p = new Point((panelMain.PointToScreen(Point.Empty).X + Width - horizonCalibrationForm.Width)-30, panelMain.PointToScreen(Point.Empty).Y + 50);
            // The form's save event is wired to the menu handler, so saving in the form leaves
            // calibration the same way the menu does.
            horizonCalibrationForm.SaveEvent += MenuViewTypeFasettCalibration_Click;
            horizonCalibrationForm.ResetEvent += HorizonCalibrationResetEvent;
            horizonCalibrationForm.CalibrationEvent += CalibrationEventHandler;
            horizonCalibrationForm.OnKeyDownEvent += ViewItemUserControlKeyDown;
            horizonCalibrationForm.Show();
            // The position is set after Show, placing the form 30 pixels in from the right edge
            // and 50 pixels below the top.
            horizonCalibrationForm.Location = p;
        }

        private void CloseHorizonCalibration()
        {
            // Safe to call when no calibration is open: it then does nothing, which Close and
            // setup mode rely on.
            if (horizonCalibrationForm != null)
            {
                _myMenu.Items["Calibrate"].Text = PelreTro.Properties.Resources.MenuViewTypeFasettCalibration;
                horizonCalibrationForm.SaveEvent -= MenuViewTypeFasettCalibration_Click;
                horizonCalibrationForm.ResetEvent -= HorizonCalibrationResetEvent;
                horizonCalibrationForm.CalibrationEvent -= CalibrationEventHandler;
                horizonCalibrationForm.OnKeyDownEvent -= ViewItemUserControlKeyDown;
                horizonCalibrationForm.Close();
                horizonCalibrationForm = null;
                horizonPanel.Visible = false;
            }
        }

        /// <summary>
        /// Assign PTZ control with arrow keys
        /// </summary>
        private void ViewItemUserControlPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if ((VideoDewarpDefinition.isAdmin | DewarpSettingsManager.GlobalAllowOperatorControl) && e.KeyCode != Keys.None)
            {
                if(e.KeyCode == Keys.A || e.KeyCode == Keys.D || e.KeyCode == Keys.W || e.KeyCode == Keys.S || e.KeyCode == Keys.Add || e.KeyCode == Keys.Subtract ||
                    e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down )
                {
                    _transform?.SetKeyDown((int)e.KeyCode);
                }

                if (e.Control && e.Shift)
                {
                    if (e.KeyCode == Keys.P)
                    {
                        useInitSnapshot = !useInitSnapshot;
                    }
                    else if (e.KeyCode == Keys.I)
                    {
                        showOutputFramerate = !showOutputFramerate;
                    }
                }
            }
        }

        /// <summary>
        /// This is a low level application event handler. This event must be handled accordingly.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            // After unlocking the Windows session the renderer is rebuilt on the next
            // UpdateRendering, except in compatibility mode.
            if (e.Reason == SessionSwitchReason.SessionUnlock)
            {
                //Restart rendering only if not in compatibilitymode
                  if (!DewarpSettingsManager.GlobalIsCompatibilityMode)
                  {
                    isAMVRestartRequired = true;
                }
            }
        }

        private void MenuViewType_Normal_Click(object sender, EventArgs e)
        {
            Tracker.Instance.TrackEvent("Change View Type", "ViewType", PelreTro.Properties.Resources.MenuViewType_Normal);
            Set_MenuViewType_Normal();
        }

        private void MenuSetHomePosition_Click(object sender, EventArgs e)
        {
            // Marks and saves the current position with the home marker, both in the static cache
            // and on the server, and saves the current thumbnail to disk.
            isHomePositionSet = true;
            MenuClearHomePosition.Enabled = true;
            MenuGotoHomePosition.Enabled = true;

            SaveDewarpPosition(true, true);
            SaveThumbNail();
            Tracker.Instance.TrackEvent("Set Home Position", "Set Home Position", isHomePositionSet.ToString());
        }

        private void MenuGotoHomePosition_Click(object sender, EventArgs e)
        {
            // Home is read from the server settings, not the cache, and the marker is stripped
            // before the transform moves there; with no stored entry an empty position is passed.
            var position = "";
            var settings = followServerSettingsService.Load();
            if (settings.Position.ContainsKey(_viewItemManager.Identifier))
            {
                position = settings.Position[_viewItemManager.Identifier];
            }
            _transform?.SetDewarpPosition(position.Replace(PelreTro.Properties.Resources.HomePosition, ""));
            Tracker.Instance.TrackEvent("Go to Home position", "Go to Home Position", isHomePositionSet.ToString());
        }

        private void MenuClearHomePosition_Click(object sender, EventArgs e)
        {
            // Clearing only changes flags and menu state; the stored position keeps its marker
            // until the next permanent save, such as the one in Close.
            MenuClearHomePosition.Enabled = false;
            MenuGotoHomePosition.Enabled = false;
            isHomePositionSet = false;
            Tracker.Instance.TrackEvent("Clear Home position", "Clear Home Position", isHomePositionSet.ToString());
        }

        /// <summary>
        /// Set view type normal with checkbox disabled
        /// </summary>
        private void Set_MenuViewType_Normal()
        {
            // Normal view without overview: the view item, the transform and the menu checks are
            // updated together.
            _viewItemManager.CameraView = PelreTro.Properties.Resources.MenuViewType_Normal;
            _transform?.SetViewMode(_viewItemManager.CameraView);
            _viewItemManager.CameraViewCheckBox = false;
            _transform?.SetOverviewMode(_viewItemManager.CameraViewCheckBox);
            SetCheckMenueViewType();
        }

        /// <summary>
        /// Set view type normal with checkbox enabled
        /// </summary>
        private void MenuViewType_NormalOverview_Click(object sender, EventArgs e)
        {
            // Normal view with the overview checkbox set, so SetCheckMenueViewType checks the
            // NormalOverview entry.
            Tracker.Instance.TrackEvent("Change View Type", "ViewType", "NormalOverview");
            _viewItemManager.CameraView = PelreTro.Properties.Resources.MenuViewType_Normal;
                      
            _transform?.SetViewMode(_viewItemManager.CameraView);
            _viewItemManager.CameraViewCheckBox = true;
            _transform?.SetOverviewMode(_viewItemManager.CameraViewCheckBox);
            SetCheckMenueViewType();
        }

        private void MenuViewType_Quad_Click(object sender, EventArgs e)
        {
            // Switching to Quad or Panorama first clears the home position through the Clear
            // entry's click.
            MenuClearHomePosition.PerformClick();
            Tracker.Instance.TrackEvent("Change View Type", "ViewType", PelreTro.Properties.Resources.MenuViewType_Quad);
            _viewItemManager.CameraView = PelreTro.Properties.Resources.MenuViewType_Quad;
            _transform?.SetViewMode(_viewItemManager.CameraView);
            SetCheckMenueViewType();
        }

        private void MenuViewType_Panorama_Click(object sender, EventArgs e)
        {
            MenuClearHomePosition.PerformClick();
            Tracker.Instance.TrackEvent("Change View Type", "ViewType", PelreTro.Properties.Resources.MenuViewType_Panorama);
            _viewItemManager.CameraView = PelreTro.Properties.Resources.MenuViewType_Panorama;
            _transform?.SetViewMode(_viewItemManager.CameraView);
            SetCheckMenueViewType();
        }

        private void MenuMountPosition_Click(object sender, EventArgs e)
        {
            ShowSelectMountDialog(false);
        }

        /// <summary>
        /// Get the screen position of the left edge of the control
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        private int GetTopBorderPosition(Control control)
        {
            // Sums the X offsets of the control and each parent until the first Form, then adds
            // the form's desktop X.
            var topPos = control.Location.X;
            Control currentControl = control.Parent;

            while ((currentControl is Form) == false)
            {
                topPos += currentControl.Location.X;
                currentControl = currentControl.Parent;
            }

            topPos += FindForm().DesktopLocation.X;

            return topPos;
        }
        /// <summary>
        /// Called when the view end, stop the the PTZ mode, Remove registred messages.
        /// </summary>
        public override void Close()
        {
            // Calibration closes first and closed is set before the rest, so ModeHandler ignores
            // mode messages arriving during shutdown.
            CloseHorizonCalibration();
            closed = true;
            try
            {
                if (!isHomePositionSet)
                {
                    // Without a home position the last view position is saved permanently so the
                    // next Init restores it.
                    SaveDewarpPosition(true, isHomePositionSet);
                }
                // _stop ends the fetch thread, while closing the sessions below also wakes and
                // ends the live thread.
                _stop = true;
                _stopLive = true;
                _stopPlayback = true;

                lock (openPlaybackSessionLock)
                {
                    if (_bitmapVideoSource != null)
                    {
                        ClosePlaybackSession();
                    }
                }

                lock (openLiveSessionLock)
                {
                    if (_bitmapLiveSource != null)
                    {
                        CloseLiveSession();
                    }
                }
                RemoveApplicationEventListeners();

                if (_transform != null)
                {
                    _transform.OnStreamInfoHandler -= new Transformer.OnStreamInfoDelegate(OnStreamInfo);
                    _transform.OnBeginStreamResetHandler -= new Transformer.OnBeginStreamResetDelegate(OnBeginStreamReset);
                    _transform.OnEndStreamResetHandler -= new Transformer.OnEndStreamResetDelegate(OnEndStreamReset);
                }
                
                foreach (var objRef in _messageRegistrationObjects)
                {
                    EnvironmentManager.Instance.UnRegisterReceiver(objRef);
                }
                _messageRegistrationObjects.Clear();
                // Only the view in the primary window stops the joystick.
                if (currentWindow == Guid.Empty)
                {
                    WelviTor.JoystickStop();
                    WelviTor.JoystickMove -= OnJoystickMove;
                }

                driverCommandService.RemoveSender(this);
                


            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at Close()");
            }
            Log.Debug("Close()");
        }
        
        /// <summary>
        /// Starts the renderer when it is not running and the frame time and camera resolution are
        /// known, then applies the workspace mode if none was applied yet. A rendering failure
        /// returns without applying a mode.
        /// </summary>
        private void StartRendering()
        {
            lock (isAMVRunningLock)
            {
                if (!isAMVRunning)
                {
                    try
                    {
                        if (myAvgTimePerFrame != 0)
                        {
                            int width = (int)cameraService.Resolution.Width;
                            int height = (int)cameraService.Resolution.Height;
                            if (width != 0 && height != 0)
                            {
                                // Output size comes from the last timer tick; the task runs on the
                                // thread pool and is waited for while isAMVRunningLock is held.
                                UpdateRendering(width, height, _newWidth, _newHeight, myAvgTimePerFrame).Wait();
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    // Guid.Empty means no mode was applied since startup or a camera change;
                    // applying it here opens the live or playback session for the current
                    // workspace.
                    if (currentWorkSpace == Guid.Empty)
                    {
                        CallModeHandlerWithCurrentState();
                        ViewItemManagerPropertyChangedEvent(null, null);
                    }
                }
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // More than two seconds without a rendered frame shows the idle icon; the reset
                // makes the next rendered frame count as the first again.
                if (timeSinceLastRenderedFrame.Elapsed.Seconds > 2)
                {
                    BeginInvoke(new Action(() => { picGrey.Visible = true; }));
                    picGrey.BringToFront();
                    timeSinceLastRenderedFrame.Reset();
                }

                // A pending resize triggers at most one rendering start per tick, and only while
                // rendering can start and a camera is chosen; Reset stops the stopwatch until the
                // picture box changes size again.
                if (couldNotStart == false &&
                    closed == false &&
                   _viewItemManager.SelectedCamera != null &&
                    myTimeSinceLastResize.ElapsedMilliseconds > 0)
                {
                    _newWidth = make_even(pictureBox.Width);
                    _newHeight = make_even(pictureBox.Height);
                    Log.Debug("Window with:{0}height:{1}", _newWidth, _newHeight);
                    myTimeSinceLastResize.Reset();
                    StartRendering();
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, "Unhandled Exception in Timer_tick");
            }

        }

        private void CallModeHandlerWithCurrentState()
        { 
            // Popup windows are not in the workspace tree, so their mode follows whether the
            // window shows live video: the built-in live or playback workspace id, with the
            // client's current state.
            if (ClientControl.Instance?.ShownWorkSpace?.FQID?.ObjectId !=null)
            {

                Guid workspaceToUse = ClientControl.Instance.ShownWorkSpace.FQID.ObjectId;
                var workspaceStateToUse = ClientControl.Instance.WorkSpaceState;

                if (currentWindow != Guid.Empty)
                {// We are in a popup, but that popup has no place in workspace tree, so we need to adapt and take the right workspacestate
                    workspaceToUse = WindowHelper.IsLiveWorkSpace(currentWindowItem) ? ClientControl.LiveBuildInWorkSpaceId : ClientControl.PlaybackBuildInWorkSpaceId;

                }
                ModeHandler(workspaceToUse, workspaceStateToUse); 
            }
            else
            {
                Log.Error("ShownWorkSpace is null");
            }
        }
        /// <summary>
        /// play back time changed, set current time that have to be open.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private object PlaybackTimeChangedHandler(Message message, FQID dest, FQID sender)
        {
            // The message carries the playback controller's current time; the fetch loop picks it
            // up within about 10 ms.
            try
            {
                var time = (DateTime)message.Data;
                _nextToFetchTime = time;
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, "Unhandled Exception at PlaybackTimeChangedHandler");
            }
            return null;
        }
        /// <summary>
        /// Handle timeline buttons
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns> 
        private object PlaybackCommandHandler(Message message, FQID dest, FQID sender)
        {
            // Step commands become a pending MyPlayCommand for the fetch thread; play and stop
            // commands only change playbackMode, which ShowBitmap2 and the fetch loop read.
            try
            {
                var data = message.Data as PlaybackCommandData;
                if (data != null)
                {
                    string cmd = data.Command;
                    switch (cmd)
                    {
                        case "Begin":
                            _nextCommand = MyPlayCommand.Start;
                            break;
                        case "End":
                            _nextCommand = MyPlayCommand.End;
                            break;
                        case "Previous":
                            _nextCommand = MyPlayCommand.PrevFrame;
                            break;
                        case "Next":
                            _nextCommand = MyPlayCommand.NextFrame;
                            break;
                        case "PreviousSequence":
                            _nextCommand = MyPlayCommand.PrevSequence;
                            break;
                        case "NextSequence":
                            _nextCommand = MyPlayCommand.NextSequence;
                            break;
                        case "Play":
                        case "PlayForward":
                            playbackMode = "Forward";
                            // handled by loop
                            break;
                        case "PlayReverse":
                            playbackMode = "Reverse";
                            break;
                        case "PlayStop":
                            playbackMode = "Stop";
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at PlaybackCommandHandler");
            }
            return null;
        }

        private object ShownWorkSpaceChangedHandler(Message message, FQID destination, FQID sender)
        {
            try
            {
                if (message?.Data != null)
                {
                    // A workspace change keeps the last known state.
                    SendModeIfCurrentWindow(((Item)message.Data).FQID.ObjectId, currentWorkSpaceState, sender);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at ShownWorkSpaceChangedHandler");
            }
            return null;
        }

        private object WorkSpaceStateChangedIndicationHandler(Message message, FQID destination, FQID sender)
        {
            try
            {
                if (message != null)
                {
                    // A state change keeps the last known workspace.
                    SendModeIfCurrentWindow(currentWorkSpace, (WorkSpaceState)message.Data, sender);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at ApplicationModeChangedMessage");
            }
            return null;
        }

        private object SelectedViewChangedIndicationHandler(Message message, FQID destination, FQID sender)
        {
            // A null sender means the primary window; the id decides which view gets joystick
            // input.
            if (sender != null)
            {
                activeWindow = sender.ObjectId;
            }
            else
            {
                activeWindow = Guid.Empty;
            }
            Log.Debug("activeWindow:{0}, currentWindow:{1}, selected:{2}, primary:{3} ", activeWindow.ToString(), currentWindow.ToString(), Selected, primaryDisplayWindow);
            return null;
        }

        private void SendModeIfCurrentWindow(Guid workSpace, WorkSpaceState workSpaceState, FQID sender)
        {
            // Mode messages are applied only by views in the sending window, or, when there is no
            // sender, by views in the primary window.
            if (currentWindow == sender?.ObjectId || (currentWindow == Guid.Empty && sender == null))
            {
                ModeHandler(workSpace, workSpaceState);
            }
        }

        private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID source)
        {
            // Set same mode again to update enabled buttons
            Selected = Selected;
            return null;
        }

        private void ModeHandler(Guid newMode, WorkSpaceState newState)
        {
            // Repeated notifications for the same workspace and state are ignored, so sessions are
            // not reopened needlessly.
            if (closed)
            { return; }
            if (currentWorkSpace == newMode && currentWorkSpaceState == newState)
            { return; }
            currentWorkSpace = newMode;
            currentWorkSpaceState = newState;

            Log.Debug("shownWorkSpace={0}, workSpaceState={1}, newMode={2}", newMode, currentWorkSpaceState, newMode);

            // Both sessions close before the new mode opens one; a workspace other than the
            // built-in live and playback ones leaves both closed.
            lock (openPlaybackSessionLock)
            {
                if (_bitmapVideoSource != null)
                {
                    ClosePlaybackSession();
                }
            }

            lock (openLiveSessionLock)
            {
                if (_bitmapLiveSource != null)
                {
                    CloseLiveSession();
                }
            }
            playbackMode = "Stop";
            if (currentWorkSpace == ClientControl.LiveBuildInWorkSpaceId)
            {
                if (currentWorkSpaceState == WorkSpaceState.Normal) 
                {
                    // The stored snapshot is shown until the first frame renders.
                    if (snapshotService.GetBitmap() != null)
                    {
                        UpdatePictureBoxImage(snapshotService.GetBitmap());
                    }
                    Tracker.Instance.SetProperty("Workspace", "Live view");
                    lock (openLiveSessionLock)
                    {
                        OpenLiveSession();
                    }
                }
                else if (currentWorkSpaceState == WorkSpaceState.Setup)
                {
                    // Close horizon panel in setup mode
                    CloseHorizonCalibration();
                    ShowSetupText();
                }
            }
            else if (currentWorkSpace == ClientControl.PlaybackBuildInWorkSpaceId)
            {
                if (currentWorkSpaceState == WorkSpaceState.Normal)
                {
                    if (snapshotService.GetBitmap() != null)
                    {
                        UpdatePictureBoxImage(snapshotService.GetBitmap());
                    }
                    Tracker.Instance.SetProperty("Workspace", "Playback");
                    playbackMode = "Stop";
                    OpenPlaybackSession();
                }
                else if (currentWorkSpaceState == WorkSpaceState.Setup)
                {
                    ShowSetupText();
                }
            }
        }

        private void OpenPlaybackSession()
        {
            // Opens recorded video for the selected camera: a new playback source is initialized
            // at the picture box size and parked in _bitmapVideoSourceNext for the fetch thread,
            // and the first request is set to the last shown time or now.
            if (_viewItemManager.SelectedCamera != null)
            {
                _selectedItem = Configuration.Instance.GetItem(_viewItemManager.SelectedCamera.FQID);

                if (_selectedItem != null)
                {
                    myPreviousBeginTime = 0;
                    FPSNotAvailable = false;
                    if (myFrameRate > 0)
                    {
                        Log.Info("Framerate:{0}", myFrameRate);
                        myAvgTimePerFrame = (long)((double)10000000 / cameraService.Framerate);
                    }
                    labelName.Text = _selectedItem.Name;
                    lock (_bitmapVideoSourceNextLock)
                    {
                        _bitmapVideoSourceNext = new BitmapVideoSource(_selectedItem);
                        try
                        {
                            // Connection and platform errors during Init show a message, but the
                            // source is still handed to the fetch thread, which initializes it
                            // again when it takes it over.
                            _bitmapVideoSourceNext.Init(pictureBox.Width, pictureBox.Height, isYV12 ? BitmapFormat.YV12 : BitmapFormat.BGR32);
                        }
                        catch (CommunicationMIPException exception)
                        {
                            Tracker.Instance.TrackEvent("Error Communication MIP: " + exception.Message);
                            string text = string.Format(PelreTro.Properties.Resources.ErrorCommunicationMIP, cameraService.ModelName);
                            ShowText(PelreTro.Properties.Resources.DewarpNiceName, text);
                        }
                        catch (MIPException exception)
                        {
                            Tracker.Instance.TrackEvent("Error MIPException: " + exception.Message);
                            string text = string.Format(PelreTro.Properties.Resources.ErrorMIPException, cameraService.ModelName);
                            ShowText(PelreTro.Properties.Resources.DewarpNiceName, text);
                        }
                        // Width and height zero with kept aspect ratio; the fetch thread
                        // re-initializes with these values and later applies the picture box size
                        // when _setResolution is set.
                        _bitmapVideoSourceNext.Width = 0;
                        _bitmapVideoSourceNext.Height = 0;
                        _bitmapVideoSourceNext.SetKeepAspectRatio(true, true);
                    }

                    if (_currentShownTime != DateTime.MinValue)
                    {
                        _nextToFetchTime = _currentShownTime;
                    }
                    else
                    {
                        _nextToFetchTime = DateTime.UtcNow;
                    }
                    _stopPlayback = false;
                }
            }

            removeBackground = true;
            timer.Start();
        }

        private void ClosePlaybackSession()
        {
            // The playback icon is hidden on the UI thread; timer ticks stop until a session opens
            // again.
            BeginInvoke(new Action(() => { picYellow.Visible = false; }));
            timer.Stop();
            
            // Without a home position, the thumbnail and the current position (non-permanent) are
            // saved before the renderer stops.
            if (!isHomePositionSet)
            {
                SaveThumbNail(true);
            }

            if (!isHomePositionSet)
            {
                SaveDewarpPosition(false, isHomePositionSet);
            }

            _stopPlayback = true;
            previousGlobalShowOverlay = false;
            lock (isAMVRunningLock)
            {
                // The renderer stops and the frame time is cleared under isAMVRunningLock, so a
                // waiting render sees the stopped state.
                StopAMV();
                isAMVRunning = false;
                myAvgTimePerFrame = 0;
            }
            transformInited = false;
        }

        private void OpenLiveSession()
        {
            // Clearing the first receive time makes the first frame of this session restart clock
            // calibration.
            myFirstReceiveTimeUTCNow = DateTime.MinValue;
            if (_viewItemManager.SelectedCamera != null)
            {
                _stopLive = false;
                // Only one live thread runs; a still running thread keeps serving the new source.
                if (liveViewThread == null)
                {
                    liveViewThread = new Thread(LiveViewThread);
                    liveViewThread.Start();
                }
                else
                {
                    Log.Info("LiveViewThread already created.");
                }
                _selectedItem = VideoOS.Platform.Configuration.Instance.GetItem(_viewItemManager.SelectedCamera.FQID);
                if (_selectedItem != null)
                {
                    myPreviousBeginTime = 0;
                    FPSNotAvailable = false;
                    if (myFrameRate > 0)
                    {
                        Log.Info("Framerate:{0}", myFrameRate);
                        myAvgTimePerFrame = (long)((double)10000000 / cameraService.Framerate);
                    }

                    // Frames arrive as bitmaps in the chosen format with aspect ratio kept; the
                    // two events feed the frame queue and the status icons.
                    _bitmapLiveSource = new BitmapLiveSource(_selectedItem, isYV12 ? BitmapFormat.YV12 : BitmapFormat.BGR32);
                    _bitmapLiveSource.LiveContentEvent += new EventHandler(BitmapLiveSourceLiveContentEvent);
                    _bitmapLiveSource.LiveStatusEvent += new EventHandler(BitmapLiveStatusEvent);

                    _bitmapLiveSource.Width = 0;
                    _bitmapLiveSource.Height = 0;
                    _bitmapLiveSource.SetKeepAspectRatio(true, true);

                    _bitmapLiveSource.Init();
                    _bitmapLiveSource.LiveModeStart = true;
                    // The on-screen controls of this view item wait for this message to query the camera.
                    EnvironmentManager.Instance.SendMessage(new Message(OptimizerMessages.DewarpLiveStarted, _viewItemManager.SelectedCamera.FQID) { RelatedFQID = _viewItemManager.FQID });
                    try
                    {
                        SetSingleFrameQueue();
                    }
                    catch (Exception)
                    {
                        Log.Error("Could not set single frame que.");
                    }
                }
            }
            else
            {
                currentWorkSpace = Guid.Empty;
            }

            removeBackground = true;
            timer.Start();

            // Reset tracking flags
            hasTrackedOnce = false;
        }

        /// <summary>
        /// Sets the live source's SingleFrameQueue to false; OpenLiveSession logs and ignores any
        /// failure.
        /// </summary>
        private void SetSingleFrameQueue()
        {
            _bitmapLiveSource.SingleFrameQueue = false;
            
        }
        private void CloseLiveSession()
        {
            // Status icons are hidden on the UI thread; timer ticks stop until a session opens
            // again.
            BeginInvoke(new Action(() => { picLive.Visible = false; picRec.Visible = false; picMotionDetected.Visible = false; }));
            timer.Stop();
            // The thumbnail is saved when there is no home position, or when the view stands
            // exactly at the stored home position with the marker removed.
            if (!isHomePositionSet || (isHomePositionSet && _transform != null && VideoDewarpDefinition.DewarpPosition.ContainsKey(_viewItemManager.Identifier) && _transform.GetPosition().Equals(VideoDewarpDefinition.DewarpPosition[_viewItemManager.Identifier].Replace(PelreTro.Properties.Resources.HomePosition, ""))))
            {
                SaveThumbNail(true);
            }

            if (!isHomePositionSet)
            {
                SaveDewarpPosition(false, isHomePositionSet);
            }

            _stopLive = true;
            previousGlobalShowOverlay = false;
            // Setting _stopLive and signalling makes a waiting LiveViewThread wake and leave its
            // loop.
            waitForFrame.Set();
            lock(queLock)
            {
                queue.Clear();
            }
            lock (isAMVRunningLock)
            {
                if (isAMVRunning)
                {
                    StopAMV();
                }
                isAMVRunning = false;
            }

            myAvgTimePerFrame = 0;
            myFirstReceiveTimeUTCNow = DateTime.MinValue;
            viewerRestarted = false;

            // Live clock calibration starts over for the next session.
            timeOffset = long.MaxValue;
            totalTimeOffsetDev = 0;
            timestampAdjustTimer.Reset();

            if (_bitmapLiveSource != null)
            {
                // Handlers are removed before Close so no late frames or status changes reach this
                // control.
                _bitmapLiveSource.LiveContentEvent -= new EventHandler(BitmapLiveSourceLiveContentEvent);
                _bitmapLiveSource.LiveStatusEvent -= new EventHandler(BitmapLiveStatusEvent);
                _bitmapLiveSource.LiveModeStart = false;
                _bitmapLiveSource.Close();
                _bitmapLiveSource = null;
            }
            transformInited = false;

            // Reset tracking flags
            hasTrackedOnce = false;
        }

        /// <summary>
        /// Thread to get video sample
        /// </summary>
        private void BitmapFetchThread()
        {
            // Playback worker: each pass picks up a new source, applies resizes, executes one
            // pending step command when selected, fetches the frame at the requested time, and
            // resends the current frame after a stop or a renderer reset, then sleeps 10 ms.
            // Errors show a message and wait three seconds.
            bool mustWait = false;
            try
            {
                while (!_stop)
                {
                    try
                    {
                        // A stopped playback session closes the source here, on this thread, and
                        // drops pending requests.
                        if (_stopPlayback)
                        {
                            if (_bitmapVideoSource != null)
                                _bitmapVideoSource.Close();
                            _bitmapVideoSource = null;
                            _nextCommand = MyPlayCommand.None;
                            _nextToFetchTime = DateTime.MinValue;
                        }


                        if (_bitmapVideoSourceNext != null)
                        {
                            // The swap happens under the lock shared with OpenPlaybackSession, so
                            // a source created there is never lost between the check and the swap.
                            lock (_bitmapVideoSourceNextLock)
                            {
                                // Dispose to close netconnection
                                if (_bitmapVideoSource != null)
                                    _bitmapVideoSource.Close();
                                _bitmapVideoSource = _bitmapVideoSourceNext;
                                _bitmapVideoSourceNext = null;
                            }
                            _bitmapVideoSource?.Init(_bitmapVideoSource.Width, _bitmapVideoSource.Height, isYV12 ? BitmapFormat.YV12 : BitmapFormat.BGR32);
                            mustWait = false;
                        }

                        if (_bitmapVideoSource != null && _setResolution)
                        {
                            _bitmapVideoSource.Width = _newWidth;
                            _bitmapVideoSource.Height = _newHeight;
                            _bitmapVideoSource.SetWidthHeight();
                            _setResolution = false;
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors put the source back into the Next slot, so the next pass
                        // initializes it again after the three-second wait.
                        if (e is CommunicationMIPException)
                        {
                            string text = string.Format(PelreTro.Properties.Resources.ConnectionLost, cameraService.ModelName);
                            ShowText(PelreTro.Properties.Resources.DewarpNiceName, text);
                        }
                        else
                        {
                            string text = string.Format(PelreTro.Properties.Resources.UnexpectedError, cameraService.ModelName, e.ToString());
                            ShowText(PelreTro.Properties.Resources.DewarpNiceName, text);
                        }
                        mustWait = true;
                        _bitmapVideoSourceNext = _bitmapVideoSource;
                        _bitmapVideoSource = null;
                        _nextCommand = MyPlayCommand.None;
                        _nextToFetchTime = DateTime.MinValue;
                    }

                    if (mustWait == true)
                    {
                        Thread.Sleep(3000);
                    }
                    else
                    {
                        // Step commands run only in the selected view and never while a frame is
                        // still being rendered.
                        if (Selected && _nextCommand != MyPlayCommand.None && _bitmapVideoSource != null && !_requestInProgress)
                        {
                            try
                            {
                                BitmapData bitmapData = null;
                                switch (_nextCommand)
                                {
                                    case MyPlayCommand.Start:
                                        bitmapData = _bitmapVideoSource.GetBegin();
                                        break;
                                    case MyPlayCommand.End:
                                        bitmapData = _bitmapVideoSource.GetEnd();
                                        break;
                                    case MyPlayCommand.PrevSequence:
                                        bitmapData = _bitmapVideoSource.GetPreviousSequence();
                                        break;
                                    case MyPlayCommand.NextSequence:
                                        bitmapData = _bitmapVideoSource.GetNextSequence();
                                        break;
                                    case MyPlayCommand.PrevFrame:
                                        bitmapData = _bitmapVideoSource.GetPrevious();
                                        break;
                                    case MyPlayCommand.NextFrame:
                                        bitmapData = _bitmapVideoSource.GetNext() as BitmapData;
                                        break;
                                }

                                if (bitmapData != null)
                                {
                                    ShowBitmap(bitmapData);
                                    // Each stepped frame posts a Goto with its time, so the
                                    // client's timeline moves to the shown frame.
                                    EnvironmentManager.Instance.PostMessage(new VideoOS.Platform.Messaging.Message("SmartClient.PlaybackCommand", new PlaybackCommandData() { Command = "Goto", DateTime = bitmapData.DateTime }));
                                    bitmapData.Dispose();
                                }
                            }
                            catch (Exception e)
                            {
                                if (e is CommunicationMIPException)
                                {
                                    string text = string.Format(PelreTro.Properties.Resources.ConnectionLost, cameraService.ModelName);
                                    ShowText(PelreTro.Properties.Resources.DewarpNiceName, text);
                                }
                                else
                                {
                                    string text = string.Format("{0}\n{1}", cameraService.ModelName, e.Message);
                                    ShowText(PelreTro.Properties.Resources.DewarpNiceName, text);
                                }
                                mustWait = true;
                                _bitmapVideoSourceNext = _bitmapVideoSource;
                                _bitmapVideoSource = null;
                                Thread.Sleep(3000);
                                continue;

                            }
                            _nextCommand = MyPlayCommand.None;
                        }
                        if (_nextToFetchTime != DateTime.MinValue)
                        {
                            // A request is fetched when it differs from the shown time or a
                            // redisplay is forced.
                            if (_nextToFetchTime != _currentShownTime || _redisplay == true)
                            {
                                if (_bitmapVideoSource != null && !_requestInProgress)
                                {
                                    DateTime bufferDateTime = _nextToFetchTime;
                                    // Requests are turned into UTC before the source is queried.
                                    DateTime fetchDateTime = bufferDateTime.Kind == DateTimeKind.Local ? bufferDateTime.ToUniversalTime() : bufferDateTime;
                                    // True when the request lies strictly inside the shown frame's
                                    // interval, or when no frame was shown yet; in that case
                                    // nothing is fetched unless _redisplay is set.
                                    bool showText = (_currentTimeInformation != null) ? (_currentTimeInformation.NextTime > fetchDateTime && _currentTimeInformation.PreviousTime < fetchDateTime) : true;
                                    _nextToFetchTime = DateTime.MinValue;
                                    if (showText == false)
                                    {
                                        // The playback icon appears on the first fetch after the
                                        // view was idle.
                                        if (timeSinceLastRenderedFrame.Elapsed.Milliseconds == 0)
                                        {
                                            BeginInvoke(new Action(() => { picYellow.Visible = true;
                                                picGrey.SendToBack();
                                                    }));
                                            timeSinceLastRenderedFrame.Restart();
                                        }
                                    }
                                    if (showText == false || _redisplay == true)
                                    {
                                        try
                                        {
                                            if (playbackMode == "Stop")
                                            {
                                                // When stopped, the source is positioned in reverse
                                                // direction before the at-or-before lookup.
                                                _bitmapVideoSource.GoTo(fetchDateTime, "Reverse");
                                            }
                                            BitmapData bitmapData = _bitmapVideoSource.GetAtOrBefore(fetchDateTime) as BitmapData;

                                            if (bitmapData != null)
                                            {
                                                //this is required for backwards and normal playback !!
                                                if (bitmapData.IsPreviousAvailable == false)
                                                {
                                                    //it seems that we have to handle this exception, the packet could sometimes be the first sample
                                                    if (fetchDateTime - TimeSpan.FromMilliseconds(10) < bitmapData.DateTime)
                                                    { //this is required for backwards playback !!
                                                        // Example: a request 5 ms after a frame that has no
                                                        // predecessor gives request − 10 ms, 5 ms before the
                                                        // frame, as its previous time; a frame older than
                                                        // that keeps its own time as the previous one.
                                                        bitmapData.PreviousDateTime = fetchDateTime - TimeSpan.FromMilliseconds(10);
                                                    }
                                                    else
                                                    {
                                                        bitmapData.PreviousDateTime = bitmapData.DateTime;
                                                    }

                                                }

                                                ShowBitmap(bitmapData);
                                                bitmapData.Dispose();
                                            }
                                            else if (_currentTimeInformation == null)
                                            {
                                                // "No recordings" text appears only when nothing was
                                                // ever shown in this session.
                                                string text = string.Format(PelreTro.Properties.Resources.NoRecordingsAvailable, cameraService.ModelName);
                                                ShowText(PelreTro.Properties.Resources.DewarpNiceName, text);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            if (e is CommunicationMIPException)
                                            {
                                                string text = string.Format(PelreTro.Properties.Resources.ConnectionLost, cameraService.ModelName);
                                                ShowText(PelreTro.Properties.Resources.DewarpNiceName, text);
                                            }
                                            else
                                            {
                                                string text = string.Format("{0}\n{1}", cameraService.ModelName, e.Message);
                                                ShowText(PelreTro.Properties.Resources.DewarpNiceName, text);
                                            }
                                            Thread.Sleep(3000);
                                            mustWait = true;
                                            _bitmapVideoSourceNext = _bitmapVideoSource;
                                            _bitmapVideoSource = null;
                                        }

                                    }
                                }
                            }
                        }

                        // Send new frame at mode change to stop
                        if (!_stopPlayback && (playbackMode == "Stop"))
                        {
                            // In stopped mode the current frame is rendered once more after
                            // leaving forward or reverse play, or after a renderer reset, because
                            // the renderer's picture is not kept across those changes.
                            if ((myPreviousPlaybackMode != "Stop") || amvActiveCalledWithoutStart)
                            {
                                if (_bitmapVideoSource != null && _currentShownTime != DateTime.MinValue)
                                {
                                    BitmapData bitmapData = _bitmapVideoSource.GetAtOrBefore(_currentShownTime.ToUniversalTime()) as BitmapData;
                                    if (bitmapData != null)
                                    {
                                        if (bitmapData.IsPreviousAvailable == false)
                                        {
                                            //it seems that we have to handle this exception, the packet could sometimes be the first sample
                                            bitmapData.PreviousDateTime = bitmapData.DateTime.AddMilliseconds(0);
                                            bitmapData.DateTime = bitmapData.DateTime.AddMilliseconds(0);
                                            bitmapData.NextDateTime = bitmapData.NextDateTime.AddMilliseconds(0);
                                        }
                                        Log.Debug("Send extra frame! " + bitmapData.DateTime.ToLocalTime().ToString("HH.mm.ss.fff") + "," + $" Mode={playbackMode} ActiveCalled:{amvActiveCalledWithoutStart}");
                                        
                                        amvActiveCalledWithoutStart = false;
                                        // _redisplay lets this same-time frame pass both the
                                        // duplicate check in ShowBitmap and the time check in
                                        // ShowBitmap2.
                                        _redisplay = true;
                                        
                                        ShowBitmap(bitmapData);
                                        bitmapData.Dispose();
                                    }
                                }
                            }
                        }
                        Thread.Sleep(10);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at BitmapFetchThread");
                EnvironmentManager.Instance.ExceptionHandler("BitmapFetchThread", ex);
            }

            // On exit the source is closed here, and _fetchThread is cleared so InitTransform
            // could start a new thread.
            if (_bitmapVideoSource != null)
            {
                _bitmapVideoSource.Close();
                _bitmapVideoSource = null;
            }
            _fetchThread = null;
        }

        private void ShowBitmap(BitmapData bitmapData)
        {
            // Entry for every fetched playback frame: it drops frames inside the last shown
            // interval, records the frame's times, reports them to the client when selected, and
            // marks a request in progress before rendering.
            if (bitmapData == null)
            {
                Tracker.Instance.TrackError("bitmapData == null");
                return;
            }
            if (_viewItemManager == null)
            {
                Tracker.Instance.TrackError("_viewItemManager == null");
                return;
            }

            // A frame inside (PreviousTime, NextTime) of the last shown frame is the same picture;
            // the client still gets the current time information, but nothing is rendered.
            if (_redisplay == false && _currentTimeInformation != null && _currentTimeInformation.PreviousTime < bitmapData.DateTime && _currentTimeInformation.NextTime > bitmapData.DateTime)
            {
                Log.Debug("----> Duplicate bitmap at " + bitmapData.DateTime.ToString());

                if (Selected)
                {
                    EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message("SmartClient.PlaybackDeviceInformation", _currentTimeInformation), null, _viewItemManager.FQID);
                }
                return;
            }

            // The request becomes the frame's own time, so after rendering the fetch loop sees
            // request equal to shown time and does not fetch again.
            _nextToFetchTime = bitmapData.DateTime;

            _currentTimeInformation = new PlaybackTimeInformationData()
            {
                Item = _selectedItem.FQID,
                CurrentTime = bitmapData.DateTime,
                NextTime = bitmapData.NextDateTime,
                PreviousTime = bitmapData.PreviousDateTime
            };

            if (Selected)
            {
                EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message("SmartClient.PlaybackDeviceInformation", _currentTimeInformation), null, _viewItemManager.FQID);
            }

            _requestInProgress = true;
            ShowBitmap2(bitmapData);
        }

        private Task UpdateRendering(int theInputWidth, int theInputHeight, int theOutputWidth, int theOutputHeight, long theAvgTimePerFrame)
        {
            // Runs on the thread pool and is always waited for by its callers. It rebuilds the
            // renderer when it is not running, when input or output size or frame time changed,
            // when a restart was flagged, or when the mount changed; otherwise it does nothing.
            return Task.Run(delegate ()
            {
                if (isAMVRunning == false ||
                (myPreviousInputWidth != theInputWidth ||
                myPreviousInputHeight != theInputHeight ||
                myPreviousOutputHeight != theOutputHeight ||
                theOutputWidth != myPreviousOutputWidth ||
                theAvgTimePerFrame != myAvgTimePerFrame ||
                isAMVRestartRequired || previousCameraMount != _viewItemManager?.CameraMount))
                {
                    isAMVRestartRequired = false;
                    previousGlobalShowOverlay = false;
                    string lastPosition = "";
                    double calRoll = 0;
                    double calPitch = 0;

                    // Fasett cameras restore their stored roll and pitch; without stored values
                    // the first start flags that calibration should open.
                    if (cameraService.IsFasettCamera())
                    {
                        var settings = followServerSettingsService.Load();
                        if (settings.CustomTransformRollPitch.ContainsKey(_viewItemManager.SelectedCamera.FQID.ObjectId))
                        {
                            calRoll = settings.CustomTransformRollPitch[_viewItemManager.SelectedCamera.FQID.ObjectId].X;
                            calPitch = settings.CustomTransformRollPitch[_viewItemManager.SelectedCamera.FQID.ObjectId].Y;
                        }
                        else
                        {
                            customTransformInitialCalibration = true;
                        }
                    }
                  
                    // A running renderer gives its current position, so a rebuild keeps the view
                    // direction; otherwise the stored position is used without the home marker.
                    if (isAMVRunning)
                    {
                        lastPosition = _transform?.GetPosition();
                        StopAMV();
                    }
                    else
                    {
                        lastPosition = dewarpPosition.Replace(PelreTro.Properties.Resources.HomePosition, "");
                    }

                    myFrameRate = cameraService.Framerate;
                    if (myFrameRate > 0)
                    {
                        Log.Info("Framerate:{0}", myFrameRate);
                        myAvgTimePerFrame = (long)((double)10000000 / myFrameRate);
                        // Rates that divide 25 but not 30 render at 25 fps: 25 fps gives 25 % 25 =
                        // 0 and 30 % 25 = 5, as does 12.5 fps, while 5 fps divides both and is
                        // left alone.
                        if (25 % myFrameRate == 0 && (30 % myFrameRate != 0))
                        {
                            _transform?.SetOutputFramerate(25); //Renders the image at 25 fps instead of the incorrect 30 for some 30fps and 25fps cameras.
                        }
                    }

                    bool selHwAcc = true;
                    _transform?.InitTransform(theInputWidth, theInputHeight, theOutputWidth, theOutputHeight, _viewItemManager.CameraMount, _viewItemManager.CameraView, _viewItemManager.CameraViewCheckBox,
                        lastPosition, out selHwAcc, calRoll, calPitch);
                    // Hardware acceleration is tracked only when it differs from the previous
                    // initialization; the static flag is shared by all views.
                    if (selHwAcc != VideoDewarpDefinition.isHwAccActive)
                    {
                        Tracker.Instance.TrackEvent("Hardware Acceleration Active", "Hardware Acceleration", selHwAcc.ToString());
                    }
                    VideoDewarpDefinition.isHwAccActive = selHwAcc;
                    Log.Info("Dewarped video resolution:{0}x{1} Input: {2}x{3} ", theOutputWidth, theOutputHeight, theInputWidth, theInputHeight);

                    myPreviousInputWidth = theInputWidth;
                    myPreviousInputHeight = theInputHeight;
                    myFirstReceiveTimeUTCNow = DateTime.MinValue;
                    myAvgTimePerFrame = theAvgTimePerFrame;
                    previousCameraMount = _viewItemManager.CameraMount;

                    // A failed renderer initialization sets couldNotStart, which stops the timer
                    // from retrying, shows an error in the view and rethrows to the waiting
                    // caller.
                    try
                    {
                        InitAMV(theInputWidth, theInputHeight);
                    }
                    catch (Exception e)
                    {
                        couldNotStart = true;
                        ShowRenderingFailedError(e);
                        Tracker.Instance.TrackEvent("AMV Init Failed!", "Error", e.Message);
                        throw e;
                    }

                    // viewerRestarted tells LiveViewThread that this frame started the renderer
                    // and must be dropped.
                    viewerRestarted = true;
                    StartAMV(theOutputWidth, theOutputHeight);

                    // The video position is set only when the output size actually changed, and
                    // the new size is cached.
                    if ((myPreviousOutputWidth != theOutputWidth ||
                        myPreviousOutputHeight != theOutputHeight))
                    {
                        myPreviousOutputWidth = theOutputWidth;
                        myPreviousOutputHeight = theOutputHeight;

                        _transform?.SetVideoPosition(theOutputWidth, theOutputHeight);
                        Log.Debug("SetVideoPosition:{0}x{1}", theOutputWidth, theOutputHeight);

                    }
                    transformInited = true;

                    if (cameraService.IsFasettCamera())
                    {
                        var settings = followServerSettingsService.Load();
                        if (customTransformInitialCalibration && settings.CustomTransformRollPitch.ContainsKey(_viewItemManager.SelectedCamera.FQID.ObjectId))
                        {
                            // The calibration form must be created on the UI thread, so it is
                            // queued with BeginInvoke from this pool thread.
                            BeginInvoke(new Action(() =>
                            {
                                OpenHorizonCalibration();
                            }));
                            customTransformInitialCalibration = false;
                        }
                    }
                }

            });
        }

        /// <summary>
        /// Outside compatibility mode the text suggests that mode; in it, the exception message is
        /// shown.
        /// </summary>
        private void ShowRenderingFailedError(Exception ex)
        {
            string errorMessage;
            if (!DewarpSettingsManager.GlobalIsCompatibilityMode)
            {
                errorMessage = PelreTro.Properties.Resources.RenderingFailedTryCompatibilityMode;
            }
            else
            {
                errorMessage = string.Format(PelreTro.Properties.Resources.CouldNotStartRendering, ex?.Message);
            }
            ShowText(PelreTro.Properties.Resources.DewarpError, errorMessage);
        }

        /// <summary>
        /// Starts the renderer and, when a size is given, sets its video position. Exceptions with
        /// the HResult commented below get one retry after one second; any failure left marks
        /// couldNotStart, shows an error and rethrows.
        /// </summary>
        private void StartAMV(int theOutputWidth = 0, int theOutputHeight = 0)
        {
            try
            {
                _transform?.StartAMV();
                if (theOutputWidth !=0)
                {
                    _transform?.SetVideoPosition(theOutputWidth, theOutputHeight);
                }
            }
            catch (Exception e)
            {
                try
                {
                    if (e.HResult == -2147467259) // Camera not ready
                    {
                        Thread.Sleep(1000);
                        _transform?.StartAMV();
                        if (theOutputWidth != 0)
                        {
                            _transform?.SetVideoPosition(theOutputWidth, theOutputHeight);
                        }
                        Log.Info("AMV started on second try");
                     }
                    else
                    {
                        // Other errors are thrown into the catch below, so they mark couldNotStart
                        // in the same way.
                        throw e;
                    }
                }
                catch(Exception retryEx)
                {
                    couldNotStart = true;
                    ShowRenderingFailedError(retryEx);
                    Tracker.Instance.TrackError("AMV Start Failed!", e, "AMV Start Failed!");
                    throw e;
                }
            }
        }

        private void StopAMV()
        {
            try
            {
                // Errors are swallowed; only those with an HResult other than the one checked
                // below are tracked.
                _transform?.StopAMV();
            }
            catch (Exception e)
            {
                if (e.HResult != -2147467259) //not "no video" error
                {
                    Tracker.Instance.TrackEvent("Unhandled Exception at AMV.Stop()", "Error", e.Message);
                }
            }

        }

        /// <summary>
        /// Prepare input parameters to AMV render video sample format call.
        /// </summary>
        /// <param name="bitmapData"></param>
        /// <returns></returns>
        private void ShowBitmap2(BitmapData bitmapData)
        {
            // Renders one playback frame. It derives the frame time when unknown, rebuilds or
            // restarts the renderer as needed, marks gaps as new segments, and sends the planes
            // either with real timestamps or shifted one day ahead. _requestInProgress is cleared
            // on the exits below.
            if (_stopPlayback) // User closes the view so don't do any more renderings
            {
                return;
            }
            if (bitmapData.DateTime != _currentShownTime || _redisplay)
            {
                _redisplay = false;
                if (_newWidth != 0 && _newHeight != 0)
                {
                    lock (myLock)
                    {

                        int inputWidth = bitmapData.GetPlaneWidth(0);
                        int inputHeight = bitmapData.GetPlaneHeight(0);
                        int planeStride0 = bitmapData.GetPlaneStride(0);
                        // The output size is re-read from the picture box for each frame, so
                        // resizes apply to the next render.
                        _newWidth = make_even(pictureBox.Width);
                        _newHeight = make_even(pictureBox.Height);
                        int outputWidth = _newWidth;
                        int outputHeight = _newHeight;

                        long timePerFrame = myAvgTimePerFrame;
                        // Without a known frame rate the gap to the next frame is used, or the gap
                        // to the previous frame if it is at least 1 ms shorter: next 400 000 and
                        // previous 330 000 ticks gives 330 000 + 10 000 < 400 000, so 330 000.
                        if (myAvgTimePerFrame == 0 || FPSNotAvailable)
                        {
                            FPSNotAvailable = true;
                            if (bitmapData.IsNextAvailable)
                            {
                                timePerFrame = bitmapData.NextDateTime.Ticks - bitmapData.DateTime.Ticks;
                            }
                            if (bitmapData.IsPreviousAvailable)
                            {
                                if ((bitmapData.DateTime.Ticks - bitmapData.PreviousDateTime.Ticks + 10000) < timePerFrame || timePerFrame == 0)
                                {
                                    timePerFrame = bitmapData.DateTime.Ticks - bitmapData.PreviousDateTime.Ticks;
                                }
                            }

                            // A known frame time shrinks to a derived one that is more than 1 ms
                            // shorter, such as 400 000 down to 330 000.
                            if ((myAvgTimePerFrame != 0) && (timePerFrame + 10000 < myAvgTimePerFrame))
                            {
                                myAvgTimePerFrame = timePerFrame;
                                Log.Info("Updated average time per frame:{0}", myAvgTimePerFrame);
                            }


                            // Zero, or more than 10 s (100 000 000 ticks), cannot serve as a frame
                            // time, so this frame is skipped and the next one is tried.
                            if ((timePerFrame == 0) || (timePerFrame > 100000000)) //Skip more than 10 secs worth of frames
                            {
                                Log.Info("Need another sample to calculate average time per frame");
                                _requestInProgress = false;
                                return;
                            }
                        }
                        if (bitmapData.IsPreviousAvailable)
                        {
                            ShowFPS(bitmapData.DateTime.Ticks - bitmapData.PreviousDateTime.Ticks);
                        } else if(bitmapData.IsNextAvailable)
                        {
                            ShowFPS(bitmapData.NextDateTime.Ticks - bitmapData.DateTime.Ticks);
                        }

                        lock (isAMVRunningLock)
                        {
                            try
                            {
                                // Rendering uses the real input plane size, so a change in stream
                                // resolution rebuilds the renderer.
                                UpdateRendering(inputWidth, inputHeight, outputWidth, outputHeight, myAvgTimePerFrame).Wait();
                            }
                            catch (Exception e)
                            {
                                _requestInProgress = false;
                                return;
                            }
                        }

                        // Leaving stopped mode, or after a shifted-timestamp render, the renderer
                        // is stopped and restarted so its timestamps start afresh.
                        if ((playbackMode != "Stop" && myPreviousPlaybackMode == "Stop") || isAMVPlaybackRestartRequired)
                        {
                            // Stop playing when going from live to playback
                            StopAMV();
                            try
                            {
                                StartAMV(); //reset viewport position later
                            }
                            catch (Exception e)
                            {
                                _requestInProgress = false;
                                return;
                            }
                            isAMVPlaybackRestartRequired = false;
                        }

                        // With 40 ms frames (400 000 ticks), a frame more than 4 000 000 ticks
                        // (0.4 s) ahead starts a new segment; in reverse play the same gap behind
                        // does too.
                        if (myPreviousRenderTime > 0 && bitmapData.DateTime.Ticks > myPreviousRenderTime + (10 * myAvgTimePerFrame))
                        {
                            isNewSegment = true; //Handle gaps in forward playback
                        }
                        else if (myPreviousRenderTime > 0 && playbackMode == "Reverse" && bitmapData.DateTime.Ticks < myPreviousRenderTime - (10 * myAvgTimePerFrame))
                        {
                            isNewSegment = true; //Handle gaps in reverse playback
                    }
                        else
                        {
                            isNewSegment = false;
                        }

                        myPreviousRenderTime = bitmapData.DateTime.Ticks;
                        

                        //We stop playback when mode goes to stop. When we change to new bitmap we need to restart playback --> use high timestamps
                        try
                        {
                            // Before the first completed render, in stopped mode, and when
                            // stepping frames, the frame's stop time is pushed one day ahead, and
                            // the next render restarts the renderer so its timestamps reset.
                            if (myPreviousPlaybackMode == "" || playbackMode == "Stop" ||
                                _nextCommand == MyPlayCommand.NextFrame ||
                                _nextCommand == MyPlayCommand.PrevFrame
                                ) //Force timestamp reset when stepping frames
                            {
                                Log.Debug("Render with high timestamp. " + bitmapData.DateTime.ToLocalTime().ToString("HH.mm.ss.fff") + ", Mode="+ playbackMode);


                                _transform?.RenderVideoSample(bitmapData.GetPlanePointer(0), bitmapData.GetPlaneWidth(0), bitmapData.GetPlaneHeight(0), bitmapData.GetPlaneStride(0),
                                                     bitmapData.GetPlanePointer(1), bitmapData.GetPlaneWidth(1), bitmapData.GetPlaneHeight(1), bitmapData.GetPlaneStride(1),
                                                     bitmapData.GetPlanePointer(2), bitmapData.GetPlaneWidth(2), bitmapData.GetPlaneHeight(2), bitmapData.GetPlaneStride(2),
                                     bitmapData.DateTime.Ticks,
                                     bitmapData.DateTime.AddDays(1).Ticks + myAvgTimePerFrame, isYV12, false);
                                isAMVPlaybackRestartRequired = true; //Resets timestamps for next request making sure that backwards playback is still working
                            }
                            else
                            {
                                //Rendering directly from saved video has no issues, video frames are sent continously
                                _transform?.RenderVideoSample(bitmapData.GetPlanePointer(0), bitmapData.GetPlaneWidth(0), bitmapData.GetPlaneHeight(0), bitmapData.GetPlaneStride(0),
                     bitmapData.GetPlanePointer(1), bitmapData.GetPlaneWidth(1), bitmapData.GetPlaneHeight(1), bitmapData.GetPlaneStride(1),
                     bitmapData.GetPlanePointer(2), bitmapData.GetPlaneWidth(2), bitmapData.GetPlaneHeight(2), bitmapData.GetPlaneStride(2),
                     bitmapData.DateTime.Ticks,
                     bitmapData.DateTime.Ticks + myAvgTimePerFrame, isYV12, isNewSegment);

                            }
                        }
                        catch (Exception ex)
                        {
                            // Only the first render failure per session is tracked; the frame is
                            // dropped.
                            if (!hasTrackedOnce)
                            {
                                hasTrackedOnce = true;
                                Tracker.Instance.TrackError("AMV RenderVideoSample Failed!", ex);
                            }
                            _requestInProgress = false;
                            return;
                        }
    
                        myPreviousPlaybackMode = playbackMode;
                    }
                }
            }
            // Recorded even when nothing was rendered (zero output size or unchanged time), so the
            // fetch loop treats this time as shown.
            _currentShownTime = bitmapData.DateTime;
            _requestInProgress = false;
        }


        /// <summary>
        /// Rounds odd sizes up: 101 becomes 102, 100 stays 100.
        /// </summary>
        private int make_even(int number)
        {
            if (number % 2 != 0)
                number++;
            return number;
        }

        private void MenuItem_Click(object sender, EventArgs e)
        {
            // Only the clicked table is checked afterwards.
            foreach(ToolStripMenuItem menuItem in MenuViewTypeFasett.DropDown.Items)
            {
                menuItem.Checked = false;
            }
            if (sender is ToolStripMenuItem)
            {
                ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;

                menuItem.Checked = true;
                
                // A tagged entry loads that table's decoded data; the untagged "None" entry clears
                // the transform data. The stored selection changes either way.
                if (menuItem.Tag != null)
                {
                    KeyValuePair<string, Tuple<string, string>> keyValue = (KeyValuePair<string, Tuple<string, string>>)menuItem.Tag;
                    _viewItemManager.SelectedTransform = keyValue.Key;
                    SetTransform(Convert.FromBase64String(keyValue.Value.Item1));
                }
                else
                {
                    _viewItemManager.SelectedTransform = menuItem.Text;
                    SetTransform(null);
                }
                
            }
        }

        private void InitAMV(int theInputWidth, int theInputHeight)
        {
            // Builds the media format block the renderer expects: a fixed GUID, two flag bytes,
            // the video type and subtype, a sample flag, an unused word, the buffer size, the
            // format type, the header size and the raw VideoInfoHeader2 bytes. The order and sizes
            // of these writes must stay as they are.
            VideoInfoHeader2 header = GetVideoInfoHeader2(theInputWidth, theInputHeight);


            int headerSize = Marshal.SizeOf(header);

            // The size of the buffers that AMV will allocate later (either for YV12, RGB24 or ARGB32)
            int bufferSize = isYV12 ? (((theInputWidth * theInputHeight) * 3) / 2) : ((theInputWidth * theInputHeight) * 4);

            using (var memStream = new MemoryStream())
            {
                var writer = new BinaryWriter(memStream, System.Text.Encoding.Unicode);
                writer.Write(new Guid(3469643, 17740, 16398, 160, 117, 216, 186, 94, 20, 146, 200).ToByteArray());

                //You must set these bytes to 0x01 0x01 exactly ([0] and [1])
                writer.Write((byte)0x01);
                writer.Write((byte)0x01);

                writer.Write(MediaType.Video.ToByteArray());
                writer.Write((isYV12 ? MediaSubType.YV12 : MediaSubType.RGB32).ToByteArray());
                writer.Write(1); //BOOL as 4 bytes (0x01 0x00 0x00 0x00)
                writer.Write(0); //declared as unused
                writer.Write((uint)bufferSize);
                writer.Write(FormatType.VideoInfo2.ToByteArray());
                writer.Write(headerSize);

                byte[] offsetBytes = new byte[headerSize];
                IntPtr offsetPtr = Marshal.AllocHGlobal(headerSize);
                // The header struct is marshalled to unmanaged memory and copied back as bytes so
                // its exact native layout is written.
                Marshal.StructureToPtr(header, offsetPtr, true);
                Marshal.Copy(offsetPtr, offsetBytes, 0, headerSize);
                Marshal.FreeHGlobal(offsetPtr);
                writer.Write(offsetBytes, 0, offsetBytes.Length);

                IntPtr ptr = Marshal.AllocHGlobal((int)memStream.Length);
                Marshal.Copy(memStream.ToArray(), 0, ptr, (int)memStream.Length);
                // Render artifacts on our performance pc during live on wall with tilt
                renderMarginTarget = DewarpSettingsManager.GlobalIsCompatibilityMode ? 2000000 : 500000; //Larger than 500ms in compatible mode

                // The renderer gets the picture box handle and a copy of the block; the copy is
                // freed once InitAMV returns.
                _transform?.InitAMV(myWindow, ptr, (int)memStream.Length, DewarpSettingsManager.GlobalIsCompatibilityMode);

                isAMVRunning = true;
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Describes the input frames: 12 bits and three planes for YV12, 32 bits and one plane
        /// otherwise, the same image size formula as InitAMV, and the current frame time.
        /// </summary>
        private VideoInfoHeader2 GetVideoInfoHeader2(int theInputWidth, int theInputHeight)
        {
            // Build the VIH the way the AMV expects it
            VideoInfoHeader2 header = new VideoInfoHeader2();

            header.BmiHeader = new BitmapInfoHeader();
            header.BmiHeader.Size = Marshal.SizeOf(header.BmiHeader);
            header.BmiHeader.BitCount = (short)(isYV12 ? 12 : 32);
            header.BmiHeader.Compression = 0;
            header.BmiHeader.Width = theInputWidth;
            // A negative height marks a top-down bitmap in a BITMAPINFOHEADER.
            header.BmiHeader.Height = -theInputHeight;
            header.BmiHeader.Planes = (short)(isYV12 ? 3 : 1);
            header.BmiHeader.ImageSize = isYV12 ? (((theInputWidth * theInputHeight) * 3) / 2) : ((theInputWidth * theInputHeight) * 4);
            header.PictAspectRatioX = theInputWidth;
            header.PictAspectRatioY = theInputHeight;
            header.AvgTimePerFrame = myAvgTimePerFrame;
            return header;
        }

        /// <summary>
        /// Thread to get video sample
        /// </summary>
        private void LiveViewThread()
        {
            // Live worker: it waits for queued frames, updates the frame time, rebuilds the
            // renderer when needed, applies the text overlay exclusion, converts each frame's time
            // to a render timestamp from wall clock and calibrated offsets, and renders it. Any
            // render or rebuild failure ends the thread.
            try
            {

                int inQue = 0;
                while (_stopLive == false)
                {
                    Log.Debug("InQue:{0}", inQue);

                    lock (queLock)
                    {
                        inQue = queue.Count;
                    }

                    if (inQue < 1)
                    {
                        // The wait ends on a new frame or on CloseLiveSession's signal, which also
                        // sets _stopLive.
                        waitForFrame.WaitOne();
                        if (_stopLive)
                        {
                            break;
                        }
                    }

                    Stopwatch renderingTime = new Stopwatch();
                    renderingTime.Start();
                    VideoOS.Platform.Live.LiveSourceBitmapContent bitmapContent = null;
                    lock (queLock)
                    {
                        if (queue.Count < 1)
                        {
                            continue;
                        }
                        bitmapContent = queue.Dequeue();
                        // The time the frame waited in the queue, from the arrival stamp in
                        // CustomData, feeds holdTimes.
                        holdTimes.AddValue((long)((DateTime.Now - ((DateTime)bitmapContent.CustomData)).TotalMilliseconds));
                    }

                    // The live icon replaces the idle icon on the first frame after the view was
                    // idle.
                    if (timeSinceLastRenderedFrame.Elapsed.Milliseconds == 0)
                    {
                        if (base.IsHandleCreated)
                        {
                            BeginInvoke(new Action(() => { picLive.Visible = true; picGrey.Visible = false; }));
                        }
                        else
                        {
                            Tracker.Instance.TrackError("Handle not created");
                        }
                    }

                    if (bitmapContent != null)
                    {
                        if (FPSNotAvailable)
                        {
                            // A frame arriving more than 1 ms earlier than the current frame time
                            // shrinks that frame time to the measured gap.
                            if ((bitmapContent.BeginTime.Ticks - myPreviousBeginTime + 10000) < myAvgTimePerFrame)
                            {
                                myAvgTimePerFrame = bitmapContent.BeginTime.Ticks - myPreviousBeginTime;
                                Log.Info("Average time per frame updated to:{0}", myAvgTimePerFrame);
                            }
                        }
                        if (_stopLive == false && _newWidth != 0 && _newHeight != 0 && myAvgTimePerFrame != 0)
                        {
                            lock (myLock)
                            {
                                int inputWidth = bitmapContent.GetPlaneWidth(0);
                                int inputHeight = bitmapContent.GetPlaneHeight(0);
                                int planeStride0 = bitmapContent.GetPlaneStride(0);
                                int outputWidth = make_even(_newWidth);
                                int outputHeight = make_even(_newHeight);
                                viewerRestarted = false;
                                lock (isAMVRunningLock)
                                {
                                    try
                                    {
                                        UpdateRendering(inputWidth, inputHeight, outputWidth, outputHeight, myAvgTimePerFrame).Wait();


                                        // The exclusion rectangle is updated only when the overlay
                                        // setting changes. A band is excluded only when it is
                                        // under a tenth of the output height: 720 / 40 = 18
                                        // qualifies, 720 / 80 = 9 does not.
                                        if (DewarpSettingsManager.GlobalShowOverlay != previousGlobalShowOverlay && !EnvironmentManager.Instance.SmartClientInOfflineMode)
                                        {
                                            previousGlobalShowOverlay = DewarpSettingsManager.GlobalShowOverlay;
                                            if (DewarpSettingsManager.GlobalShowOverlay)
                                            {
                                                if (TextOverlay.PixelHeight > 0 && outputHeight / TextOverlay.PixelHeight > 10 && ((TextOverlay.IsTextOverlayEnabled && TextOverlay.TextOverlayLength > 0) || cameraService.IncludeDate || cameraService.IncludeTime))
                                                {
                                                    if (TextOverlay.IsBottom)
                                                    {
                                                        _transform?.SetExcludeRect(0, outputHeight - TextOverlay.PixelHeight, inputWidth, inputHeight);
                                                    }
                                                    else
                                                    {
                                                        _transform?.SetExcludeRect(0, 0, inputWidth, TextOverlay.PixelHeight);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                _transform?.SetExcludeRect(0, 0, 0, 0);
                                            }

                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        liveViewThread = null;
                                        return;
                                    }
                                }

                                // A frame that caused a renderer rebuild is dropped, and the
                                // previous begin time is cleared so the next gap is not measured
                                // across the restart.
                                if (viewerRestarted == true)
                                {
                                    viewerRestarted = false;
                                    Log.Info("Dropped sample because viewer had to be started in bitmap event.");
                                    myPreviousBeginTime = 0;
                                    bitmapContent.Dispose();
                                    continue;
                                }

                                if (myFirstReceiveTimeUTCNow == DateTime.MinValue)
                                {
                                    timestampAdjustTimer.Start();
                                    Log.Info("Timestamp diff:" + (DateTime.UtcNow - bitmapContent.BeginTime).TotalSeconds.ToString());
                                    myFirstReceiveTimeUTCNow = DateTime.UtcNow;
                                }

                                if (myFirstReceiveTimeUTCNow != DateTime.MinValue)
                                {

                                    // Clock samples are collected only from one second after the
                                    // first frame.
                                    if ((DateTime.UtcNow - myFirstReceiveTimeUTCNow).TotalSeconds > 1)
                                    {
                                        timeAdjuster.AddValue((DateTime.UtcNow - bitmapContent.BeginTime).Ticks);

                                    }
                                }

                                // Until the offset is calibrated, a frame is timed by wall-clock
                                // time since the first frame.
                                long correctedTimestamp = DateTime.UtcNow.Ticks - myFirstReceiveTimeUTCNow.Ticks;

                                if (timestampAdjustTimer.ElapsedMilliseconds > timeCalibrationInterval)
                                {

                                    timestampAdjustTimer.Restart();

                                    // First calibration: the offset is taken from timeAdjuster
                                    // when its spread is under 1 s (10 000 000 ticks). Because
                                    // timeOffset still holds long.MaxValue, the first condition
                                    // below is true for any smaller offset, so it is always
                                    // adopted.
                                    if (timeOffset == long.MaxValue) //Not initied yet?
                                    {
                                        long newTimeOffset = (long)timeAdjuster.GetOffset();

                                        double timeStdDev = timeAdjuster.StdDev();

                                        if (timeStdDev < 10000000)
                                        {
                                            if (newTimeOffset < (timeOffset - 200000) || newTimeOffset > (timeOffset + 200000))
                                            {
                                                Log.Info("timeOffset updated to:{0}, stdev:{1}",
                                                    ToMS(newTimeOffset),
                                                    ToMS((long)timeStdDev));
                                                timeOffset = newTimeOffset;
                                            }
                                        }

                                        if (timeStdDev > 10000000)
                                        {
                                            Log.Info("StDev is too high: {0}, wait with time calibration",
                                                        ToMS((long)timeStdDev));
                                        }

                                        Log.Info("ClockDiff:{0} ms, stdDev:{1}, timeOffset:{2}, newTimeOffset:{3}, timestamp:{4}, modified:{5}, myAvgTimePerFrame:{6}, frames in que:{7} ",
                                            ToMS((DateTime.UtcNow - bitmapContent.BeginTime).Ticks),
                                        ToMS((long)timeStdDev),
                                        ToMS(timeOffset),
                                        ToMS(newTimeOffset),
                                        ((bitmapContent.BeginTime - myFirstReceiveTimeUTCNow).Ticks / 10000000d),
                                        (((bitmapContent.BeginTime - myFirstReceiveTimeUTCNow).Ticks + timeOffset) / 10000000d),
                                        ToMS(myAvgTimePerFrame),
                                        queue.Count);
                                        timeAdjuster.ClearSafe();
                                    }
                                    else
                                    {
                                        // After calibration, each interval compares the average
                                        // render margin with the target: a target of 500 000, a
                                        // margin of 100 000 and a 10 ms hold (100 000 ticks) give
                                        // a correction of 300 000, which exceeds 200 000 and is
                                        // added to the total.
                                        long theTimeOffsetDev = (long)deviationAdjuster.GetOffset();
                                        long stdDevTimeOffsetDev = (long)deviationAdjuster.StdDev();

                                        // A margin spread under 200 000 ticks lengthens the
                                        // calibration interval to 10 s.
                                        if (stdDevTimeOffsetDev < 200000)
                                        {
                                            timeCalibrationInterval = 10000; //ms
                                        }

                                        //renderMarginTarget 500ms is enough but 750 is better
                                        long timeOffsetCorrection = renderMarginTarget - theTimeOffsetDev - (long)(holdTimes.GetOffset() * 10000);
                                        if (Math.Abs(timeOffsetCorrection) > 200000) //20ms
                                        {
                                            // A margin under 100 000 ticks while frames are still
                                            // queued is only logged; the total is not changed.
                                            if (theTimeOffsetDev < 100000 && queue.Count > 0)
                                            {
                                                Log.Info("Renderer is starving...");
                                            }
                                            else
                                            {
                                                totalTimeOffsetDev = totalTimeOffsetDev + timeOffsetCorrection;
                                                Log.Info("timeOffsetDev updated to: {0} timeOffsetDev1:{1}",
                                                            ToMS(totalTimeOffsetDev),
                                                            ToMS(theTimeOffsetDev));
                                            }
                                        }
                                        deviationAdjuster.ClearSafe();
                                        Log.Info($"Total timestamp offset:{ToMS(totalTimeOffsetDev)} ms, stdDev:{ToMS(stdDevTimeOffsetDev)}, " +
                                                $"timeSinceLastFrame:{(bitmapContent.BeginTime.Ticks - lastTimeStamp)}({myAvgTimePerFrame}),"
                                                + $" frames in que:{queue.Count}, renderingTotalTime:{renderingTotalTimes.Last()}({renderingTotalTimes.GetOffset()}), current render margin:" + $"{ToMS(renderMargin)} (avg:{ToMS(theTimeOffsetDev)}), avg hold time:{holdTimes.GetOffset()}");
                                        holdTimes.ClearSafe();
                                    }
                                }

                                if (timeOffset != long.MaxValue)
                                {
                                    // Calibrated time: frame begin time relative to the first
                                    // receive time, plus the clock offset and the accumulated
                                    // correction; the stop time adds one frame time.
                                    correctedTimestamp = (bitmapContent.BeginTime - myFirstReceiveTimeUTCNow).Ticks + timeOffset + totalTimeOffsetDev;
                                }

                                try
                                {

                                    _transform?.RenderVideoSampleLive(bitmapContent.GetPlanePointer(0), bitmapContent.GetPlaneWidth(0), bitmapContent.GetPlaneHeight(0), bitmapContent.GetPlaneStride(0),
                                           bitmapContent.GetPlanePointer(1), bitmapContent.GetPlaneWidth(1), bitmapContent.GetPlaneHeight(1), bitmapContent.GetPlaneStride(1),
                                           bitmapContent.GetPlanePointer(2), bitmapContent.GetPlaneWidth(2), bitmapContent.GetPlaneHeight(2), bitmapContent.GetPlaneStride(2),
                                           isYV12,
                                           correctedTimestamp,
                                           correctedTimestamp + myAvgTimePerFrame);
                                    
                                    timeSinceLastRenderedFrame.Restart();
                                }
                                catch (Exception ex)
                                {
                                    if (!hasTrackedOnce)
                                    {
                                        hasTrackedOnce = true;
                                        Tracker.Instance.TrackError("AMV RenderVideoSampleLive Failed!", ex);
                                    }
                                    liveViewThread = null;
                                    return;
                                }
                                
                            }
                        }
                        else if (myAvgTimePerFrame == 0 && myPreviousBeginTime > 0)
                        {
                            // Without a camera frame rate, the gap between the first two frames
                            // sets the frame time: 1 000 400 000 − 1 000 000 000 = 400 000 ticks.
                            myAvgTimePerFrame = bitmapContent.BeginTime.Ticks - myPreviousBeginTime;
                            Log.Info("Average time per frame set to:{0}", myAvgTimePerFrame);
                        }
                        else if (myAvgTimePerFrame == 0)
                        {
                            // The first frame without any frame time only marks the rate as
                            // unknown.
                            FPSNotAvailable = true;
                        }

                        ShowFPS(bitmapContent.BeginTime.Ticks - myPreviousBeginTime);

                        myPreviousBeginTime = bitmapContent.BeginTime.Ticks;
                        lastTimeStamp = bitmapContent.BeginTime.Ticks;
                        bitmapContent.Dispose();
                    }
                    renderingTotalTimes.Add(renderingTime.ElapsedMilliseconds);
                }
                // This is reset here and before each early return, so the next OpenLiveSession
                // starts a new thread.
                liveViewThread = null;
            }

            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at LiveviewThread");
            }
        }

        /// <summary>
        /// Update the status icons from the live status flags
        /// </summary>
        private void BitmapLiveStatusEvent(object sender, EventArgs e)
        {
            try
            {
                // Icons follow the flags that changed: recording and live show the current bit,
                // motion only appears and is cleared by a click, and lost video shows the
                // disconnected icon and flags a renderer rebuild.
                LiveStatusEventArgs leventArgs = (e as LiveStatusEventArgs);
                StatusFlags currentStatus = leventArgs.CurrentStatusFlags;
                StatusFlags changedStatus = leventArgs.ChangedStatusFlags;

                if(changedStatus != (StatusFlags)0)
                {
                    Log.Debug($"currentStatus:{currentStatus} changedFlags:{changedStatus}");
                }

                if (base.IsHandleCreated)
                {
                    if ((((int)changedStatus) & (int)StatusFlags.RecordingActive) > 0)
                    {
                        BeginInvoke(new Action(() => { picRec.Visible = ((((int)currentStatus) & (int)StatusFlags.RecordingActive) > 0); }));
                    }
                    // Motion needs the bit both changed and set: changed 0b110 and current 0b100
                    // give 0b100, so the icon appears only on its rising edge.
                    if (((((int)changedStatus & (int)currentStatus) & (int)StatusFlags.MotionDetected) > 0))
                    {
                        BeginInvoke(new Action(() => { picMotionDetected.Visible = true; }));
                    }
                    if ((((int)changedStatus) & (int)StatusFlags.LiveConnected) > 0)
                    {
                        BeginInvoke(new Action(() => { picLive.Visible = ((((int)currentStatus) & (int)StatusFlags.LiveConnected) > 0); }));
                    }
                    if ((((int)changedStatus) & (int)StatusFlags.VideoLost) > 0)
                    {
                        BeginInvoke(new Action(() => { picCameraDisconnected.Visible = ((((int)currentStatus) & (int)StatusFlags.VideoLost) > 0);  picCameraDisconnected.BringToFront(); }));
                        
                        if (((((int)currentStatus) & (int)StatusFlags.VideoLost) > 0))
                        {
                            isAMVRestartRequired = true; // Always restart AMV when reconnect
                        }
                    }
                }
                else
                {
                    Tracker.Instance.TrackError("Handle not created");
                }
                

            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at BitmapLiveStatusEvent");
            }
        }

        private void BitmapLiveSourceLiveContentEvent(object sender, EventArgs e)
        {
            try
            {
                // Frames are stamped with their arrival time and queued; with ten frames already
                // waiting, the new frame is disposed, and the signal is set either way so the
                // worker keeps draining.
                if (e is LiveContentEventArgs args)
                {
                    if (args.LiveContent != null)
                    {
                        LiveSourceBitmapContent lvsbitmap = args.LiveContent as LiveSourceBitmapContent;
                        lvsbitmap.CustomData = DateTime.Now;
                        if (lvsbitmap != null)
                        {
                            lock (queLock)
                            {
                                if (queue.Count < 10)
                                {
                                    queue.Enqueue(lvsbitmap);
                                    waitForFrame.Set();
                                }
                                else
                                {
                                    waitForFrame.Set();
                                    lvsbitmap.Dispose();
                                }
                            }
                        }
                    }
                    else if (args.Exception != null)
                    {
                        Bitmap bm = new Bitmap(320, 240);
                        Graphics graphics = Graphics.FromImage(bm);
                        graphics.FillRectangle(Brushes.Black, 0, 0, bm.Width, bm.Height);
                        if (args.Exception is CommunicationMIPException)
                        {
                            string text = string.Format(PelreTro.Properties.Resources.ConnectionLost, cameraService.ModelName);
                            ShowText(PelreTro.Properties.Resources.DewarpNiceName, text);
                        }
                        else
                        {
                            string text = string.Format(PelreTro.Properties.Resources.UnexpectedError, cameraService.ModelName, args.Exception.Message);
                            ShowText(PelreTro.Properties.Resources.DewarpNiceName, text);
                        }
                        graphics.Dispose();
                        bm.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at BitmapLiveSourceLiveContentEvent");
            }
            return;
        }

        /// <summary>
        /// ON resize the viewitem, set the new value
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            // When stopped, the shown frame is requested again with redisplay so it is rendered at
            // the new size.
            if (playbackMode == "Stop")
            {
                _nextToFetchTime = _currentShownTime;
                _redisplay = true;
            }

            // The first resize while the renderer runs replaces the snapshot with black, so the
            // picture box no longer shows the old image.
            if (isAMVRunning)
            {
                if (removeBackground)
                {
                    UpdatePictureBoxImage(new Bitmap(_blackImage, pictureBox.Size));
                    removeBackground = false;
                }
            }
        }

        /// <summary>
        /// Print the current dewarped image
        /// </summary>
        public override void Print()
        {
            // Prints the renderer's current picture with the camera model as a caption; the image
            // is disposed afterwards.
            try
            {
                Bitmap currentImage = GetCurrentImage();
                if (currentImage != null)
                {
                    ClientControl.Instance.Print(currentImage, PelreTro.Properties.Resources.DewarpNiceName, cameraService.ModelName);
                    currentImage.Dispose();
                }
                else
                {
                    Log.Error("No Image to print!");
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at Print");
            }
        }

      


        private void ViewItemUserControlMouseClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// lijstener to change camera object.
        /// </summary>
        private void ViewItemManagerPropertyChangedEvent(object sender, EventArgs e)
        {
            //Property has been changed. The view should reconfigure its connections and visual appearance to fit with the new property.
            try
            {
                // A camera already open in a session only updates the title; any other change
                // re-applies the workspace mode, which reopens the session.
                if (_viewItemManager.SelectedCamera != null)
                {
                    labelName.Text = _viewItemManager.SelectedCamera.Name;
                    if (_selectedItem != null && _selectedItem.FQID.EqualGuids(_viewItemManager.SelectedCamera.FQID))
                    {
                        return;
                    }
                }
                CallModeHandlerWithCurrentState();

            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at ViewItemManagerPropertyChangedEvent");
            }
            return;
        }

        /// <summary>
        /// Lijstener on click to pircture box
        /// </summary>
        private void OnClick(object sender, EventArgs e)
        {
            // A click acknowledges motion by hiding its icon, makes this window active for the
            // joystick, focuses the picture box for keys and raises the client click.
            picMotionDetected.Visible = false;
            activeWindow = currentWindow;
            pictureBox.Focus();
            FireClickEvent();
        }
        private void ViewItemUserControlKeyDown(object sender, KeyEventArgs e)
        {
            if ((VideoDewarpDefinition.isAdmin | DewarpSettingsManager.GlobalAllowOperatorControl) && e.KeyCode != Keys.None)
            {
                if (e.KeyCode == Keys.A || e.KeyCode == Keys.D || e.KeyCode == Keys.W || e.KeyCode == Keys.S || e.KeyCode == Keys.Add || e.KeyCode == Keys.Subtract ||
                    e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
                {
                    _transform?.SetKeyDown((int)e.KeyCode);
                }

                if (e.Control && e.Shift)
                {
                    if (e.KeyCode == Keys.P)
                    {
                        useInitSnapshot = !useInitSnapshot;
                    }
                    else if (e.KeyCode == Keys.I)
                    {
                        showOutputFramerate = !showOutputFramerate;
                    }
                }
            }
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Accessor to check if the viewitem can be maximized.
        /// </summary>
        public override bool Maximizable
        {
            get { return true; }
        }
        /// <summary>
        /// Accessor to check if the viewitem can be selected.
        /// </summary>
        public override bool Selectable
        {
            get { return true; }
        }
        /// <summary>
        /// Accessor setting the selected variabel to indicate that this view is selected.
        /// </summary>
        public override bool Selected
        {
            get { return base.Selected; }
            // Selecting the view drops any pending step command, so only commands received while
            // selected run.
            set
            {
                {
                    base.Selected = value;
                    if (value)
                    {
                        _nextCommand = MyPlayCommand.None;
                    }
                }
            }
        }

        /// <summary>
        /// Accessor to availablw global changeable parameters.
        /// </summary>
        public TextOverlay TextOverlay
        {
            get { return textOverlay; }
        }
        #endregion

        private void DewarpViewItemUserControl_Leave(object sender, EventArgs e)
        {
        }

        private void DewarpViewItemUserControl_Enter(object sender, EventArgs e)
        {
        }

        private void DewarpViewItemUserControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Mouse input reaches the transform only for admins or with operator control; wheel
            // zoom additionally needs the view to be selected.
            if (VideoDewarpDefinition.isAdmin || DewarpSettingsManager.GlobalAllowOperatorControl)
            {
                _transform?.SetMouseMove(e.X, e.Y);
            }
        }

        private void pictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (VideoDewarpDefinition.isAdmin || DewarpSettingsManager.GlobalAllowOperatorControl)
            {
                _transform?.SetMouseMove(e.X, e.Y);
            }
        }

        private void pictureBox_MouseUp(object sender, MouseEventArgs e)
        {
            if (VideoDewarpDefinition.isAdmin || DewarpSettingsManager.GlobalAllowOperatorControl)
            {
                _transform?.SetMouseUp(e.X, e.Y);
            }
        }

        private void pictureBox_MouseWheel(object sender, MouseEventArgs e)
        {
            if ((VideoDewarpDefinition.isAdmin || DewarpSettingsManager.GlobalAllowOperatorControl) && Selected)
            {
                _transform?.SetMoveMouseWheel(e.Delta, e.X, e.Y, 0);
            }
        }

        private void DewarpViewItemUserControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (VideoDewarpDefinition.isAdmin || DewarpSettingsManager.GlobalAllowOperatorControl)
            {
                _transform?.SetMouseDown(e.Delta, e.X, e.Y, 0);
            }
        }

        private void pictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (VideoDewarpDefinition.isAdmin || DewarpSettingsManager.GlobalAllowOperatorControl)
            {
                _transform?.SetMouseDown(e.Delta, e.X, e.Y, 0);
            }
        }

        /// <summary>
        /// Copies the renderer's current picture, at the size last used for output, into a new
        /// bitmap, optionally darkened. Returns null when nothing was rendered yet or when the copy
        /// fails.
        /// </summary>
        private Bitmap GetCurrentImage(bool darken = false)
        {
            Bitmap image = null;

            if ((myPreviousOutputHeight > 0) && (myPreviousOutputWidth > 0))
            {
                // Rows are 24-bit and padded to 4 bytes: width 641 gives ((15384 + 31) & ~31) >> 3
                // = 1924 bytes; the buffer holds height rows plus 40 extra bytes.
                int stride = (myPreviousOutputWidth * 24 + 31 & ~31) >> 3;
                int memBufferSize = (myPreviousOutputHeight * stride)+40;
                IntPtr memBufferPtr = Marshal.AllocHGlobal(memBufferSize); //SCS1339
                try
                {
                    if (_transform != null && _transform.GetCurrentImage(memBufferPtr, myPreviousOutputWidth, myPreviousOutputHeight, memBufferSize))
                    {
                        byte[] memBytes = new byte[memBufferSize];
                        Marshal.Copy(memBufferPtr, memBytes, 0, memBufferSize);

                        image = new Bitmap(snapshotService.CreateBitmap(memBytes)); //Creates a bitmap from bitmap data.

                        if (darken)
                        {
                            snapshotService.DarkenImage(image);
                        }
                    }
                    else
                    {
                        Log.Error("GetCurrentImage failed!");
                    }
                }
                catch (Exception e)
                {
                    if (e.HResult == -2147467259) //0x80004005
                    {
                        Log.Debug("No Image Available");
                    }
                    else
                    {
                        Tracker.Instance.TrackException(e, "Unhandled Exception when trying to get snapshot");
                    }
                }
                // The unmanaged buffer is freed after the try block, so it is released whether or
                // not the copy succeeded.
                Marshal.FreeHGlobal(memBufferPtr);
            }
           
            return image;
        }

        private void SaveThumbNail(bool saveToDisk = true)
        {
            // Thumbnails need snapshots to be enabled, a snapshot service and a rendered size.
            if (useInitSnapshot && snapshotService != null)
            {
                if ((myPreviousOutputHeight > 0) && (myPreviousOutputWidth > 0))
                {
                    try
                    {
                        Bitmap bm = GetCurrentImage(true);
                        if (bm != null)
                        {
                            // With saveToDisk false the darkened picture only replaces the picture
                            // box image; a copy goes to each consumer because the picture box
                            // disposes its image.
                            if (saveToDisk)
                            {
                                snapshotService.SaveThumbnail(new Bitmap(bm), _viewItemManager.SelectedCamera.FQID.ObjectId.ToString(), _viewItemManager.Identifier, PelreTro.Properties.Resources.HomePosition);
                            }
                            UpdatePictureBoxImage(new Bitmap(bm));
                        }
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        Tracker.Instance.TrackError("No Access To Snapshot.", ex);
                    }
                    catch (Exception e)
                    {
                        if (e.HResult == -2147467259) //0x80004005
                        {
                            Tracker.Instance.TrackError("No Image Available", e);
                        }
                        else
                        {
                            Tracker.Instance.TrackException(e, "Unhandled Exception when saving thumbnail");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the current view position, with the home marker when home is true. Permanent saves
        /// update the static cache and server settings; otherwise only dewarpPosition changes.
        /// Fasett cameras also store roll and pitch. Nothing happens before the renderer was
        /// initialized or when settings fail to load.
        /// </summary>
        private void SaveDewarpPosition(bool permanent, bool home)
        {
            if (!transformInited)
            {
                return;
            }
            FollowServerSettings settings;
            try
            {
                settings = followServerSettingsService.Load();
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Exception when trying to load settings:" + e.Message);
                return;

            }

            if (cameraService.IsFasettCamera())
            {
                ValueType roll = 0.0;
                ValueType pitch = 0.0;
                _transform.GetPitchRoll(ref pitch, ref roll);
                if (settings.CustomTransformRollPitch.ContainsKey(_viewItemManager.SelectedCamera.FQID.ObjectId))
                {
                    // Stored as Point(roll, pitch), so X holds roll and Y pitch, as
                    // UpdateRendering reads them.
                    settings.CustomTransformRollPitch[_viewItemManager.SelectedCamera.FQID.ObjectId] = new System.Windows.Point((double)roll, (double)pitch);
                }
                else
                {
                    settings.CustomTransformRollPitch.Add(_viewItemManager.SelectedCamera.FQID.ObjectId, new System.Windows.Point((double)roll, (double)pitch));
                }
                followServerSettingsService.Save(settings);
            }

            string currentPosition = _transform?.GetPosition() + (home ? PelreTro.Properties.Resources.HomePosition : "");
            // An empty position string leaves every stored value as it was.
            if (currentPosition?.Length > 0)
            {
                dewarpPosition = currentPosition;
                if (permanent)
                {
                    if(_viewItemManager.Identifier != null)
                    {
                        VideoDewarpDefinition.DewarpPosition[_viewItemManager.Identifier] = currentPosition;
                        Log.Info($"Saved current position: {currentPosition}, n:{VideoDewarpDefinition.DewarpPosition.Count}");
                    }
                    

                    if (settings.Position.ContainsKey(_viewItemManager.Identifier))
                    {
                        settings.Position[_viewItemManager.Identifier] = currentPosition;
                    }
                    else
                    {
                        settings.Position.Add(_viewItemManager.Identifier, currentPosition);
                    }
                    followServerSettingsService.Save(settings);
                }
                else
                {
                    Log.Info($"Saved current position: (np) {currentPosition}, n:{VideoDewarpDefinition.DewarpPosition?.Count}");
                }
            }

        }
        private void HandleDoubleClick()
        {
            // A double click keeps the position for this session only, shows the current picture
            // in the picture box, forwards the click to the transform and raises the client double
            // click.
            SaveDewarpPosition(false, isHomePositionSet);
            SaveThumbNail(false);
            _transform?.SetMouseDoubleClick();
            FireDoubleClickEvent();


        }
        private void panelTitleBar_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            HandleDoubleClick();
        }
        private void pictureBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            HandleDoubleClick();
        }

        private void OnResizePictureBox(object sender, EventArgs e)
        {
            // The playback size is applied by the fetch thread, the live source is resized here,
            // and the stopwatch makes the next timer tick restart rendering at the new size.
            _setResolution = true;
            if (_bitmapLiveSource != null)
            {
                _bitmapLiveSource.Width = pictureBox.Width;
                _bitmapLiveSource.Height = pictureBox.Height;
                _bitmapLiveSource.SetWidthHeight();
            }
            myTimeSinceLastResize.Reset();
            myTimeSinceLastResize.Start();
        }


        private void OnCameraViewSelected(object sender, EventArgs e)
        {
            // Applies the stored view type and selects this view and its picture box.
            _transform?.SetViewMode(_viewItemManager.CameraView);
            Select();
            FireSelectRequestEvent();
            pictureBox.Select();
        }

        /// <summary>
        /// Handle the evemts from a joystic movement
        /// </summary>
        private void OnJoystickMove(object sender, JoystickEventArgs e)
        {
            if (VideoDewarpDefinition.isAdmin || DewarpSettingsManager.GlobalAllowOperatorControl)
            {
                // A changed global sensitivity is pushed to the transform before the movement is
                // handled.
                if (myCurrentJoystickSensitivity != DewarpSettingsManager.GlobalJoystickSensitivity)
                {
                    _transform?.SetJoystickSensitivity(DewarpSettingsManager.GlobalJoystickSensitivity);
                    myCurrentJoystickSensitivity = DewarpSettingsManager.GlobalJoystickSensitivity;

                }
                if (e.State.IsMoveDetected == false && e.State.IsZoomDetected == false)
                {
                    return;
                }
                // The joystick drives this view when its window is the active one, or when the
                // view is in the primary window and that window is active; only the selected view
                // moves, and losing focus sends one zero move.
                if (activeWindow == currentWindow || ((primaryDisplayWindow != Guid.Empty) && (currentWindow == Guid.Empty) && primaryDisplayWindow == activeWindow))
                {
                    if (Selected)
                    {
                        _transform?.SetJoystickMove(e.State.X, e.State.Y, e.State.Z);
                        previousFocus = true;
                    }
                    else
                    {
                        if (previousFocus)
                        {
                            _transform?.SetJoystickMove(0, 0, 0);
                            previousFocus = false;
                        }
                    }
                }
                else if (previousFocus)
                {
                    _transform?.SetJoystickMove(0, 0, 0);
                    previousFocus = false;
                }
                else
                {
                    previousFocus = false;
                }
            }
        }


        private void CheckIfFasettIsSupported()
        {
            // Fasett cameras are first asked whether they support transform tables; replies
            // continue in HandleResponse. If raising the event throws, for instance with no
            // handler attached, plain dewarping starts instead.
            if (cameraService.IsFasettCamera())
            {
                try
                {
                    OnSendDriverCommand(this, new SendCommandEventArgs(_viewItemManager.SelectedCamera.FQID, Verb.GET, paramCgiPath, "action=list&group=" + identificationProperty, RequestType.IsSupported));
                }
                catch (Exception e)
                {
                    Log.Error(e.Message);
                    InitDewarp();
                }
            }
            else
            {
                InitDewarp();
            }

        }

        private void IsSupportedVersion(Version version)
        {
            // Asks the transform-table API which versions it supports, naming the given version.
            string body = "{\"apiVersion\":\"" + version.ToString() +"\",\"context\":\"DewarpingSDK\",\"method\":\"getSupportedVersions\"}";
            

            OnSendDriverCommand(this, new SendCommandEventArgs(_viewItemManager.SelectedCamera.FQID, Verb.POST, apiPath, body, RequestType.IsSupportedVersion));
        }

        /// <summary>
        /// Requests the list of transform tables; HandleResponse then fetches each one.
        /// </summary>
        private void ListTables()
        {
            string body = "{\"apiVersion\":\"1.0\",\"context\":\"DewarpingSDK\",\"method\":\"listTables\"}";
            RequestType type = RequestType.ListTables;
            OnSendDriverCommand(this, new SendCommandEventArgs(_viewItemManager.SelectedCamera.FQID, Verb.POST, apiPath, body, type));
        }

        private void GetTable(TableDescription tableDescription)
        {
            // Requests one table by id; the reply carries its base64 data.
            string body = "{\"params\":{\"id\":\"" + tableDescription.Id + "\"},\"apiVersion\":\"1.0\",\"context\":\"DewarpingSDK\",\"method\":\"getTable\"}";
            RequestType type = RequestType.GetTable;
            OnSendDriverCommand(this, new SendCommandEventArgs(_viewItemManager.SelectedCamera.FQID, Verb.POST, apiPath, body, type));
        }

        private void labelName_DoubleClick(object sender, EventArgs e)
        {
            HandleDoubleClick();
        }

        
        private void DewarpViewItemUserControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (VideoDewarpDefinition.isAdmin || DewarpSettingsManager.GlobalAllowOperatorControl)
            {
                _transform?.SetMouseUp(e.X, e.Y);
            }
        }

        /// <summary>
        /// Every samples frames, the title shows the average rate: 26 gaps of 400 000 ticks sum to
        /// 10 400 000, / 26 = 400 000, so 10 000 000 / 400 000 = 25.0 fps. The sum then restarts,
        /// while the frame count keeps running.
        /// </summary>
        private void ShowFPS(long diff)
        {
            if (DewarpSettingsManager.GlobalShowFPS)
            {
                if (myAvgTimePerFrame > 0)
                {
                    if (samples == 0)
                    {
                        samples = (long)((10000000 / myAvgTimePerFrame) + 1);
                    }
                    numFramesRendered++;
                    diffSum += diff;
                    if (numFramesRendered % samples == 0)
                    {
                        double fps = 10000000d / (diffSum / samples);

                        string name = string.Format("{0} - FPS: {1:0.0}", _viewItemManager.SelectedCamera.Name, fps);
                        if(showOutputFramerate)
                        {
                            name += string.Format(" Rendering: {0:0.0}", _transform.GetOutputFramerate());
                        }
                        UpdateLabelName(name);
                        diffSum = 0;
                    }
                }
            }
        }

        private delegate void UpdateLabelNameDelegate(string str);

        /// <summary>
        /// Marshals the title update to the UI thread when called from a worker.
        /// </summary>
        private void UpdateLabelName(string str)
        {
            if (this.InvokeRequired)
            {
                // This is a worker thread so delegate the task.
                this.BeginInvoke(new UpdateLabelNameDelegate(this.UpdateLabelName), str);
            }
            else
            {
                // This is the UI thread so perform the task.
                this.labelName.Text = str;
            }
        }
        
        /// <summary>
        /// Converts 100-ns ticks to milliseconds: 200 000 becomes 20.
        /// </summary>
        private long ToMS(long value)
        {
            return (value / 10000);
        }

        #region HandleResponse
        public void HandleResponse(Telvonex.OptimizerCommon.DriverCommands.Response response)
        {
            // The response comes on a message thread: the renderer, menu and timer are set up on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => HandleResponse(response)));
                return;
            }
            // Errors show a dialog and end the chain: not-allowed gets its own text, a failed
            // probe or version query gets the init-failure text, and other request types leave the
            // text empty.
            string errorMessage;
            if (response.IsError == true)
            {
                errorMessage = "";
                Log.Error("Response failed: {0}", response.Message);
                if (response.Status == ResponseStatus.NotAllowed)
                {
                    errorMessage = PelreTro.Properties.Resources.P3807RequiresDriverCommands;
                }
                else
                {
                    //Start out by checking that the transform table service is supported
                    RequestType requestType = (RequestType)response.UserData;
                    switch (requestType)
                    {
                        case RequestType.IsSupported:
                        case RequestType.IsSupportedVersion:
                            Log.Error("Error when requesting api version from {0}: {1}", _viewItemManager.SelectedCamera.Name, response.Message);
                            errorMessage = string.Format(PelreTro.Properties.Resources.ClientSideDewarpingInitFailed, response.Message);
                            break;

                    }
                }

                ShowErrorDialog(errorMessage);
                return;
            }

            Log.Debug("Response: {0} (User data: {1})", response.Message, response.UserData);

            // The request type travels in UserData, so each reply continues the chain: probe,
            // version, table list, then one reply per table.
            switch ((RequestType)response.UserData)
            {
                case RequestType.IsSupported:
                    // Support is read from the probe reply as the parameter name followed by
                    // "=yes"; otherwise plain dewarping starts.
                    if (Regex.IsMatch(response.Message, identificationProperty + @"=yes"))
                    {
                        IsSupportedVersion(new Version(1, 0));
                    }
                    else
                    {
                        InitDewarp();
                    }
                    break;
                case RequestType.IsSupportedVersion:
                    GetSupportedVersionsResponse isSupportedResponse = JsonConvert.DeserializeObject<GetSupportedVersionsResponse>(response.Message);
                    var requiredApiVersion = new Version(1, 0);
                    // A missing 1.0 version is only logged; tables are listed either way.
                    if (isSupportedResponse.Data.ApiVersions.Any(v => v == requiredApiVersion))
                    {
                        // Correct version...
                        ListTables();
                    }
                    else
                    {
                        Log.Error("Api version doesn't match!");
                        ListTables();
                    }
                    break;
                case RequestType.ListTables:
                    int tableIndex = 0;
                    ListTableResponse listTableResponse = JsonConvert.DeserializeObject<ListTableResponse>(response.Message);
                    var tableDescriptions = listTableResponse.Data.TableDescriptionList;

                    // With no tables the custom transform starts without client-side stitching.
                    if (tableDescriptions.Count() == 0 || tableIndex >= tableDescriptions.Count())
                    {
                        Log.Info("No transform data available for the current table index:" + tableIndex);
                        InitCustomTransform(false);
                        break;
                    }

                    // Each table gets a placeholder with its description in both tuple items until
                    // its data arrives.
                    _transforms.ExpectedTransformCount = tableDescriptions.Count();

                    foreach (var tableDescription in tableDescriptions)
                    {
                        Log.Info($"Loading transform table: {tableDescription.Description} (id: {tableDescription.Id})");
                        _transforms.Add(tableDescription.Id, new Tuple<string, string>(tableDescription.Description, tableDescription.Description));
                        GetTable(tableDescription);
                    }
                    break;

                case RequestType.GetTable:
                    GetTableResponse getTableResponse = JsonConvert.DeserializeObject<GetTableResponse>(response.Message);
                    if (getTableResponse.Data == null)
                    {
                        Tracker.Instance.TrackEvent("Transform table contained no data!");
                        InitCustomTransform(false);
                        break;
                    }
                    
                    
                    // The table data replaces the placeholder and the description is kept. When
                    // _transforms.Count equals the count taken from the list, the set is saved to
                    // the view item and client-side stitching starts.
                    _transforms[getTableResponse.Data.Id] = new Tuple<string, string>(getTableResponse.Data.TableDataBase64, _transforms[getTableResponse.Data.Id].Item2); //Add dewarp table to dictionary
                    if(_transforms.Count == _transforms.ExpectedTransformCount)
                    {
                        SaveCustomTransform();
                        InitCustomTransform(true);
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
