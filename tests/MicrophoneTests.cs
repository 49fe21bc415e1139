// Tests of the microphone view item (part 004) through its own code (its manager is WPF-bound: followed
// through the code only); MicrophoneViewUserControl (the Windows Forms control that the WPF wrapper hosts) shows the live level,
// drives the client's audio player and, in playback, the indicator; the timeline source marks the sound.
// Sound from the site's WAV files (stubs/data): Lobby tone.wav (tone 0-3 s of 10 s), Parking stretches.wav (sound
// 5-8 s loud and 10-14 s softer, of 75 s), Yard silence.wav. Controls live on one UI thread; run under `xvfb-run -a`.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GarlaLio.MicrophoneView;
using GarlaLio.MicrophoneView.AudioChart;
using GarlaLio.MicrophoneView.Timeline;
using GarlaLio.MicrophoneView.Visualization;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Proxy.Alarm;
using Xunit;

namespace Telvonex.Tests
{
    public class MicrophoneTests : IDisposable
    {
        private static readonly Guid Lobby = new Guid("50000000-0000-0000-0000-000000000001");
        private static readonly Guid Parking = new Guid("50000000-0000-0000-0000-000000000002");
        private static readonly Guid Yard = new Guid("50000000-0000-0000-0000-000000000003");
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        // A whole past hour; the files loop from 2020-01-01 00:00 UTC and 75 s divides an hour, so each hour starts a loop.
        private static readonly DateTime Hour = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, DateTime.UtcNow.Hour, 0, 0, DateTimeKind.Utc).AddHours(-2);
        private Form form;
        private MicrophoneViewUserControl control;

        public MicrophoneTests() => ClientControl.Instance.SetTheme(ThemeType.Dark);

        public void Dispose()
        {
            if (form != null) Ui.Run(() => { control.KillUserControl(); form.Dispose(); });
            ClientControl.Instance.ShownWorkSpace = WorkSpace(false);
        }

        private static Item Mic(Guid id) => Configuration.Instance.GetItem(id, Kind.Microphone);

        private static Item WorkSpace(bool playback) => new Item(new FQID(EnvironmentManager.Instance.MasterSite.ServerId,
            playback ? ClientControl.PlaybackBuildInWorkSpaceId : ClientControl.LiveBuildInWorkSpaceId, Kind.View), playback ? "Playback" : "Live");

        private static T Field<T>(object o, string name) => (T)(o as Type ?? o.GetType()).GetField(name, Any).GetValue(o is Type ? null : o);

        /// <summary>The control as the WPF wrapper's Init makes it: on the microphone and the window, then selected.</summary>
        private void Show(Guid mic, bool playback)
        {
            Ui.Run(() =>
            {
                ClientControl.Instance.ShownWorkSpace = WorkSpace(playback);
                var window = new Item(new FQID(EnvironmentManager.Instance.MasterSite.ServerId, Guid.NewGuid(), Kind.Window), "Main window");
                control = new MicrophoneViewUserControl(Mic(mic), window) { Dock = DockStyle.Fill };
                form = new Form { Width = 400, Height = 300 };
                form.Controls.Add(control);
                form.Show();
                control.Selected = true;
            });
        }

        /// <summary>What the client's timeline gets from the view item's source for the given hours.</summary>
        private static List<TimelineSourceQueryResult> Timeline(TimelineSequenceSource source, params DateTime[] hours)
        {
            var results = new List<TimelineSourceQueryResult>();
            var done = new CountdownEvent(hours.Length);
            EventHandler<TimelineSequenceSourceEventArgs> got = (s, e) => { lock (results) results.AddRange(e.Results); foreach (var r in e.Results) done.Signal(); };
            source.SequencesRetrieved += got;
            source.StartGetSequences(hours.Select(h => new TimeInterval(h, h.AddHours(1))));
            Assert.True(done.Wait(20000));
            source.SequencesRetrieved -= got;
            return results;
        }

        private IEnumerable<AudioDataPoint> LivePoints() => Ui.Get(() =>
            Field<Queue<AudioDataPoint>>(Ui.All<LiveAudioVisualizationControl>(control).Single(), "datapoints")
                .Where(p => p.SequenceIndex >= 300 && !double.IsNaN(p.AudioLevel)).ToList());

        [Fact]
        public void Live_level_moves_with_the_loudness_of_the_file()
        {
            Show(Lobby, playback: false);
            // tone.wav: 3 s at -6 dBFS (level 94, above the -30 dBFS alarm level: red bars), 7 s at -60 dBFS (level 37).
            Ui.WaitUntil(() => LivePoints().Any(p => p.AudioLevel > 90 && p.ThresholdMet) && LivePoints().Any(p => p.AudioLevel > 30 && p.AudioLevel < 40 && !p.ThresholdMet), 16000);
        }

        [Fact]
        public void Listen_and_mute_change_the_player()
        {
            Show(Parking, playback: false);
            var player = Ui.Get(() => Ui.All<AudioPlayerControl>(control).Single());
            var muteIcon = Ui.Get(() => Field<PictureBox>(control, "pBoxMuteStateIcon"));
            void ClickMute() => Ui.Run(() => typeof(Control).GetMethod("OnClick", Any).Invoke(muteIcon, new object[] { EventArgs.Empty }));

            Assert.Equal(Mic(Parking).FQID.ObjectId, player.MicrophoneFQID.ObjectId);
            Assert.True(player.Connected);
            Assert.False(player.Mute); // selected: listening
            ClickMute();
            Assert.True(player.Mute);
            ClickMute();
            Assert.False(player.Mute);
            // Not selected: muted again; a click unmutes it while it stays unselected.
            Ui.Run(() => control.Selected = false);
            Assert.True(player.Mute);
            ClickMute();
            Assert.False(player.Mute);
            // A theme change repaints the header and keeps the choice.
            Ui.Run(() => ClientControl.Instance.SetTheme(ThemeType.Light));
            Assert.False(player.Mute);
            Ui.Run(() => control.KillUserControl());
            Assert.True(player.Mute);
            Assert.False(player.Connected);
        }

        [Fact]
        public void Playback_indicator_follows_the_playback_time()
        {
            // The client's timeline asks the view item's source for the hour first.
            Timeline(TimelineNonSilenceSourceManager.Instance.GetTimelineSource(Mic(Parking)), Hour);
            EnvironmentManager.Instance.CurrentPlaybackTime = Hour.AddSeconds(75 * 3 + 6);
            Show(Parking, playback: true);
            var indicator = Ui.Get(() => Ui.All<PlaybackAudioVisualizationControl>(control).Single());
            var sound = Field<System.Drawing.Image>(typeof(PlaybackAudioVisualizationControl), "AudioStateIconLight");
            var silence = Field<System.Drawing.Image>(typeof(PlaybackAudioVisualizationControl), "AudioStateIconDark");
            System.Drawing.Image ShownAt(double seconds, DateTime? hour = null)
            {
                return Ui.Get(() =>
                {
                    EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.SmartClient.PlaybackCurrentTimeIndication, (hour ?? Hour).AddSeconds(seconds)));
                    return Field<PictureBox>(indicator, "pBoxMic").Image;
                });
            }

            Assert.Same(sound, Ui.Get(() => Field<PictureBox>(indicator, "pBoxMic").Image));
            Assert.Same(silence, ShownAt(75 * 3 + 40));
            Assert.Same(sound, ShownAt(75 * 10 + 12));
            Assert.Same(silence, ShownAt(75 * 10 + 20));
            // An hour the timeline has not asked for is shown as silent.
            Assert.Same(silence, ShownAt(75 * 3 + 6, Hour.AddHours(-3)));
        }

        [Fact]
        public void Timeline_marks_the_stretches_with_sound_only()
        {
            // The source that the view item's manager hands the client's timeline for its microphone.
            var areas = Timeline(TimelineNonSilenceSourceManager.Instance.GetTimelineSource(Mic(Parking)), Hour).Single().Sequences.Select(a => a.Interval).ToList();

            // stretches.wav: sound 5-8 s and 10-14 s (the 2 s gap is bridged), silence 14-75 s; 48 loops an hour.
            Assert.Equal(48, areas.Count);
            for (var k = 0; k < areas.Count; k++)
            {
                Assert.InRange((areas[k].StartTime - Hour.AddSeconds(75 * k + 5)).TotalMilliseconds, -1, 1);
                Assert.InRange((areas[k].EndTime - Hour.AddSeconds(75 * k + 14)).TotalMilliseconds, -1, 1);
            }

            Assert.Empty(Timeline(TimelineNonSilenceSourceManager.Instance.GetTimelineSource(Mic(Yard)), Hour).Single().Sequences);
            // Two hours asked for at once: each result holds its own hour's areas alone.
            var twoHours = Timeline(TimelineNonSilenceSourceManager.Instance.GetTimelineSource(Mic(Parking)), Hour.AddHours(-5), Hour.AddHours(-4));
            Assert.All(twoHours, r => Assert.Equal(48, r.Sequences.Count()));
        }

        [Fact]
        public void Sound_stretches_merge_short_gaps_and_split_long_ones()
        {
            var source = TimelineNonSilenceSourceManager.Instance.GetTimelineSource(Mic(Lobby));
            var t0 = Hour;
            List<(double, double)> Intervals(params (double at, string message)[] events) =>
                ((List<TimeInterval>)source.GetType().GetMethod("CalculateIntervals", Any).Invoke(source, new object[]
                {
                    events.Select(e => new EventLine { Timestamp = t0.AddSeconds(e.at), Message = e.message }).ToList(),
                    new[] { new TimeInterval(t0, t0.AddSeconds(600)) }
                })).Select(i => ((i.StartTime - t0).TotalSeconds, (i.EndTime - t0).TotalSeconds)).ToList();

            // Rising again within 60 s of the last rise joins the bursts; a longer silence ends the stretch at its fall.
            Assert.Equal(new[] { (10.0, 40.0) }, Intervals((10, "AudioRising"), (15, "AudioFalling"), (30, "AudioRising"), (40, "AudioFalling")));
            Assert.Equal(new[] { (10.0, 15.0), (200.0, 210.0) }, Intervals((10, "AudioRising"), (15, "AudioFalling"), (200, "AudioRising"), (210, "AudioFalling")));
            // A fall first: sound since the recording began. Events outside the recording do not count.
            Assert.Equal(new[] { (0.0, 20.0) }, Intervals((-50, "AudioRising"), (20, "AudioFalling"), (700, "AudioRising")));
        }

        [Fact]
        public void Live_level_maps_dbfs_to_the_bar_height()
        {
            double Level(short sample) => Ui.Get(() =>
            {
                using (var live = new LiveAudioVisualizationControl())
                    return (double)live.GetType().GetMethod("FindDBFSValue", Any).Invoke(live, new object[] { new byte[] { 0, 0, (byte)(sample & 0xff), (byte)(sample >> 8) } });
            });

            Assert.Equal(0.0, Level(0));
            Assert.Equal(100, Level(short.MinValue), 3);
            Assert.Equal(79.2, Level(-3277), 1); // -20 dBFS
        }
    }
}
