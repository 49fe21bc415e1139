/*
 * Turns a list of release-note changes into read-only text for a window whose caption names the
 * running version. The constructor must lay out the designer controls before filling them, because
 * whatIsNewTextBox is null until InitializeComponent has run. The text is built as one section per
 * change type, and a section appears only when that type has at least one change.
 */
namespace GarlaLio.UpdateNotification
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Telvonex.OptimizerCommon;

    using GarlaLio.Properties;

    public partial class FullReleaseWindow : Telvonex.OptimizerCommon.UI.OptimizerForm
    {
        public FullReleaseWindow(List<ReleaseNoteChange> getReleaseNoteChanges)
        {
            this.InitializeComponent();
            this.SetFullChangeLog(getReleaseNoteChanges);
        }

        public void SetFullChangeLog(IEnumerable<ReleaseNoteChange> releaseNotesFromLatestVersion)
        {
            this.Text = string.Format(Resources.FullRelNotes, Settings.CurrentVersion);
            // The incoming sequence is materialized once here, so a lazy source is not run again
            // for each section.
            var enumerable = releaseNotesFromLatestVersion.ToList();
            this.whatIsNewTextBox.Text = this.CreateWhatIsNewText(enumerable);
        }

        [System.ComponentModel.Localizable(false)]
        private string CreateWhatIsNewText(IEnumerable<ReleaseNoteChange> changes)
        {
            try
            {
                // A non-array input is copied once, and the same array feeds all four section
                // passes. The section order is fixed: features, improvements, fixes, then other.
                // An empty list produces an empty string.
                var changesArr = changes as ReleaseNoteChange[] ?? changes.ToArray();
                return this
                           .GetChangeListForType(changesArr, ReleaseNoteChangeType.Feature, "== NEW FEATURES ==")
                       + this.GetChangeListForType(changesArr, ReleaseNoteChangeType.Improvement, "== IMPROVEMENTS ==")
                       + this.GetChangeListForType(changesArr, ReleaseNoteChangeType.Fix, "== FIXES ==")
                       + this.GetChangeListForType(changesArr, ReleaseNoteChangeType.Other, "== OTHER ==");
            }
            catch (Exception exception)
            {
                // Any exception while building the text, such as a null entry, is tracked and
                // replaced by a localized error message, so the form still opens.
                Tracker.Instance.TrackError("Failed Build What's New", exception);
                return Resources.FullRelNotesError;
            }
        }

        private string GetChangeListForType(IEnumerable<ReleaseNoteChange> changes, ReleaseNoteChangeType type, string header)
        {
            // Changes keep their input order. For example, two Fix entries become the header line,
            // then "- first" and "- second", then a blank line that separates this section from
            // the next.
            var changesForType = changes.Where(c => c.Type == type).ToList();
            if (changesForType.Any())
            {
                var sb = new StringBuilder();
                sb.AppendLine(header);
                changesForType.ForEach(c => sb.AppendLine("- " + c.Text));
                sb.AppendLine();
                return sb.ToString();
            }

            return string.Empty;
        }
    }
}
