/*
 * Pulls out the changes newer than the current version from a plain-text release-notes file. The
 * constructor runs the whole parse, so ChangeList is complete once the object exists. First the
 * text is cut down to the relevant section and wrapped lines are joined. Then each "- " line
 * becomes a change whose type comes from bracket tags in its text.
 */
namespace GarlaLio.UpdateNotification
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;

    internal class ReleaseNotesParser
    {
        private readonly Version currentVersion;

        public ReleaseNotesParser(string releaseNotes, Version currentVersion)
        {
            this.currentVersion = currentVersion;
            this.ChangeList = new List<ReleaseNoteChange>();
            this.Parse(releaseNotes);
        }

        public List<ReleaseNoteChange> ChangeList { get; }

        private void Parse(string releaseNotes)
        {
            var newChangesSection = this.GetNewChangesSection(releaseNotes);
            this.ChangeList.AddRange(this.ParseChangesText(newChangesSection));
        }

        private string GetNewChangesSection(string releaseNotes)
        {
            // Headers must begin a line and have the form "Changes since version X". X is captured
            // so it can be compared with the current version.
            var sectionHeaderRegex = new Regex(@"^Changes since version (.+)", RegexOptions.Multiline);
            var versionSectionMatches = sectionHeaderRegex.Matches(releaseNotes);
            if (versionSectionMatches.Count > 0)
            {
                var startIndex = versionSectionMatches[0].Index; // Start of change list (header row).
                var endIndex = releaseNotes.Length;              // End of change list = end of file or next version header row.
                var i = 0;
                foreach (Match m in versionSectionMatches)
                {
                    // The first header is never a stopping point; it always begins the kept text.
                    // Example with current version 2.3 and headers 2.5, 2.4, 2.2: 2.4 is not
                    // older, so scanning continues, and the section ends at the 2.2 header.
                    // Headers whose version fails to parse are passed over. When the text has no
                    // header at all, the whole text is kept.
                    if (i++ <= 0)
                    {
                        continue;
                    }

                    if (Version.TryParse(m.Groups[1].Value, out var parsedVersionNr) && parsedVersionNr < this.currentVersion)
                    {
                        endIndex = m.Index;
                        break;
                    }
                }

                releaseNotes = releaseNotes.Substring(startIndex, endIndex - startIndex).Trim();
            }

            // Combine wrapped lines into one and remove leading whitespaces.
            return Regex.Replace(releaseNotes, @" ?\r\n^  ?", " ", RegexOptions.Multiline);
        }

        private IEnumerable<ReleaseNoteChange> ParseChangesText(string changesText)
        {
            var changeList = new List<ReleaseNoteChange>();
            // With Multiline, $ matches before "\n" but not before "\r", so the captured text can
            // end in "\r". The Trim in ParseChangeText removes it.
            var changeRegex = new Regex(@"^-\s(.+)$", RegexOptions.Multiline);
            foreach (Match m in changeRegex.Matches(changesText))
            {
                var change = this.ParseChangeText(m.Groups[1].Value);
                if (change != null)
                {
                    changeList.Add(change);
                }
            }

            return changeList;
        }

        private ReleaseNoteChange ParseChangeText(string changeText)
        {
            var foundTags = new List<string>();
            // Any bracketed text counts as a tag, but only known tags are cut from the text. For
            // example, "[Fix] Crash [UI]" becomes "Crash [UI]" with type Fix.
            var tagsRegex = new Regex(@"\[[^\]]+\]");
            foreach (Match m in tagsRegex.Matches(changeText))
            {
                var tag = m.Value;
                foundTags.Add(tag);

                // We only want to remove known tags. JIRA ticket IDs should remain.
                if (this.IsKnownTag(m.Value))
                {
                    changeText = changeText.Replace(tag, string.Empty);
                }
            }

            // Trim removes the space left where a tag was cut, as well as any trailing "\r".
            return new ReleaseNoteChange(changeText.Trim(), this.GetChangeType(foundTags));
        }

        private bool IsKnownTag(string tag)
        {
            return this.GetChangeType(tag) != ReleaseNoteChangeType.Other;
        }

        private ReleaseNoteChangeType GetChangeType(List<string> tags)
        {
            // The first known tag decides the type, so "[Fix][Feature]" gives Fix. When no tag is
            // known, FirstOrDefault returns the enum's zero value.
            return tags.Select((t, index) => this.GetChangeType(t)).FirstOrDefault(t => t != ReleaseNoteChangeType.Other);
        }

        [Localizable(false)]
        private ReleaseNoteChangeType GetChangeType(string tag)
        {
            // The comparison is exact and case-sensitive, so a tag like "[fix]" counts as Other
            // and stays in the text.
            if (tag == "[Feature]")
            {
                return ReleaseNoteChangeType.Feature;
            }

            if (tag == "[Improvement]")
            {
                return ReleaseNoteChangeType.Improvement;
            }

            if (tag == "[Fix]")
            {
                return ReleaseNoteChangeType.Fix;
            }

            return ReleaseNoteChangeType.Other;
        }
    }
}
