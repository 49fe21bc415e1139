// Stand-in for the host SDK's VideoOS.Platform.EnvironmentManager: the environment the plug-ins run in
// (set by the host program), the site, logging, and the message bus that delivers messages to the
// registered receivers whose filter accepts them. It also answers the requests the host would answer:
// the current playback time, the current workspace, and driver commands (sent over HTTP to the device's
// address from the site file, the answer posted back as a driver response).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform
{
    /// <summary>A site: its item and the address of its management server.</summary>
    public class SiteItem : Item
    {
        public SiteItem(ServerId serverId, FQID fqid, string name) : base(fqid, name) { ServerId = serverId; }
        public ServerId ServerId { get; }
    }

    public class EnvironmentManager
    {
        private static EnvironmentManager _instance;
        private readonly List<Registration> _receivers = new List<Registration>();
        private readonly object _lock = new object();

        private class Registration
        {
            public MessageReceiver Receiver;
            public CommunicationIdFilter Filter;
        }

        public static EnvironmentManager Instance => _instance ?? (_instance = new EnvironmentManager());

        protected EnvironmentManager()
        {
            var site = StubSite.Current;
            var ms = site.ManagementServer;
            var serverId = new ServerId("Management", ms.HostName, ms.Port, ms.Id);
            MasterSite = new SiteItem(serverId, new FQID(serverId, Guid.Empty, ms.Id, FolderType.No, Kind.Server), site.Name);
            SystemLicense = new SystemLicense { ProductCode = site.ProductCode };
        }

        /// <summary>Set by the host program: Smart Client or Administrator.</summary>
        public EnvironmentType EnvironmentType { get; set; } = EnvironmentType.SmartClient;
        private string _environmentProduct;

        /// <summary>Name and version of the host application, e.g. "Smart Client 23.1.0.1" (the site's product version).</summary>
        public string EnvironmentProduct
        {
            get => _environmentProduct ?? (EnvironmentType == EnvironmentType.Administrator ? "Management Client " : "Smart Client ") + StubSite.Current.ProductVersion;
            set => _environmentProduct = value;
        }
        public SiteItem MasterSite { get; set; }
        public SiteItem CurrentSite => MasterSite;
        public SystemLicense SystemLicense { get; set; }
        public bool ApplicationLoggedOn { get; set; } = true;
        public bool SmartClientInOfflineMode { get; set; }
        /// <summary>The time shown by the playback controller (UTC); the host program moves it.</summary>
        public DateTime CurrentPlaybackTime { get; set; } = DateTime.UtcNow;

        #region logging

        public static string LogFile => Path.Combine(Configuration.StoreFolder, "host.log");

        public void Log(bool isError, string source, string text)
        {
            var line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + (isError ? " ERROR " : " INFO  ") + source + ": " + text;
            lock (_lock) File.AppendAllText(LogFile, line + Environment.NewLine);
        }

        public void ExceptionHandler(string source, Exception ex) => Log(true, source, ex.ToString());

        #endregion

        #region message bus

        public object RegisterReceiver(MessageReceiver receiver, CommunicationIdFilter filter)
        {
            var r = new Registration { Receiver = receiver, Filter = filter ?? new MessageIdFilter(null) };
            lock (_lock) _receivers.Add(r);
            return r;
        }

        public void UnRegisterReceiver(object registration)
        {
            lock (_lock) _receivers.Remove(registration as Registration);
        }

        /// <summary>Delivers a message now to every accepting receiver; returns their non-null answers.</summary>
        public Collection<object> SendMessage(Message message) => SendMessage(message, null, null);
        public Collection<object> SendMessage(Message message, FQID destination) => SendMessage(message, destination, null);

        public Collection<object> SendMessage(Message message, FQID destination, FQID sender)
        {
            var answers = new Collection<object>();
            var own = HostAnswer(message, destination, sender);
            if (own != null) answers.Add(own);
            List<Registration> targets;
            lock (_lock) targets = _receivers.Where(r => r.Filter.Accepts(message, destination, sender)).ToList();
            foreach (var r in targets)
            {
                var a = r.Receiver(message, destination, sender);
                if (a != null) answers.Add(a);
            }
            return answers;
        }

        /// <summary>Delivers a message later, on a thread-pool thread.</summary>
        public void PostMessage(Message message) => PostMessage(message, null, null);
        public void PostMessage(Message message, FQID destination) => PostMessage(message, destination, null);

        public void PostMessage(Message message, FQID destination, FQID sender)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try { SendMessage(message, destination, sender); }
                catch (Exception ex) { ExceptionHandler("PostMessage " + message.MessageId, ex); }
            });
        }

        /// <summary>What the host itself answers or does for a message; null when it has no answer.</summary>
        private object HostAnswer(Message message, FQID destination, FQID sender)
        {
            switch (message.MessageId)
            {
                case MessageId.SmartClient.GetCurrentPlaybackTimeRequest:
                    return CurrentPlaybackTime;
                case MessageId.SmartClient.GetCurrentWorkspaceRequest:
                    return ClientControl.Instance.ShownWorkSpace;
                case MessageId.SmartClient.PlaybackCommand:
                    if (message.Data is PlaybackCommandData p && p.Command == "Goto") CurrentPlaybackTime = p.DateTime.ToUniversalTime();
                    return null;
                case MessageId.Control.DriverCommand:
                    if (message.Data is DriverCommandData d) RunDriverCommand(d, destination);
                    return null;
            }
            return null;
        }

        /// <summary>Sends "GET:/path" or "POST:/path" to the device of the destination and posts the answer.</summary>
        private void RunDriverCommand(DriverCommandData command, FQID device)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                var response = new DriverResponseData { SyncObject = command.SyncObject };
                try
                {
                    var site = StubSite.Current;
                    var hwId = device == null ? Guid.Empty
                        : site.Cameras.Concat<StubDevice>(site.Microphones).Concat(site.Metadata).FirstOrDefault(x => x.Id == device.ObjectId)?.HardwareId ?? device.ObjectId;
                    var hw = site.FindHardware(hwId) ?? throw new InvalidOperationException("No device " + device?.ObjectId);
                    var text = command.Command ?? "";
                    var colon = text.IndexOf(':');
                    var verb = colon > 0 ? text.Substring(0, colon) : "GET";
                    var path = colon > 0 ? text.Substring(colon + 1) : text;
                    using (var wc = new WebClient())
                    {
                        wc.Credentials = new NetworkCredential(hw.UserName, hw.Password);
                        var url = new Uri(new Uri(hw.Address), path + (verb == "GET" && !string.IsNullOrEmpty(command.Parameter) ? "?" + command.Parameter : ""));
                        response.Response = verb == "POST" ? wc.UploadString(url, command.Parameter ?? "") : wc.DownloadString(url);
                    }
                    response.Success = true;
                }
                catch (Exception ex)
                {
                    response.Success = false;
                    response.ErrorText = ex.Message;
                }
                SendMessage(new Message(MessageId.Control.DriverResponse, response), null, device);
            });
        }

        #endregion
    }
}
