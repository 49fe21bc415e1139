using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.ConfigurationAPI;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// A folder (device group) a device is shown in.
    /// </summary>
    internal class Folder
    {
        public Folder(string name, Folder parent = null)
        {
            Name = name;
            Parent = parent;
        }

        public string Name { get; }

        public Folder Parent { get; }
    }

    /// <summary>
    /// One camera group of the configuration tree, linked to the group it sits in. Equal when the
    /// ids are equal, so chains of groups can be merged.
    /// </summary>
    internal class FolderData : IEquatable<FolderData>
    {
        /// <summary>
        /// Takes id and name from the group item; the parent is the group in folderList whose
        /// path is the item's parent path (Guid.Empty for a top-level group).
        /// </summary>
        public FolderData(ConfigurationItem item, List<FolderData> folderList)
        {
            Id = GetId(item.Path);
            Name = item.DisplayName;
            Path = item.Path;
            ParentId = folderList?.LastOrDefault(f => f.Path == item.ParentPath)?.Id ?? Guid.Empty;
        }

        public Guid Id { get; }

        public Guid ParentId { get; }

        public string Name { get; }

        public string Path { get; }

        public bool Equals(FolderData other)
        {
            return other != null && Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FolderData);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        /// <summary>
        /// "CameraGroup[guid]" gives the guid; a path without one gives Guid.Empty.
        /// </summary>
        private static Guid GetId(string path)
        {
            var id = new ConfigurationItemPath(path).Id;
            return Guid.TryParse(id, out var guid) ? guid : Guid.Empty;
        }
    }
}
