// Stand-in for the host SDK's plug-in definition (VideoOS.Platform.PluginDefinition) and the namespace
// VideoOS.Platform.Admin: the administrator's item nodes and item managers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Client;

namespace VideoOS.Platform
{
    /// <summary>What a plug-in hands the host: its identity and the parts it adds to each application.</summary>
    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public virtual string Manufacturer => "";
        public virtual string VersionString => "1.0.0.0";
        public abstract Image Icon { get; }
        public virtual Guid SharedNodeId => Guid.Empty;
        public virtual string SharedNodeName => "";
        public virtual AdminPlacementHint AdminPlacementHint => AdminPlacementHint.Default;

        public abstract void Init();
        public abstract void Close();

        public virtual List<string> PluginDefinedMessageIds => null;
        public virtual List<SecurityAction> SecurityActions { get; set; }
        public virtual List<ItemNode> ItemNodes => null;
        public virtual UserControl GenerateUserControl() => null;
        public virtual bool UserControlFillEntirePanel => false;
        public virtual bool IncludeInExport => false;
        public virtual List<ViewItemPlugin> ViewItemPlugins => null;
        public virtual List<ViewItemToolbarPlugin> ViewItemToolbarPlugins => null;
        public virtual List<OptionsDialogPlugin> OptionsDialogPlugins => null;
        public virtual List<SidePanelPlugin> SidePanelPlugins => null;
        public virtual Collection<SettingsPanelPlugin> SettingsPanelPlugins => null;
        public virtual List<VideoOS.Platform.Search.SearchAgentPlugin> SearchAgentPlugins => null;
        public virtual List<VideoOS.Platform.Search.SearchUserControlsPlugin> SearchUserControlsPlugins => null;
        public virtual ExportManager GenerateExportManager(ExportParameters exportParameters) => null;
    }
}

namespace VideoOS.Platform.Admin
{
    public enum Category { Unknown, Properties, Server, Hardware, Device, Text }
    public enum ItemsAllowed { None, One, Many }

    /// <summary>A node the plug-in adds to the administrator's tree, with the manager of its items.</summary>
    public class ItemNode
    {
        public ItemNode(Guid kind, Guid parentKind, string sectionName, Image sectionIcon, string itemName, Image itemIcon,
            Category category, bool includeInExport, ItemsAllowed itemsAllowed, ItemManager itemManager)
        {
            Kind = kind; ParentKind = parentKind; SectionName = sectionName; SectionIcon = sectionIcon; ItemName = itemName;
            ItemIcon = itemIcon; Category = category; IncludeInExport = includeInExport; ItemsAllowed = itemsAllowed; ItemManager = itemManager;
        }
        public Guid Kind { get; }
        public Guid ParentKind { get; }
        public string SectionName { get; }
        public Image SectionIcon { get; }
        public string ItemName { get; }
        public Image ItemIcon { get; }
        public Category Category { get; }
        public bool IncludeInExport { get; }
        public ItemsAllowed ItemsAllowed { get; }
        public ItemManager ItemManager { get; }
    }

    /// <summary>Shows and saves the items of a node in the administrator.</summary>
    public abstract class ItemManager
    {
        public virtual UserControl GenerateDetailUserControl() => null;
        public virtual void ReleaseUserControl() { }
        /// <summary>
        /// This stub's FillUserControl takes no argument, unlike the SDK's, which is passed the
        /// item whose details the control shows.
        /// </summary>
        public virtual void FillUserControl() { }
        public virtual bool ValidateAndSaveUserControl() => true;
    }
}
