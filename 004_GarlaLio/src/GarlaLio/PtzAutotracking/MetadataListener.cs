/*
 * Listens to a live metadata stream for a camera item and turns PTZ autotracking frames into
 * overlay shapes raised through OnSendMetadataCommand. A one-shot watchdog timer raises
 * OnNoLiveContentReceived when no usable frame arrives within a second. The constructor starts the
 * timer and the live source. Each frame handler extracts the JSON held in the XML Value attribute,
 * maps trigger zones to yellow polygons and objects to rectangles, sends them, then restarts the
 * timer. ActivateMetadataLiveContent detaches or attaches both handlers, and Dispose closes the
 * timer and the source.
 */
namespace GarlaLio.PtzAutotracking
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Timers;
    using System.Windows;
    using System.Windows.Media;

    using GarlaLio.PtzAutotracking.Overlay;
    using GarlaLio.PtzAutotracking.Shapes;

    using Telvonex.LoggerRegistryConfig;
    using Telvonex.OptimizerCommon.UI.Util;

    using Newtonsoft.Json.Linq;

    using VideoOS.Platform;
    using VideoOS.Platform.Live;

    [Localizable(false)]
    internal class MetadataListener : IDisposable
    {
        /// <summary>
        /// Watchdog interval in milliseconds, the unit System.Timers.Timer takes.
        /// </summary>
        private static readonly double NoLiveContentEventTimerDelay = 1000;
        /// <summary>
        /// AutoReset is false, so after it fires the timer stays stopped until the next relevant
        /// frame restarts it, and OnNoLiveContentReceived is raised once per silence.
        /// </summary>
        private readonly Timer noLiveContentEventTimer;
        private readonly MetadataLiveSource metadataLiveSource;
        private bool disposedValue;
        /// <summary>
        /// Set after the first failed watchdog tick, so only that first failure is reported to the
        /// tracker.
        /// </summary>
        private bool hasThrownOnLiveContentEventException;

        public MetadataListener(Item metadata)
        {
            // LiveModeStart is also read by the watchdog, which raises its event only while this
            // flag is set.
            this.metadataLiveSource = new MetadataLiveSource(metadata) { LiveModeStart = true };
            this.noLiveContentEventTimer = new Timer(NoLiveContentEventTimerDelay) { AutoReset = false };
            this.noLiveContentEventTimer.Elapsed += this.NoLiveContentTimer_Elapsed;
            // The timer is started before the source is initialised, so the first one-second
            // window includes the source's start-up.
            this.noLiveContentEventTimer.Start();
            this.metadataLiveSource.Init();
            this.metadataLiveSource.LiveContentEvent += this.OnLiveContentEvent;
        }

        public event SendMetadataHandler OnSendMetadataCommand;

        public event EventHandler OnNoLiveContentReceived;

        /// <summary>
        /// Passing false stops the watchdog and detaches both handlers. Passing true attaches them
        /// but does not start the timer, so the watchdog resumes only after the next relevant frame
        /// restarts it.
        /// </summary>
        public void ActivateMetadataLiveContent(bool enable)
        {
            if (enable && this.metadataLiveSource != null)
            {
                this.noLiveContentEventTimer.Elapsed += this.NoLiveContentTimer_Elapsed;
                this.metadataLiveSource.LiveContentEvent += this.OnLiveContentEvent;
            }
            else if (this.metadataLiveSource != null)
            {
                this.noLiveContentEventTimer.Stop();
                this.noLiveContentEventTimer.Elapsed -= this.NoLiveContentTimer_Elapsed;
                this.metadataLiveSource.LiveContentEvent -= this.OnLiveContentEvent;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposedValue guard turns repeated calls into no-ops; both handlers are detached and
        /// the timer and source closed in either branch.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.noLiveContentEventTimer.Dispose();
                }

                this.noLiveContentEventTimer.Elapsed -= this.NoLiveContentTimer_Elapsed;
                this.noLiveContentEventTimer.Close();
                this.metadataLiveSource.LiveContentEvent -= this.OnLiveContentEvent;
                this.metadataLiveSource.Close();

                this.disposedValue = true;
            }
        }

        /// <summary>
        /// Depth-first, pre-order walk that yields every descendant token of json but not json
        /// itself. This lets the zones and objects arrays be found however deeply they are nested.
        /// </summary>
        private IEnumerable<JToken> AllChildren(JToken json)
        {
            foreach (var child in json.Children())
            {
                yield return child;
                foreach (var grandChild in this.AllChildren(child))
                {
                    yield return grandChild;
                }
            }
        }

        private void OnLiveContentEvent(MetadataLiveSource sender, MetadataLiveContent e)
        {
            try
            {
                // Restarted only after a frame with autotracking content is sent, so irrelevant
                // frames still let the watchdog expire.
                if (e.Content != null)
                {
                    var dataGroups = e.Content.GetMetadataString();
                    // This is a plain substring test on the whole metadata text, done before any
                    // parsing.
                    if (!dataGroups.Contains("CameraApplicationPlatform/PtzAutotracking/streamObjects"))
                    {
                        return;
                    }

                    // The JSON payload arrives XML-escaped inside an attribute. Only &quot; is
                    // unescaped, which is enough for the regex and the JSON parser to see raw
                    // quotes.
                    dataGroups = dataGroups.Replace("&quot;", "\"");

                    // Lazily captures the text between Value=" and the next "/> in the first
                    // matching attribute. With no match, Groups[1].Value is empty, neither list is
                    // built, and an empty MetadataData with Tracking false is still sent.
                    const string pattern = "Value=\\\"(.*?)\"\\/>";

                    Match regExpMatch = Regex.Match(dataGroups, pattern);
                    IEnumerable<JToken> zoneList = null;
                    IEnumerable<JToken> objectsList = null;
                    // The substring test only decides whether to look. First throws if no array
                    // with zones in its path exists, which lands in the catch and skips both the
                    // send and the timer restart.
                    if (regExpMatch.Groups[1].Value.Contains("zones"))
                    {
                        zoneList = this.AllChildren(JObject.Parse(regExpMatch.Groups[1].Value))
                            .First(c => c.Type == JTokenType.Array && c.Path.Contains("zones")).Children<JObject>();
                    }

                    if (regExpMatch.Groups[1].Value.Contains("objects"))
                    {
                        objectsList = this.AllChildren(JObject.Parse(regExpMatch.Groups[1].Value))
                            .First(c => c.Type == JTokenType.Array && c.Path.Contains("objects")).Children<JObject>();
                    }

                    MetadataData shapesToSend = new MetadataData();

                    if (zoneList != null)
                    {
                        foreach (JToken o in zoneList)
                        {
                            Shapes.TriggerZone zone = o.ToObject<Shapes.TriggerZone>();
                            // Zones carry no location or size; the polygon point array and a 0.5
                            // opacity go to the shape, keyed by ProfileId.
                            shapesToSend.ObjectData.Add(new ShapeData(ShapeType.Polygon, zone.ProfileId, this.ConvertColor(BrandColors.Yellow4), default(Point), default(Size), zone.Polygons, 0.5)
                                                            {
                                                                HoveringEffect = new MouseHoverEffect(2, this.ConvertColor(BrandColors.Yellow4)),
                                                            });
                        }
                    }

                    // Assume there hasn't started any tracking
                    shapesToSend.Tracking = false;
                    if (objectsList != null)
                    {
                        foreach (JToken o in objectsList)
                        {
                            var obj = o.ToObject<Shapes.TrackingObject>();

                            // Draw tracking objects
                            Color color = this.ConvertColor(BrandColors.Blue3);
                            // If several objects have tracking set, the last one in the array sets
                            // TrackedObjectId. Untracked objects stay blue.
                            if (obj.Tracking)
                            {
                                color = this.ConvertColor(BrandColors.Red);
                                shapesToSend.Tracking = true;
                                shapesToSend.TrackedObjectId = obj.Id;
                            }

                            // x, y, width and height are passed through as received, with no
                            // scaling here.
                            ShapeData shape = new ShapeData(ShapeType.Rectangle, obj.Id, color, new Point(obj.XLocation, obj.YLocation), new Size(obj.Width, obj.Height))
                                                  {
                                                      HoveringEffect = new MouseHoverEffect(2, color),
                                                  };

                            shapesToSend.ObjectData.Add(shape);
                        }
                    }

                    this.OnSendMetadataCommand?.Invoke(this, new SendMetadataArgs(shapesToSend));
                    // Not reached when parsing throws, so a malformed frame lets the watchdog
                    // expire as an irrelevant one does.
                    this.noLiveContentEventTimer.Stop();
                    this.noLiveContentEventTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.Error("OnLiveContentEvent failed", ex);
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread when no SynchronizingObject
        /// is set, so a subscriber that touches UI has to marshal the call itself.
        /// </summary>
        private void NoLiveContentTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (this.metadataLiveSource.LiveModeStart)
                {
                    this.OnNoLiveContentReceived?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                if (!this.hasThrownOnLiveContentEventException)
                {
                    Tracker.Instance.TrackError("NoLiveContentTimer Tick Failed", ex);
                    this.hasThrownOnLiveContentEventException = true;
                }
            }
        }

        /// <summary>
        /// Only R, G and B are copied, so the WPF color is fully opaque whatever the source alpha.
        /// </summary>
        private Color ConvertColor(System.Drawing.Color colorToConvert)
        {
            return Color.FromRgb(colorToConvert.R, colorToConvert.G, colorToConvert.B);
        }
    }
}
