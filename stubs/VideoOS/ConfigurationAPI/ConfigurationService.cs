// Stand-in for the management server's configuration API as the host SDK hands it out
// (namespace VideoOS.Platform.Proxy.ConfigApi: IConfigurationService and the fault detail type): an in-memory
// item tree built from the site file (stubs/site.json, VideoOS.Platform.StubSite) with item reads, validation,
// saves and the methods the product invokes (AddRole, role permissions, AddStorage, storage use, AddTimeProfile,
// AddRecurringAppointment, RemoveTimeProfile, AddRule, AddStream, RemoveStream, ReadPasswordHardware), which
// change the tree for later reads. ConfigurationServiceHost.Open(url) gives the service of the current site.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using VideoOS.ConfigurationAPI;

namespace VideoOS.Platform.Proxy.ConfigApi
{
    /// <summary>The configuration API of a management server.</summary>
    public interface IConfigurationService
    {
        /// <summary>The item at path ("/" is the management server); throws ArgumentException when none.</summary>
        ConfigurationItem GetItem(string path);
        /// <summary>The children of the item at path.</summary>
        ConfigurationItem[] GetChildItems(string path);
        /// <summary>Checks an item's values against the server's rules without saving.</summary>
        ValidateResult ValidateItem(ConfigurationItem item);
        /// <summary>Validates and saves an item; ResultItem is the item as saved.</summary>
        ValidateResult SetItem(ConfigurationItem item);
        /// <summary>
        /// On an item: gives the method's form (ItemType "InvokeInfo"). On a form: takes its values; returns the
        /// form again with the next fields while the method needs more, else runs it and returns an "InvokeResult"
        /// item with a "State" property ("Success" or "Error").
        /// </summary>
        ConfigurationItem InvokeMethod(ConfigurationItem item, string methodId);
        /// <summary>The method with that id, or null.</summary>
        MethodInfo GetMethodInfo(string methodId);
    }

    /// <summary>Detail of a management server fault.</summary>
    public class VMOExceptionDetail
    {
        public string Message { get; set; }
    }

    /// <summary>Stand-in only: opens the configuration API of the site's management server.</summary>
    public static class ConfigurationServiceHost
    {
        private static readonly object sync = new object();
        private static ConfigurationTree tree;

        /// <summary>
        /// The service of the management server at url ("host", "host:port" or "http://host:port/..."). The host
        /// must be the site's management server (127.0.0.1 and localhost are the same); a port, when given, its
        /// port. Every service opened on a site shares one tree; a service serves the current site (StubSite.Current),
        /// so a client the product keeps for the whole process follows a switch to another site.
        /// </summary>
        public static IConfigurationService Open(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                throw new UriFormatException("No server address");
            var text = url.Contains("://") ? url : "http://" + url;
            var uri = new Uri(text); // throws UriFormatException on a malformed address
            var site = StubSite.Current;
            var ms = site.ManagementServer;
            bool explicitPort = url.Contains("://") ? !uri.IsDefaultPort || url.Contains(":" + uri.Port) : url.Contains(":");
            if (!SameHost(uri.Host, ms.HostName) || (explicitPort && uri.Port != ms.Port && uri.Port != 80))
                throw new InvalidOperationException($"No management server at {url}");
            return new ConfigurationService();
        }

        /// <summary>The tree of the current site, built on first use.</summary>
        internal static ConfigurationTree CurrentTree
        {
            get
            {
                lock (sync)
                {
                    var site = StubSite.Current;
                    if (tree == null || tree.Site != site)
                        tree = new ConfigurationTree(site);
                    return tree;
                }
            }
        }

        private static bool SameHost(string a, string b)
        {
            string N(string h) => string.Equals(h, "localhost", StringComparison.OrdinalIgnoreCase) ? "127.0.0.1" : (h ?? "").ToLowerInvariant();
            return N(a) == N(b);
        }
    }

    /// <summary>A client's view of the shared tree; every call is served under the tree's lock.</summary>
    internal class ConfigurationService : IConfigurationService
    {
        private ConfigurationTree tree => ConfigurationServiceHost.CurrentTree;

        public ConfigurationItem GetItem(string path) { lock (tree) return tree.Find(path).ToItem(); }
        public ConfigurationItem[] GetChildItems(string path) { lock (tree) return tree.Find(path).Children.Select(c => c.ToItem()).ToArray(); }
        public ValidateResult ValidateItem(ConfigurationItem item) { lock (tree) return tree.Validate(item); }
        public ValidateResult SetItem(ConfigurationItem item) { lock (tree) return tree.Set(item); }
        public ConfigurationItem InvokeMethod(ConfigurationItem item, string methodId) { lock (tree) return tree.Invoke(item, methodId); }
        public MethodInfo GetMethodInfo(string methodId)
        {
            var m = ConfigurationTree.Methods.FirstOrDefault(x => x.Id == methodId);
            return m == null ? null : new MethodInfo { MethodId = m.Id, DisplayName = m.DisplayName };
        }
    }

    /// <summary>A node of the tree: the stored item, its children, and (for settings pages) children kept inside it.</summary>
    internal class Node
    {
        public string Path, ParentPath, ItemType, DisplayName;
        public List<Property> Properties = new List<Property>();
        public List<Node> Children = new List<Node>();
        /// <summary>Settings kept inside the item (driver settings pages, stream usages): returned with it, saved with it.</summary>
        public List<Node> Embedded = new List<Node>();
        public bool Enabled = true;
        /// <summary>Role permissions: security namespace → permission → "Allow"/"Deny".</summary>
        public Dictionary<string, Dictionary<string, string>> Permissions;

        public string this[string key]
        {
            get => Properties.FirstOrDefault(p => p.Key == key)?.Value;
            set
            {
                var p = Properties.FirstOrDefault(x => x.Key == key);
                if (p == null) Properties.Add(new Property { Key = key, DisplayName = key, Value = value });
                else p.Value = value;
            }
        }

        public ConfigurationItem ToItem()
        {
            return new ConfigurationItem
            {
                Path = Path,
                ParentPath = ParentPath,
                ItemType = ItemType,
                DisplayName = DisplayName,
                Properties = Properties.Select(p => p.Clone()).ToArray(),
                Children = Embedded.Select(e => e.ToItem()).ToArray(),
                ChildrenFilled = Embedded.Count > 0,
                EnableProperty = new EnableProperty { Enabled = Enabled },
                MethodIds = ConfigurationTree.Methods.Where(m => m.ItemTypes.Contains(ItemType)).Select(m => m.Id).ToArray()
            };
        }
    }

    /// <summary>A method: its forms in stages, and what it does when run.</summary>
    internal class MethodDef
    {
        public string Id, DisplayName;
        public string[] ItemTypes;
        /// <summary>Each stage adds fields to the form, computed from the target and the values so far.</summary>
        public List<Func<Node, Dictionary<string, string>, IEnumerable<Property>>> Stages = new List<Func<Node, Dictionary<string, string>, IEnumerable<Property>>>();
        /// <summary>Stages passed over when they have no fields.</summary>
        public HashSet<int> SkipWhenEmpty = new HashSet<int>();
        /// <summary>Fields that may stay empty.</summary>
        public HashSet<string> Optional = new HashSet<string>();
    }

    /// <summary>The tree of one site, built from the site file.</summary>
    internal partial class ConfigurationTree
    {
        private class FormState { public int Stage; public HashSet<string> Required = new HashSet<string>(); }

        private readonly Dictionary<string, Node> index = new Dictionary<string, Node>(StringComparer.OrdinalIgnoreCase);
        private readonly ConditionalWeakTable<ConfigurationItem, FormState> forms = new ConditionalWeakTable<ConfigurationItem, FormState>();

        public StubSite Site { get; }
        public Node Root { get; private set; }

        public Node Find(string path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            if (index.TryGetValue(path, out var node)) return node;
            throw new ArgumentException($"Path not found: {path}", nameof(path));
        }

        private Node Add(Node parent, Node node)
        {
            parent?.Children.Add(node);
            if (!index.ContainsKey(node.Path)) index[node.Path] = node;
            return node;
        }

        private void Remove(Node parent, Node node)
        {
            parent.Children.Remove(node);
            if (index.TryGetValue(node.Path, out var n) && n == node) index.Remove(node.Path);
        }

        private static Property P(string key, string value, string type = "String", string displayName = null, params string[] enumValues)
        {
            return new Property
            {
                Key = key,
                DisplayName = displayName ?? key,
                Value = value,
                ValueType = type,
                ValueTypeInfos = enumValues.Select(v => new ValueTypeInfo { Name = v, Value = v }).ToArray()
            };
        }

        private static Property Range(Property p, string min, string max)
        {
            p.ValueTypeInfos = new[] { new ValueTypeInfo { Name = "MinValue", Value = min }, new ValueTypeInfo { Name = "MaxValue", Value = max } };
            return p;
        }

        #region Validate / Set

        /// <summary>The stored node an item stands for: the node at its path, or an embedded settings page of it.</summary>
        private Node Target(ConfigurationItem item, out Node owner)
        {
            owner = Find(item.Path);
            if (owner.ItemType == item.ItemType && owner.DisplayName == item.DisplayName) return owner;
            var embedded = owner.Embedded.FirstOrDefault(e => e.DisplayName == item.DisplayName && e.ItemType == item.ItemType)
                ?? owner.Embedded.FirstOrDefault(e => e.DisplayName == item.DisplayName);
            return embedded ?? owner;
        }

        public ValidateResult Validate(ConfigurationItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            var target = Target(item, out _);
            var errors = new List<ErrorInfo>();
            ValidateInto(target, item, errors);
            return new ValidateResult { ValidatedOk = errors.Count == 0, ErrorResults = errors.ToArray(), ResultItem = errors.Count == 0 ? item : null };
        }

        private void ValidateInto(Node node, ConfigurationItem item, List<ErrorInfo> errors)
        {
            foreach (var p in item.Properties ?? new Property[0])
            {
                var stored = node.Properties.FirstOrDefault(s => s.Key == p.Key);
                if (stored == null) continue; // not a property of the item: ignored
                var error = CheckValue(stored, p.Value);
                if (error != null) errors.Add(new ErrorInfo { ErrorProperty = p.Key, ErrorText = error });
            }
            if (node.ItemType == "Stream" && node.Embedded.Count > 0 && item.Children != null)
            {
                foreach (var key in new[] { "LiveDefault", "Record" })
                {
                    int count = item.Children.Count(c => c.Properties.Any(p => p.Key == key && string.Equals(p.Value, "True", StringComparison.OrdinalIgnoreCase)));
                    if (count != 1)
                        errors.Add(new ErrorInfo { ErrorProperty = key, ErrorText = $"Exactly one stream must have {key} set, found {count}" });
                }
            }
            foreach (var child in item.Children ?? new ConfigurationItem[0])
            {
                var c = node.Embedded.FirstOrDefault(e => e.DisplayName == child.DisplayName);
                if (c != null) ValidateInto(c, child, errors);
            }
        }

        /// <summary>Null when the value fits the stored property's type and bounds, else the error text.</summary>
        private static string CheckValue(Property stored, string value)
        {
            // A read-only value sent back (e.g. from an item read before a method changed it) is ignored, as Apply does.
            if (!stored.IsSettable)
                return null;
            var bounds = stored.ValueTypeInfos ?? new ValueTypeInfo[0];
            string min = bounds.FirstOrDefault(b => b.Name == "MinValue")?.Value, max = bounds.FirstOrDefault(b => b.Name == "MaxValue")?.Value;
            switch (stored.ValueType)
            {
                case "Enum":
                    return bounds.Any(b => string.Equals(b.Value, value, StringComparison.OrdinalIgnoreCase)) ? null
                        : $"{stored.DisplayName}: '{value}' is not one of {string.Join(", ", bounds.Select(b => b.Value))}";
                case "Int":
                    if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l)) return $"{stored.DisplayName}: '{value}' is not a whole number";
                    if (min != null && l < long.Parse(min, CultureInfo.InvariantCulture) || max != null && l > long.Parse(max, CultureInfo.InvariantCulture))
                        return $"{stored.DisplayName}: {value} is outside {min}..{max}";
                    return null;
                case "Double":
                    if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return $"{stored.DisplayName}: '{value}' is not a number";
                    if (min != null && d < double.Parse(min, CultureInfo.InvariantCulture) || max != null && d > double.Parse(max, CultureInfo.InvariantCulture))
                        return $"{stored.DisplayName}: {value} is outside {min}..{max}";
                    return null;
                case "Boolean":
                    return bool.TryParse(value, out _) ? null : $"{stored.DisplayName}: '{value}' is not True or False";
                case "Resolution":
                    var parts = (value ?? "").Split('x', 'X');
                    return parts.Length == 2 && int.TryParse(parts[0], out var w) && int.TryParse(parts[1], out var h) && w > 0 && h > 0
                        ? null : $"{stored.DisplayName}: '{value}' is not WIDTHxHEIGHT";
                default:
                    return null;
            }
        }

        public ValidateResult Set(ConfigurationItem item)
        {
            var result = Validate(item);
            if (!result.ValidatedOk) return result;
            var target = Target(item, out var owner);
            Apply(target, item);
            result.ResultItem = owner.ToItem();
            return result;
        }

        private void Apply(Node node, ConfigurationItem item)
        {
            foreach (var p in item.Properties ?? new Property[0])
            {
                var stored = node.Properties.FirstOrDefault(s => s.Key == p.Key);
                if (stored != null && stored.IsSettable) stored.Value = p.Value;
            }
            if (item.EnableProperty != null) node.Enabled = item.EnableProperty.Enabled;
            if (node.Embedded.Count == 0 && node["Name"] != null) node.DisplayName = node["Name"];
            foreach (var child in item.Children ?? new ConfigurationItem[0])
            {
                var c = node.Embedded.FirstOrDefault(e => e.DisplayName == child.DisplayName);
                if (c != null) Apply(c, child);
            }
        }

        #endregion

        #region Invoke

        public ConfigurationItem Invoke(ConfigurationItem item, string methodId)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            var method = Methods.FirstOrDefault(m => m.Id == methodId)
                ?? throw new MethodAccessException($"Method {methodId} not available");
            var target = Find(item.Path);

            if (item.ItemType != "InvokeInfo")
            {
                if (!method.ItemTypes.Contains(target.ItemType))
                    throw new MethodAccessException($"Method {methodId} not available on {target.ItemType}");
                var state = new FormState { Stage = -1 };
                var values = new Dictionary<string, string>();
                return Advance(method, target, new List<Property>(), values, state, execute: false);
            }

            // A submitted form: its values, then the next stage or the run.
            if (!forms.TryGetValue(item, out var formState))
                formState = new FormState { Stage = method.Stages.Count - 1 };
            var props = (item.Properties ?? new Property[0]).Select(p => p.Clone()).ToList();
            var submitted = props.ToDictionary(p => p.Key, p => p.Value);
            if (formState.Required.Any(k => string.IsNullOrEmpty(submitted.TryGetValue(k, out var v) ? v : null)))
                return Form(method, target, props, new FormState { Stage = formState.Stage, Required = formState.Required });
            foreach (var p in props)
            {
                if (p.ValueType == "Enum" && !string.IsNullOrEmpty(p.Value) && !p.ValueTypeInfos.Any(v => v.Value == p.Value))
                    return Result("Error", $"{p.DisplayName}: '{p.Value}' is not an allowed value");
            }
            return Advance(method, target, props, submitted, new FormState { Stage = formState.Stage, Required = new HashSet<string>(formState.Required) }, execute: true);
        }

        private ConfigurationItem Advance(MethodDef method, Node target, List<Property> props, Dictionary<string, string> values, FormState state, bool execute)
        {
            int next = state.Stage + 1;
            while (next < method.Stages.Count)
            {
                List<Property> fields;
                try { fields = method.Stages[next](target, values).ToList(); }
                catch (InvalidOperationException e) { return Result("Error", e.Message); }
                if (fields.Count == 0 && method.SkipWhenEmpty.Contains(next)) { next++; continue; }
                foreach (var f in fields)
                {
                    props.RemoveAll(p => p.Key == f.Key);
                    props.Add(f);
                    if (f.IsSettable && string.IsNullOrEmpty(f.Value) && !method.Optional.Contains(f.Key)) state.Required.Add(f.Key);
                }
                state.Stage = next;
                return Form(method, target, props, state);
            }
            if (!execute)
                return Form(method, target, props, state);
            try
            {
                var result = Run(method.Id, target, values) ?? new ConfigurationItem();
                var item = Result("Success", null);
                item.Path = result.Path ?? "";
                item.Properties = (result.Properties ?? new Property[0]).Concat(item.Properties).ToArray();
                item.Children = result.Children ?? new ConfigurationItem[0];
                item.ChildrenFilled = true;
                return item;
            }
            catch (InvalidOperationException e)
            {
                return Result("Error", e.Message);
            }
        }

        private ConfigurationItem Form(MethodDef method, Node target, List<Property> props, FormState state)
        {
            var form = new ConfigurationItem
            {
                Path = target.Path,
                ParentPath = target.ParentPath,
                ItemType = "InvokeInfo",
                DisplayName = method.DisplayName,
                Properties = props.ToArray(),
                MethodIds = new[] { method.Id }
            };
            forms.Add(form, state);
            return form;
        }

        private static ConfigurationItem Result(string state, string error)
        {
            var props = new List<Property> { P("State", state, "String", "State") };
            if (error != null) props.Add(P("ErrorText", error, "String", "Error"));
            return new ConfigurationItem { Path = "", ItemType = "InvokeResult", DisplayName = "Result", Properties = props.ToArray() };
        }

        #endregion
    }
}
