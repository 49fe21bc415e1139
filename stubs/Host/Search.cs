// Stand-in for the host client's search workspace: for one search agent, its filter category's filters (an
// input per filter, as its filter configuration asks: text box or list of choices), a time range, the cameras
// to search, a Search button that runs the agent's search definition and the results (title, camera, begin,
// trigger and end time, properties of the picked result) with the errors and warnings reported on the way
// (search errors and the client notifications the definition sends). A configuration that an edit-control
// plug-in claims gets that plug-in's (WPF) control; where WPF cannot load (Mono), the configuration's Items
// (Id, Description) are offered as a checked list instead.
// Script options (with --open "<agent name>"): --cameras "A;B", --from/--to "<time>" (default: the last
// minute), --filter "Name=text;List=choice|choice", --run yes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;
using VideoOS.Platform.Search.FilterValues.Standard;

namespace Stubs.Host
{
    public class SearchPanel : UserControl
    {
        private readonly SearchAgentPlugin _agent;
        private readonly Dictionary<SearchFilter, FilterValueBase> _values = new Dictionary<SearchFilter, FilterValueBase>();
        private readonly List<Action> _searchClosers = new List<Action>(), _editClosers = new List<Action>();
        private readonly TextBox _from = new TextBox { Width = 150 }, _to = new TextBox { Width = 150 };
        private readonly CheckedListBox _cameras = new CheckedListBox { Width = 260, Height = 80, CheckOnClick = true };
        private readonly ListView _results = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private readonly ListBox _messages = new ListBox { Dock = DockStyle.Bottom, Height = 110 };
        private SearchDefinition _definition;
        private CancellationTokenSource _cancel;

        public SearchPanel(SearchAgentPlugin agent, IEnumerable<SearchUserControlsPlugin> editPlugins)
        {
            _agent = agent;
            var args = Environment.GetCommandLineArgs();
            string Arg(string key) { var i = Array.FindIndex(args, a => a.Equals("--" + key, StringComparison.OrdinalIgnoreCase)); return i >= 0 && i + 1 < args.Length ? args[i + 1] : null; }
            var preset = (Arg("filter") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Split(new[] { '=' }, 2)).ToDictionary(p => p[0].Trim(), p => p.Length > 1 ? p[1] : "");

            var form = new TableLayoutPanel { Dock = DockStyle.Left, Width = 380, ColumnCount = 2, AutoScroll = true };
            void Row(string label, Control c) { form.Controls.Add(new Label { Text = label, AutoSize = true, Padding = new Padding(0, 6, 0, 0) }); form.Controls.Add(c); }
            form.Controls.Add(new Label { Text = agent.SearchFilterCategory?.Name ?? "(no filter category)", Font = new Font(Font, FontStyle.Bold), AutoSize = true });
            form.Controls.Add(new Label());
            foreach (var filter in agent.SearchFilterCategory?.Filters ?? new List<SearchFilter>())
            {
                var value = _values[filter] = filter.CreateValue();
                preset.TryGetValue(filter.Name, out var given);
                Row(filter.Name, Editor(filter.GetFilterConfiguration(), value, editPlugins, given));
            }
            var end = DateTime.Now;
            _from.Text = Arg("from") ?? end.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss");
            _to.Text = Arg("to") ?? end.ToString("yyyy-MM-dd HH:mm:ss");
            Row("From", _from); Row("To", _to);
            var wanted = (Arg("cameras") ?? "").Split(';');
            foreach (var cam in StubSite.Current.Cameras.Select(c => Configuration.Instance.GetItem(c.Id, Kind.Camera)).Where(c => c != null))
                _cameras.Items.Add(cam, wanted.Contains(cam.Name));
            Row("Cameras", _cameras);
            var search = new Button { Text = "Search", AutoSize = true };
            search.Click += (s, e) => Search();
            Row("", search);

            // Results appear only as text rows, and no thumbnail is fetched for them. The real
            // client's search shows each result with a thumbnail image.
            foreach (var h in new[] { "Title", "Camera", "Begin", "Trigger", "End" }) _results.Columns.Add(h, h == "Camera" ? 190 : h == "Title" ? 110 : 135);
            _results.SelectedIndexChanged += (s, e) => ShowProperties();
            Controls.Add(_results); Controls.Add(_messages); Controls.Add(form);
            if (Arg("run") != null) Load += (s, e) => BeginInvoke((Action)Search);
        }

        /// <summary>An input for one filter value, as its configuration asks.</summary>
        private Control Editor(FilterConfigurationBase config, FilterValueBase value, IEnumerable<SearchUserControlsPlugin> editPlugins, string given)
        {
            var plugin = editPlugins.FirstOrDefault(p => p.SearchFilterConfigurationTypes?.Contains(config?.GetType()) == true);
            if (plugin != null)
            {
                var wpf = TryWpfEditor(plugin, config, value);
                if (wpf != null) return wpf;
            }
            if (config is TextBoxFilterConfiguration)
            {
                var box = new TextBox { Width = 240 };
                box.TextChanged += (s, e) =>
                {
                    if (value is StringFilterValue text) text.Text = box.Text;
                    else if (value is VehicleLicensePlateFilterValue plate) plate.LicensePlate = box.Text;
                };
                box.Text = given ?? "";
                return box;
            }
            // A list of choices: the built-in list selection, or the Items (Id, Description) of a custom configuration.
            var items = config is ListSelectionFilterConfiguration list ? list.Items.ToList()
                : ((config?.GetType().GetProperty("Items")?.GetValue(config) as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                    .Select(o => new KeyValuePair<Guid, string>((Guid)o.GetType().GetProperty("Id").GetValue(o), (string)o.GetType().GetProperty("Description").GetValue(o))).ToList();
            var selection = value as SelectionFilterValue;
            var choices = new CheckedListBox { Width = 240, Height = Math.Min(90, 18 * items.Count + 6), CheckOnClick = true };
            var chosen = (given ?? "").Split('|');
            foreach (var item in items)
                choices.Items.Add(new Choice(item), given != null ? chosen.Contains(item.Value) : selection?.SelectedIds.Contains(item.Key) == true);
            void Update() => selection?.SetSelectedIds(choices.CheckedItems.Cast<Choice>().Select(c => c.Item.Key));
            choices.ItemCheck += (s, e) => BeginInvoke((Action)Update);
            Update();
            return choices;
        }

        private class Choice
        {
            public Choice(KeyValuePair<Guid, string> item) { Item = item; }
            public KeyValuePair<Guid, string> Item { get; }
            public override string ToString() => Item.Value;
        }

        /// <summary>The plug-in's WPF edit control in an ElementHost; null where WPF does not load (own method: see HostForm.HostWpf).</summary>
        private Control TryWpfEditor(SearchUserControlsPlugin plugin, FilterConfigurationBase config, FilterValueBase value)
        {
            try { return WpfEditor(plugin, config, value); }
            catch (Exception ex) { Console.Error.WriteLine(plugin.Name + ": WPF edit control not shown: " + ex.GetBaseException().Message); return null; }
        }

        private Control WpfEditor(SearchUserControlsPlugin plugin, FilterConfigurationBase config, FilterValueBase value)
        {
            var control = plugin.CreateSearchFilterEditControl(config);
            if (control == null) return null;
            control.FilterValue = value;
            control.Init();
            _editClosers.Add(control.Close);
            return new System.Windows.Forms.Integration.ElementHost { Child = control, Width = 240, Height = 60 };
        }

        private void Search()
        {
            EndSearch();
            _results.Items.Clear(); _messages.Items.Clear();
            if (!DateTime.TryParse(_from.Text, out var from) || !DateTime.TryParse(_to.Text, out var to)) { Say("Bad time range"); return; }
            var cameras = _cameras.CheckedItems.Cast<Item>().ToList();
            var definition = _definition = _agent.CreateSearchDefinition(new SearchScope());
            if (definition == null) { Say("The agent gave no search definition"); return; }
            var criteria = new SearchCriteria();
            foreach (var v in _values) criteria.SetFilterValues(v.Key, new[] { v.Value });
            definition.SearchCriteria = criteria;
            definition.SearchResultsReady += (s, e) => Ui(() =>
            {
                foreach (var r in e.Results)
                    _results.Items.Add(new ListViewItem(new[] { r.Title, r.Item?.Name, Time(r.BeginTime), Time(r.TriggerTime), Time(r.EndTime) }) { Tag = r });
            });
            definition.ErrorOccurred += (s, e) => Ui(() => Say(e.Error.ToString()));
            // The client notifications the definition sends about itself (a command without text removes one).
            var receiver = EnvironmentManager.Instance.RegisterReceiver((m, d, snd) =>
            {
                if (m.Data is SmartClientMessageData n && n.MessageId == definition && !string.IsNullOrEmpty(n.Message)) Ui(() => Say(n.MessageType + ": " + n.Message));
                return null;
            }, new MessageIdFilter(MessageId.SmartClient.SmartClientMessageCommand));
            _cancel = new CancellationTokenSource();
            Say("Searching " + cameras.Count + " camera(s) from " + Time(from) + " to " + Time(to) + "...");
            var run = definition.RunSearchAsync(Guid.NewGuid(), from, to, cameras, _cancel.Token);
            _searchClosers.Add(() => { EnvironmentManager.Instance.UnRegisterReceiver(receiver); definition.Close(); (definition as IDisposable)?.Dispose(); });
            run.ContinueWith(t => Ui(() => Say(t.IsFaulted ? "Search failed: " + t.Exception.GetBaseException().Message : "Done: " + _results.Items.Count + " result(s).")));
        }

        private void ShowProperties()
        {
            if (_results.SelectedItems.Count == 0 || !(_results.SelectedItems[0].Tag is SearchResultData r)) return;
            r.LoadPropertiesAsync(CancellationToken.None).ContinueWith(t => Ui(() =>
                Say(r.Title + ": " + (t.IsFaulted ? t.Exception.GetBaseException().Message : string.Join("; ", t.Result)))));
        }

        private static string Time(DateTime t) => t.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
        private void Say(string text) => _messages.Items.Add(text);
        private void Ui(Action a) { if (IsDisposed) return; if (InvokeRequired) BeginInvoke(a); else a(); }

        private void EndSearch()
        {
            _cancel?.Cancel();
            Close(_searchClosers);
        }

        private static void Close(List<Action> closers)
        {
            foreach (var c in closers) try { c(); } catch (Exception ex) { Console.Error.WriteLine("Close: " + ex.Message); }
            closers.Clear();
        }

        /// <summary>Ends the search and closes the edit controls (host side, when the form is left).</summary>
        public void CloseAll()
        {
            EndSearch();
            Close(_editClosers);
        }
    }
}
