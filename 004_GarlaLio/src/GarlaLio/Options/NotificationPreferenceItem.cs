/*
 * Wraps each NotificationPreference value in an item that gives resource text for its label and
 * description, so the values can be listed and shown.
 */
using GarlaLio.UpdateNotification;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GarlaLio.Options {
    internal class NotificationPreferenceItem {
        public NotificationPreferenceItem(NotificationPreference notificationPreference) {
            Value = notificationPreference;
        }

        internal NotificationPreference Value { get; }

        /// <summary>
        /// Builds one item per enum value, in the order Enum.GetValues returns, which is sorted by
        /// underlying value.
        /// </summary>
        public static IEnumerable<NotificationPreferenceItem> GetAllItems() {
            var preferenceItems = new List<NotificationPreferenceItem>();
            foreach (var preference in Enum.GetValues(typeof(NotificationPreference))) {
                preferenceItems.Add(new NotificationPreferenceItem((NotificationPreference)preference));
            }

            return preferenceItems;
        }

        /// <summary>
        /// Gives the display label; values other than All, Major and None give an empty string.
        /// </summary>
        public override string ToString() {
            return Value switch {
                NotificationPreference.All => Properties.Resources.NotificationPreferenceAll,
                NotificationPreference.Major => Properties.Resources.NotificationPreferenceMajor,
                NotificationPreference.None => Properties.Resources.NotificationPreferenceNone,
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Gives the longer description text for the same values, with the same empty-string
        /// fallback.
        /// </summary>
        public string ToDescription() {
            return Value switch {
                NotificationPreference.All => Properties.Resources.NotificationPreferenceDescriptionAll,
                NotificationPreference.Major => Properties.Resources.NotificationPreferenceDescriptionMajor,
                NotificationPreference.None => Properties.Resources.NotificationPreferenceDescriptionNone,
                _ => string.Empty,
            };
        }
    }
}
