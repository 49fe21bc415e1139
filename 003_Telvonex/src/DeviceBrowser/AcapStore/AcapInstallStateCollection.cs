namespace Telvonex.DeviceBrowser.AcapStore {
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    
    
    [DataContract]
    public class AcapInstallStateCollection {
        public AcapInstallStateCollection() {
            this.States = new List<AcapInstallState>();
        }
        
        [DataMember]
        public List<AcapInstallState> States {
            get;
            set;
        }
        
        /// <summary>
        /// Updates ACAP install state collection and returns True if any state was updated, otherwise false
        /// </summary>
        /// <param name="newStates"></param>
        /// <returns>A boolean indicating if any state was updated.</returns>
        public bool UpdateStates(IList<AcapInstallState> newStates) {
            bool anyUpdatedStates = false;
            foreach (AcapInstallState newState in newStates) {
                // Devices are matched by serial number only, so a list holding two states with the
                // same serial keeps updating the first.
                int index = this.States.FindIndex ((s) => {
                    return (s.DeviceSerialNumber == newState.DeviceSerialNumber);
                });
                if (index >= 0) {
                    // An incoming state replaces the stored one only when it is strictly newer and
                    // actually differs; an equal timestamp is ignored even if the content changed.
                    if ((newState.Timestamp > this.States [index].Timestamp) && !this.IsStatesEqual (this.States [index], newState)) {
                        this.States [index] = CreateNewState (this.States [index], newState);
                        anyUpdatedStates = true;
                    }
                    continue;
                }
                // A serial number not seen before is appended as is, without the architecture
                // carry-over applied to replacements.
                this.States.Add (newState);
                anyUpdatedStates = true;
            }
            return anyUpdatedStates;
        }

        private AcapInstallState CreateNewState (AcapInstallState oldState, AcapInstallState newState)
        {
            // The result is built from the new state, so everything except an empty architecture
            // comes from the update.
            AcapInstallState retNewState = new AcapInstallState (newState);
            // If the update doesn't have an Architecture but the oldState does, we want to keep that architecture.
            if (string.IsNullOrEmpty (retNewState.Architecture)) {
                retNewState.Architecture = oldState.Architecture;
            }
            return retNewState;
        }

        /// <summary>
        /// Treats the version lists as sets: counts must match and every new version must exist in
        /// the old list, so order does not matter.
        /// </summary>
        private bool IsStatesEqual (AcapInstallState oldState, AcapInstallState newState)
        {
            // Check if the count is different.
            if (newState.AcapVersionList.Count != oldState.AcapVersionList.Count) {
                return false;
            }
            // Check if oldState contains all ACAPs from newState. As we have checked the size first we already know it will
            // be large enough to contain the ACAPs in newState.
            foreach (AcapVersion version in newState.AcapVersionList) {
                if (!oldState.AcapVersionList.Exists((v) => {
                    return v.Equals(version);
                })) {
                    return false;
                }
            }
            // Check if the architecture is different.
            if (!string.IsNullOrEmpty(newState.Architecture) && (newState.Architecture != oldState.Architecture)) {
                return false;
            }
            // No differences, just return.
            return true;
        }
    }

    /// <summary>
    /// Written to and read from XML by AcapUpdateHandler, so the property must stay public with a
    /// settable type.
    /// </summary>
    [Serializable]
    public class UpdateSettings {
        public UpdateSettings() {
            ForgottenVersions = new HashSet<AcapVersion>();
        }

        public HashSet<AcapVersion> ForgottenVersions { get; set; }
    }
}
