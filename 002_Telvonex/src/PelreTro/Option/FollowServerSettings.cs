/*
 * Defines a data-contract settings record made of two dictionaries, Guid to Point and string to
 * string. It also defines a service that stores that record through its base store class under a
 * fixed Guid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml.Serialization;
using Telvonex.OptimizerCommon.Persistence;

namespace PelreTro.Option
{
    [DataContract]
    public class FollowServerSettings
    {
        /// <summary>
        /// DataContractSerializer does not run property initializers, so a deserialized record can
        /// hold null here if the member is absent from the stored data.
        /// </summary>
        [DataMember]
        public Dictionary<Guid, Point> CustomTransformRollPitch { get; set; } = new Dictionary<Guid, Point>();

        [DataMember]
        public Dictionary<string, string> Position { get; set; } = new Dictionary<string, string>();
    }

    class FollowServerSettingsService : MilestoneObjectStoreService<FollowServerSettings>
    {
        public FollowServerSettingsService()
            : base(new Guid("14E0810C-C4CD-49C1-B3F2-D0E0E47F7171"), false) { }
    }
}
