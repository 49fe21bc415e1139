// Stand-in for the host SDK's configuration API data types (namespace VideoOS.ConfigurationAPI): the items of
// the management server's configuration tree with their properties, enum value lists and enable state, the
// method descriptions, validation results, item paths, the fault types the server raises and the token helper
// base class. Plain data; the tree and its methods are in ConfigurationService.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace VideoOS.ConfigurationAPI
{
    /// <summary>One item of the configuration tree (a server, folder, hardware, device, settings page, method form...).</summary>
    public class ConfigurationItem
    {
        public string Path { get; set; }
        public string ParentPath { get; set; }
        public string ItemType { get; set; }
        public string DisplayName { get; set; }
        public Property[] Properties { get; set; } = new Property[0];
        public ConfigurationItem[] Children { get; set; } = new ConfigurationItem[0];
        /// <summary>True when Children holds the item's children (else they are read with GetChildItems).</summary>
        public bool ChildrenFilled { get; set; }
        public EnableProperty EnableProperty { get; set; } = new EnableProperty();
        /// <summary>Ids of the methods that can be invoked on this item.</summary>
        public string[] MethodIds { get; set; } = new string[0];

        /// <summary>Deep copy, so that a caller's changes reach the server only through SetItem / InvokeMethod.</summary>
        public ConfigurationItem Clone()
        {
            return new ConfigurationItem
            {
                Path = Path,
                ParentPath = ParentPath,
                ItemType = ItemType,
                DisplayName = DisplayName,
                Properties = Properties?.Select(p => p.Clone()).ToArray(),
                Children = Children?.Select(c => c.Clone()).ToArray(),
                ChildrenFilled = ChildrenFilled,
                EnableProperty = EnableProperty == null ? null : new EnableProperty { Enabled = EnableProperty.Enabled, UIToFollow = EnableProperty.UIToFollow },
                MethodIds = MethodIds?.ToArray()
            };
        }

        public override string ToString()
        {
            var props = Properties == null ? "" : string.Join(", ", Properties.Select(p => p.Key + "=" + p.Value));
            return $"{ItemType} '{DisplayName}' ({Path}) [{props}]";
        }
    }

    /// <summary>One setting of an item: a key, a shown name, a value as text and its type.</summary>
    public class Property
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }
        public string Value { get; set; }
        /// <summary>"String", "Enum", "Int", "Double", "Boolean", "Path", "Time"...</summary>
        public string ValueType { get; set; } = "String";
        /// <summary>For "Enum": the allowed values (Name shown, Value stored). For "Int"/"Double": MinValue / MaxValue.</summary>
        public ValueTypeInfo[] ValueTypeInfos { get; set; } = new ValueTypeInfo[0];
        public bool IsSettable { get; set; } = true;
        public string ToolTipTranslationId { get; set; }

        public Property Clone()
        {
            return new Property
            {
                Key = Key,
                DisplayName = DisplayName,
                Value = Value,
                ValueType = ValueType,
                ValueTypeInfos = ValueTypeInfos?.Select(v => new ValueTypeInfo { Name = v.Name, Value = v.Value }).ToArray(),
                IsSettable = IsSettable,
                ToolTipTranslationId = ToolTipTranslationId
            };
        }

        public override string ToString() => Key + "=" + Value;
    }

    /// <summary>One allowed value of an enum property (or a MinValue / MaxValue bound).</summary>
    public class ValueTypeInfo
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>Enabled state of an item.</summary>
    public class EnableProperty
    {
        public bool Enabled { get; set; } = true;
        public string UIToFollow { get; set; }
    }

    /// <summary>A method of the configuration API.</summary>
    public class MethodInfo
    {
        public string MethodId { get; set; }
        public string DisplayName { get; set; }
    }

    /// <summary>One failed property of a validation.</summary>
    public class ErrorInfo
    {
        public string ErrorProperty { get; set; }
        public string ErrorText { get; set; }
        public string ErrorTextId { get; set; }
        public override string ToString() => ErrorProperty + ": " + ErrorText;
    }

    /// <summary>Outcome of ValidateItem / SetItem; ResultItem is the item as saved.</summary>
    public class ValidateResult
    {
        public bool ValidatedOk { get; set; }
        public ConfigurationItem ResultItem { get; set; }
        public ErrorInfo[] ErrorResults { get; set; } = new ErrorInfo[0];

        public override string ToString()
        {
            return ValidatedOk ? "OK" : string.Join("; ", (ErrorResults ?? new ErrorInfo[0]).Select(e => e.ToString()));
        }
    }

    /// <summary>
    /// A parsed item path: "Camera[guid]" gives ItemType "Camera" and Id "guid"; "/RoleFolder" gives ItemType
    /// "RoleFolder"; "Hardware[guid]/CameraFolder" gives ParentItemType "Hardware", Id "guid", ItemType "CameraFolder".
    /// </summary>
    public class ConfigurationItemPath
    {
        public ConfigurationItemPath(string path)
        {
            Path = path ?? "";
            var p = Path.TrimStart('/');
            var slash = p.IndexOf('/');
            string head = slash >= 0 ? p.Substring(0, slash) : p;
            string tail = slash >= 0 ? p.Substring(slash + 1) : null;
            var open = head.IndexOf('[');
            if (open >= 0 && head.EndsWith("]"))
            {
                ItemType = head.Substring(0, open);
                Id = head.Substring(open + 1, head.Length - open - 2);
            }
            else
            {
                ItemType = head;
                Id = "";
            }
            if (tail != null)
            {
                ParentItemType = ItemType;
                ItemType = tail;
            }
        }

        public string Path { get; }
        public string ItemType { get; }
        public string Id { get; }
        public string ParentItemType { get; }
        public bool IsFolder => ItemType.EndsWith("Folder");

        public override string ToString() => Path;
    }

    /// <summary>The details carried by the server's faults (FaultException&lt;T&gt;).</summary>
    [DataContract]
    public class ConfigurationFaultException
    {
        [DataMember] public string Message { get; set; }

        [DataContract] public class ArgumentExceptionFault : ConfigurationFaultException { }
        [DataContract] public class ArgumentNullExceptionFault : ConfigurationFaultException { }
        [DataContract] public class PathNotFoundExceptionFault : ConfigurationFaultException { }
        [DataContract] public class UnauthorizedAccessFault : ConfigurationFaultException { }
        [DataContract] public class ServerExceptionFault : ConfigurationFaultException { }
    }

    /// <summary>Gives the token the client sends with its calls to the configuration API.</summary>
    public abstract class TokenHelper
    {
        public abstract string GetToken();
        public abstract bool ValidateToken(string token);
    }
}
