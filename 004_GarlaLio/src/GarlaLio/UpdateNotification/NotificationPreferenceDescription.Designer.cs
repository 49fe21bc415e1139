namespace GarlaLio.UpdateNotification {
    
    
    internal static class NotificationPreferenceDescription {
        
        /// <summary>
        ///   Returns the resource string describing the preference.
        /// </summary>
        public static string AsDisplayString(this NotificationPreference preference) {
            switch (preference) {
                case NotificationPreference.All: return Properties.Resources.NotificationPreferenceDescriptionAll;
                case NotificationPreference.Major: return Properties.Resources.NotificationPreferenceDescriptionMajor;
                case NotificationPreference.None: return Properties.Resources.NotificationPreferenceDescriptionNone;
                default: return string.Empty;
            }
        }
    }
}
