/*
 * Renders a set of CompatibilityData records as an HTML compatibility report with a title, an
 * embedded stylesheet, a feature table and a footnote block. The constructor encodes four
 * colorized status icons once as inline data-URI img tags, and every table cell reuses them.
 * CreateReport calls CreateFeatureView, which first builds the footnotes so that it knows the
 * footnote count. It then copies each record through PreProcessCompatibitlityData to mark
 * NotVerified client cells before WriteRow emits the row. Cell and row ids come from VerifyState,
 * and the stylesheet uses them to color results.
 */
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GarlaLio.CompatibilityTest
{
    [System.ComponentModel.Localizable(false)]
    internal class CompatibilityReportService
    {
        private readonly string okImgElement;
        private readonly string warningImgElement;
        private readonly string nokImgElement;
        private readonly string unknownImgElement;

        public CompatibilityReportService()
        {
            // The icon used for each state: a green check for OK, a blue info icon for warning, a
            // yellow warning icon for not OK, and a grey question mark for unknown.
            okImgElement = GetInlineImageElement(ImageManipulator.Colorize(Properties.Resources.Check_16x16, BrandColors.Green));
            warningImgElement = GetInlineImageElement(ImageManipulator.Colorize(Properties.Resources.Info_16x16, BrandColors.Blue4));
            nokImgElement = GetInlineImageElement(ImageManipulator.Colorize(Properties.Resources.Warning_16x16, BrandColors.Yellow4));
            unknownImgElement = GetInlineImageElement(ImageManipulator.Colorize(Properties.Resources.QuestionMark_16x16, BrandColors.Grey7));
        }

        [System.ComponentModel.Localizable(false)]
        public string CreateReport(IEnumerable<CompatibilityData> data, bool useLightTheme)
        {
            var strBld = new System.Text.StringBuilder();

            strBld.Append("<html><head>");
            strBld.Append("<title>");
            strBld.Append(Properties.Resources.CompatibilityReportTitle);
            strBld.Append("</title>");

            strBld.AppendLine(GetStyle(useLightTheme));
            // CreateFeatureView returns the table and hands the footnote text back through its out
            // parameter, which is appended afterwards in the footer div.
            strBld.Append(CreateFeatureView(data, out var footnotes));

            strBld.Append("</body></html>");
            strBld.Append("<div id=\"footer\">");
            strBld.Append(footnotes);
            strBld.Append("</div>");

            return strBld.ToString();
        }

        [System.ComponentModel.Localizable(false)]
        private string CreateFeatureView(IEnumerable<CompatibilityData> data, out string footnotes)
        {
            // Footnotes are built before the rows because each row's client marker needs the final
            // footnote count.
            footnotes = CreateFootnotes(data, out var footnoteCounter);

            var strBld = new System.Text.StringBuilder();

            strBld.Append("<table id=\"features\">");
            strBld.Append("<tr>");
            strBld.Append("<th width=\"10\"></th>");
            strBld.Append("<th width=\"250\">" + Properties.Resources.CompatibilityHeaderFeature + "</th>");
            strBld.Append("<th width=\"140\">" + Properties.Resources.CompatibilityHeaderServer + "</th>");
            strBld.Append("<th width=\"110\">" + Properties.Resources.CompatibilityHeaderSmartClient + "</th>");
            strBld.Append("<th width=\"130\">" + Properties.Resources.CompatibilityHeaderCCode + "</th>");
            strBld.Append("<th>" + Properties.Resources.CompatibilityHeaderComment + "</th>");
            strBld.Append("</tr>");
            // The second header row puts the requirements label over the server, client and CCode
            // columns and leaves the marker, feature and comment columns empty.
            strBld.Append("<tr>");
            strBld.Append("<td width=\"10\"></td><td></td>");
            strBld.Append("<th id=\"requirements\" colspan=\"3\">");
            strBld.Append(Properties.Resources.CompatibilityHeaderRequirements);
            strBld.Append("</th>");
            strBld.Append("<td></td>");
            strBld.Append("</tr>");
            foreach (var item in data)
            {
                WriteRow(strBld, PreProcessCompatibitlityData(item, footnoteCounter));
            }

            strBld.Append("</table>");

            return strBld.ToString();
        }

        /// <summary>
        /// The CCode footnote is always present and counts as footnote one. The client-version
        /// footnote is added only when some record's client check is NotVerified.
        /// </summary>
        private string CreateFootnotes(IEnumerable<CompatibilityData> data, out int numFootnotes)
        {
            numFootnotes = 1;
            var footnotes = Properties.Resources.CompatibilityFootnotesCCode;

            if (data.Any(d => d.ClientVersion.Result == VerifyState.NotVerified))
            {
                // The pre-increment makes this footnote number two, so its marker is two
                // asterisks.
                footnotes += "<br/>" + CreateFootnoteIndicator(++numFootnotes) + " " + string.Format(Properties.Resources.CompatibilityVerifyClientVersion, Properties.Resources.OptionsPluginDisplayName);
            }

            return footnotes;
        }

        private void WriteRow(System.Text.StringBuilder sb, CompatibilityData data)
        {
            sb.Append("<tr>");
            // The row header id marks the whole row as passing only when every requirement column
            // passes.
            if (IsFeatureOK(data))
            {
                sb.Append("<td id=\"row_header_ok\"></td>");
            }
            else
            {
                sb.Append("<td id=\"row_header\"></td>");
            }

            sb.Append("<td id=\"feature_name\">" + data.FeatureName + "</td>");
            sb.Append(GetVerifyDataCell(data.ServerVersion));
            sb.Append(GetVerifyDataCell(data.ClientVersion));
            sb.Append(GetVerifyDataCell(data.RequireCCode));
            sb.Append("<td id=\"comment\">" + data.Comment + "</td>");
            sb.Append("</tr>");
        }

        /// <summary>
        /// Returns a copy because the record's properties have private setters. Only a NotVerified
        /// client cell changes: it gets an asterisk marker matching the footnote count, capped at
        /// three.
        /// </summary>
        private CompatibilityData PreProcessCompatibitlityData(CompatibilityData data, int numFooters)
        {
            var clientVersion = data.ClientVersion;
            if (clientVersion.Result == VerifyState.NotVerified)
            {
                // Example: with a footnote count of 2, the value "2019 R2" becomes "2019 R2**".
                clientVersion = new VerifyData(clientVersion.Value + CreateFootnoteIndicator(Math.Min(numFooters, 3)), clientVersion.Result);
            }

            return new CompatibilityData(data.FeatureName, data.ServerVersion, clientVersion, data.RequireCCode, data.NonOptimizerUsers, data.Comment);
        }

        private bool IsFeatureOK(CompatibilityData data)
        {
            if (!IsRequirementVerified(data.ClientVersion))
            {
                return false;
            }

            if (!IsRequirementVerified(data.ServerVersion))
            {
                return false;
            }

            if (!IsRequirementVerified(data.RequireCCode))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An empty value means the feature has no requirement in that column, so it counts as met.
        /// A warning also counts as met, so only NotOK, NotVerified and NotApplicable fail a filled
        /// cell.
        /// </summary>
        private bool IsRequirementVerified(VerifyData data)
        {
            return string.IsNullOrEmpty(data.Value) || IsOkOrWarning(data);
        }

        private bool IsOkOrWarning(VerifyData data)
        {
            return data.Result == VerifyState.VerifiedOK || data.Result == VerifyState.VerifiedWarning;
        }

        private bool IsNotOkOrWarning(VerifyData data)
        {
            return data.Result == VerifyState.VerifiedNotOK || data.Result == VerifyState.VerifiedWarning;
        }

        /// <summary>
        /// Loads the base stylesheet from resources and appends the light-theme extension when
        /// requested. Any exception is tracked and gives an empty string, so the report still
        /// renders without styling.
        /// </summary>
        private string GetStyle(bool useLightTheme)
        {
            try
            {
                var reportStyle = Properties.Resources.ResourceManager.GetString("CompatibilityReport");
                if (useLightTheme)
                {
                    reportStyle += "\n" + Properties.Resources.ResourceManager.GetString("CompatibilityReportLightExtension");
                }

                return "<style>\n" + reportStyle + "\n</style>";
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Compatibility Report Style Error", ex);
                return string.Empty;
            }
        }

        private string GetVerifyDataCell(VerifyData data)
        {
            var strBld = "<td " + GetVersionDataCellId(data) + ">";

            // An icon is drawn only when the cell has text. NotVerified, NotApplicable and any
            // unlisted state all show the question mark.
            if (!string.IsNullOrEmpty(data.Value))
            {
                string img;
                switch (data.Result)
                {
                    case VerifyState.VerifiedOK:
                        img = okImgElement;
                        break;
                    case VerifyState.VerifiedWarning:
                        img = warningImgElement;
                        break;
                    case VerifyState.VerifiedNotOK:
                        img = nokImgElement;
                        break;
                    case VerifyState.NotVerified:
                    case VerifyState.NotApplicable:
                    default:
                        img = unknownImgElement;
                        break;
                }

                strBld += "<div id=\"check\">" + img + "</div>";
            }

            // The value div is written even when it is empty, so every row keeps the same number
            // of cells.
            strBld += "<div>" + data.Value + "</div>";
            strBld += "</td>";
            return strBld;
        }

        /// <summary>
        /// Only OK and NotOK cells get an id. Warning, unverified and not-applicable cells fall
        /// back to default styling.
        /// </summary>
        private string GetVersionDataCellId(VerifyData data)
        {
            switch (data.Result)
            {
                case VerifyState.VerifiedOK:
                    return "id=\"verified_ok\"";
                case VerifyState.VerifiedNotOK:
                    return "id=\"verified_nok\"";
                case VerifyState.VerifiedWarning:
                case VerifyState.NotVerified:
                case VerifyState.NotApplicable:
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Saves the image in its own raw format and base64-encodes the bytes into a data URI, so
        /// the report needs no separate image files.
        /// </summary>
        private string GetInlineImageElement(System.Drawing.Image image)
        {
            var base64ImageRepresentation = "<img src=\"data:image/png;base64,";
            using (var ms = new MemoryStream())
            {
                image.Save(ms, image.RawFormat);
                base64ImageRepresentation += Convert.ToBase64String(ms.ToArray());
            }

            base64ImageRepresentation += "\">";
            return base64ImageRepresentation;
        }

        private string CreateFootnoteIndicator(int order)
        {
            // Returns one asterisk per footnote number. For example, order 3 gives "***".
            return new string('*', order);
        }
    }
}
