/*
 * Holds per-view-item dewarping settings for a camera and adds a toolbar button that asks for a
 * view item's background to be changed. DewarpViewItemManager reads its stored properties into
 * fields in PropertiesLoaded, putting defaults in place of missing values. Each property setter
 * writes the new value back with SetProperty and persists it with SaveProperties.
 * GenerateViewItemUserControl passes the manager itself to the view item control, so that control
 * works with these same fields. The toolbar plugin limits where its button appears and creates one
 * instance per view item; when clicked, an instance sends a SetViewItemBackgroundMessage with its
 * message type and the view item and window FQIDs, and it keeps a message receiver registered
 * between Init and Close.
 */
using System;
using System.Collections.Generic;
using PelreTro.Client;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using PelreTro.Utility;

namespace PelreTro.Client
{
    /// <summary>
    /// Manager - responsible to create the background content on which the ViewItem is drawn.
    /// The ViewItemManager is the most efficient place to have common (non Live/Playback) data and logic related to the ViewItem.
    /// </summary>
    public class DewarpViewItemManager : ViewItemManager
    {
        /// <summary>
        /// Resolved from the stored FQID in PropertiesLoaded; it stays null when no camera property
        /// is stored.
        /// </summary>
        private VideoOS.Platform.Item _selectedCamera;

        private string _CameraView;
        private string _Identifier;
        private bool _CameraViewCheckBox;
        private string _CustomTransform;
        private string _SelectedTransform;
        /// <summary>
        /// This initializer only lasts until PropertiesLoaded runs, which sets "Wall" when no
        /// CameraMount property is stored.
        /// </summary>
        private string _CameraMount = "Ceiling";
        private string _Position = "";



        public DewarpViewItemManager()
            : base("ZalmeLixViewItemManager")
        {
        }

        public override void PropertiesLoaded()
        {
            // The camera is stored as the XML text of its FQID, the form the SelectedCamera setter
            // writes, so it is rebuilt into an FQID and looked up in the configuration.
            string sFQID = GetProperty(ClientControl.EmbeddedCameraFQIDProperty);
            if (!string.IsNullOrEmpty(sFQID))
            {
                FQID cameraFQID = new FQID(sFQID);
                _selectedCamera = VideoOS.Platform.Configuration.Instance.GetItem(cameraFQID);
            }


            // Each block below follows one pattern: a null or empty stored value is replaced by a
            // default ("Wall", "Normal", false or an empty string), so none of the string fields
            // is left null after this method.
            string value_CameraMount = GetProperty("CameraMount");
            if (!string.IsNullOrEmpty(value_CameraMount))
            {
                _CameraMount = value_CameraMount;
            }
            else
            {
                _CameraMount = "Wall";
            }


            string value_CameraView = GetProperty("CameraView");
            if (!string.IsNullOrEmpty(value_CameraView))
            {
                _CameraView = value_CameraView;
            }
            else
            {
                _CameraView = "Normal";
            }


            string value_CameraViewCheckBox = GetProperty("CameraViewCheckBox");
            if (!string.IsNullOrEmpty(value_CameraViewCheckBox))
            {
                // Only the exact lowercase "true" that the CameraViewCheckBox setter writes counts
                // as true; any other text, such as "True", gives false.
                if (value_CameraViewCheckBox.Equals("true"))
                {
                    _CameraViewCheckBox = true;
                }
                else
                {
                    _CameraViewCheckBox = false;
                }
            }
            else
            {
                _CameraViewCheckBox = false;
            }

            string value_customTransform = GetProperty("CustomTransform");
            if (!string.IsNullOrEmpty(value_customTransform))
            {
                _CustomTransform = value_customTransform;
            }
            else
            {
                _CustomTransform = "";
            }


            string value_Identifier = GetProperty("Identifier");
            if (!string.IsNullOrEmpty(value_Identifier))
            {
                _Identifier = value_Identifier;
            }
            else
            {
                _Identifier = "";
            }

            string value_Position = GetProperty("Position");
            if (!string.IsNullOrEmpty(value_Position))
            {
                _Position = value_Position;
            }
            else
            {
                _Position = "";
            }


            string value_Selected = GetProperty("SelectedTransform");
            if (!string.IsNullOrEmpty(value_Selected))
            {
                _SelectedTransform = value_Selected;
            }
            else
            {
                _SelectedTransform = "";
            }


        }


        /// <summary>
        /// Called by the environment to generate the ViewItem content.
        /// This is the main entry point from the client to create the view item user control.
        /// </summary>
        /// <returns>ViewItemUserControl - the UserControl or Form with the content of "this" ViewItem</returns>
        public override ViewItemUserControl GenerateViewItemUserControl()
        {
            // With no camera set, PropertiesLoaded runs again so the other fields hold their
            // stored values or defaults before the control, which receives this manager, is built.
            if (SelectedCamera == null)
            {
                PropertiesLoaded();
            }
            return new DewarpViewItemUserControl(this);
        }

        /// <summary>
        /// The camera shown in the view item.
        /// </summary>
        public VideoOS.Platform.Item SelectedCamera
        {
            get
            {
                return _selectedCamera;
            }
            set
            {
                _selectedCamera = value;
                // The value is dereferenced for its FQID, so a null camera cannot be assigned; the
                // FQID is stored as XML text, the form PropertiesLoaded reads back.
                SetProperty(ClientControl.EmbeddedCameraFQIDProperty, this._selectedCamera.FQID.ToXmlNode().OuterXml);
                // Every setter here persists at once, so assigning several properties in a row
                // saves once for each assignment.
                SaveProperties();
            }
        }


        /// <summary>
        /// This setter and the other string setters below store the value as given, with no check
        /// against the defaults PropertiesLoaded uses.
        /// </summary>
        public string CameraMount
        {
            get
            {
                return _CameraMount;
            }
            set
            {
                _CameraMount = value;
                SetProperty("CameraMount", _CameraMount);
                SaveProperties();
            }
        }



        public string CameraView
        {
            get
            {
                return _CameraView;
            }
            set
            {
                _CameraView = value;
                SetProperty("CameraView", _CameraView);
                SaveProperties();
            }
        }


        public bool CameraViewCheckBox
        {
            get
            {
                return _CameraViewCheckBox;
            }
            set
            {
                _CameraViewCheckBox = value;

                // Stored as "true" or "false" text because view item properties are strings;
                // PropertiesLoaded parses this text back.
                if (_CameraViewCheckBox)
                {
                    SetProperty("CameraViewCheckBox", "true");
                }
                else
                {
                    SetProperty("CameraViewCheckBox", "false");
                }
                SaveProperties();
            }
        }


        public string CustomTransform
        {
            get
            {
                return _CustomTransform;
            }

            set
            {
                _CustomTransform = value;
                SetProperty("CustomTransform", _CustomTransform);
                SaveProperties();
            }
        }


        public string Identifier
        {
            get
            {
                return _Identifier;
            }

            set
            {
                _Identifier = value;
                SetProperty("Identifier", _Identifier);
                SaveProperties();
            }
        }


        public string Position
        {
            get
            {
                return _Position;
            }

            set
            {
                _Position = value;
                SetProperty("Position", _Position);
                SaveProperties();
            }
        }

        public string SelectedTransform
        {
            get
            {
                return _SelectedTransform;
            }

            set
            {
                _SelectedTransform = value;
                SetProperty("SelectedTransform", _SelectedTransform);
                SaveProperties();
            }
        }
    }

    /// <summary>
    /// Manager - responsible to create ToolbarPlugin.
    /// </summary>
    internal class SetViewItemBackgroundViewItemToolbarPlugin : ViewItemToolbarPlugin
    {
        private static readonly Guid PluginId = new Guid("8A4E43A9-B181-4689-8B4F-BCE331173FEE");

        private VideoDewarpDefinition.MessageType _messageType;
        private System.Drawing.Image _icon;
        private string _text;

        /// <summary>
        /// Keeps the message type, icon and text so GenerateViewItemToolbarPluginInstance can pass
        /// them on to each instance.
        /// </summary>
        public SetViewItemBackgroundViewItemToolbarPlugin(VideoDewarpDefinition.MessageType messageType, System.Drawing.Image icon, string text)
        {
            _messageType = messageType;
            _icon = icon;
            _text = text;
        }

        public override Guid Id { get { return PluginId; } }

        public override string Name { get { return "Set view item background sample view item toolbar plugin"; } }

        public override ToolbarPluginOverflowMode ToolbarPluginOverflowMode { get { return ToolbarPluginOverflowMode.Always; } }

        public override void Init()
        {
            // Register to only show the plugin on our ViewItemPlugin
            ViewItemToolbarPlaceDefinition.ViewItemIds = new List<Guid> { VideoDewarpDefinition.VideoDewarpingViewItemPlugin };
            // Register to show the plugin on both the live and playback workspace
            ViewItemToolbarPlaceDefinition.WorkSpaceIds = new List<Guid> { ClientControl.LiveBuildInWorkSpaceId, ClientControl.PlaybackBuildInWorkSpaceId };
            // Register to only show the plugin in the normal view. Not shown when the view item is maximized
            ViewItemToolbarPlaceDefinition.WorkSpaceStates = new List<WorkSpaceState> { WorkSpaceState.Normal };
        }

        public override void Close()
        {
        }

        /// <summary>
        /// Each call creates a new instance with the same message type, icon and text given to this
        /// plugin's constructor.
        /// </summary>
        public override ViewItemToolbarPluginInstance GenerateViewItemToolbarPluginInstance()
        {
            return new SetViewItemBackgroundViewItemToolbarPluginInstance(_messageType, _icon, _text);
        }
    }

    /// <summary>
    /// Toolbar plugin instance - responsible to apply the user action.
    /// </summary>
    internal class SetViewItemBackgroundViewItemToolbarPluginInstance : ViewItemToolbarPluginInstance
    {
        private VideoDewarpDefinition.MessageType _messageType;
        private System.Drawing.Image _icon;
        private string _Text;
        private Item _viewItemInstance;
        private Item _window;
        /// <summary>
        /// Holds the tokens returned by RegisterReceiver so that Close can unregister each one.
        /// </summary>
        private List<object> _messageRegistrationObjects = new List<object>();

        public SetViewItemBackgroundViewItemToolbarPluginInstance(VideoDewarpDefinition.MessageType messageType, System.Drawing.Image icon, string text)
        {
            _messageType = messageType;
            _icon = icon;
            _Text = text;
        }


        /// <summary>
        /// Stores the view item and window so Activate can put their FQIDs in the message; the one
        /// text serves as both title and tooltip.
        /// </summary>
        public override void Init(Item viewItemInstance, Item window)
        {
            _viewItemInstance = viewItemInstance;
            _window = window;

            Title = _Text;
            Tooltip = _Text;
            Icon = _icon;

            // The receiver stays registered until Close; each call to Init adds one more token.
            _messageRegistrationObjects.Add(
                EnvironmentManager.Instance.RegisterReceiver(
                    new MessageReceiver(ViewItemBackgroundChangedReceiver),
                    new VideoOS.Platform.Messaging.MessageIdFilter(VideoDewarpDefinition.ViewItemBackgroundMessageChanged)));
        }

        public override void Activate()
        {
            VideoOS.Platform.Messaging.Message message = new VideoOS.Platform.Messaging.Message(VideoDewarpDefinition.SetViewItemBackgroundMessage);
            // The message carries the configured message type plus the FQIDs identifying the view
            // item and window this button belongs to.
            message.Data = new VideoDewarpDefinition.MessageData() { MessageType = _messageType, ViewItemInstanceFQID = _viewItemInstance.FQID, WindowFQID = _window.FQID };
            EnvironmentManager.Instance.SendMessage(message);
        }

        public override void Close()
        {
            foreach (object messageRegistrationObject in _messageRegistrationObjects)
            {
                EnvironmentManager.Instance.UnRegisterReceiver(messageRegistrationObject);
            }
            // Clearing the list keeps a later Close from unregistering the same tokens a second
            // time.
            _messageRegistrationObjects.Clear();
        }

        private object ViewItemBackgroundChangedReceiver(VideoOS.Platform.Messaging.Message message, FQID sender, FQID related)
        {
            // The cast uses as, so a message whose Data is not MessageData yields null instead of
            // throwing; the method returns null in every case.
            var data = message.Data as VideoDewarpDefinition.MessageData;
            return null;
        }
    }
}
