/*
 * Turns layouts into display rows for a layout picker. Each row takes its name from the layout and
 * is flagged when it is the current layout. When the name contains something like "1920x1080", the
 * row also gets a width and height read from it. Create builds and sorts the rows, then asks
 * Recommend to pick at most one row for the given screen size and marks it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;

namespace FENLAVIK.UI.Model.Layout
{
    internal sealed class LayoutDisplayInfo
    {
        public WidgetLayout Layout { get; private set; }

        public string Name { get; private set; }

        public int? Width { get; private set; }

        public int? Height { get; private set; }

        public bool IsCurrent { get; set; }

        public bool IsRecommended { get; set; }

        public bool IsUserLayout { get; private set; }

        /// <summary>
        /// Empty when the name carried no resolution, so rows without one show a blank cell.
        /// </summary>
        public string ResolutionText
        {
            get
            {
                if (!Width.HasValue || !Height.HasValue)
                {
                    return "";
                }

                return string.Format("{0}x{1}", Width, Height);
            }
        }

        public string SourceText
        {
            get
            {
                return IsUserLayout ? "User" : "Built-in";
            }
        }

        public string CurrentText
        {
            get
            {
                return IsCurrent ? "Current" : "";
            }
        }

        public string RecommendedText
        {
            get
            {
                return IsRecommended ? "Recommended" : "";
            }
        }

        private LayoutDisplayInfo(WidgetLayout layout, string currentLayoutName)
        {
            Layout = layout;
            // Name drives everything else: the current-layout test, the resolution parse and the
            // sort order.
            Name = layout.ToString();
            IsUserLayout = layout.PathExists;
            // Case-insensitive, so "Wide" and "wide" both count as current.
            IsCurrent = string.Equals(Name, currentLayoutName, StringComparison.OrdinalIgnoreCase);

            // Only the first match counts: "Layout 1280x720" gives Width 1280 and Height 720,
            // while a name with no match leaves both null.
            Match resolution = ResolutionRegex.Match(Name);
            if (resolution.Success)
            {
                Width = int.Parse(resolution.Groups["width"].Value);
                Height = int.Parse(resolution.Groups["height"].Value);
            }
        }

        public static List<LayoutDisplayInfo> Create(IEnumerable<WidgetLayout> layouts, string currentLayoutName, Size screenSize)
        {
            List<LayoutDisplayInfo> result = layouts
                .Select(layout => new LayoutDisplayInfo(layout, currentLayoutName))
                .OrderBy(info => info.Width ?? int.MaxValue)
                .ThenBy(info => info.Height ?? int.MaxValue)
                .ThenBy(info => info.Name)
                .ToList();

            LayoutDisplayInfo recommended = Recommend(result, screenSize);
            if (recommended != null)
            {
                recommended.IsRecommended = true;
            }

            return result;
        }

        /// <summary>
        /// Tries three tiers in order: an exact size match, then the largest area that fits the
        /// screen (wider wins a tie), then the smallest area overall. It returns null only when no
        /// row has a resolution.
        /// </summary>
        public static LayoutDisplayInfo Recommend(IEnumerable<LayoutDisplayInfo> layouts, Size screenSize)
        {
            List<LayoutDisplayInfo> withResolution = layouts.Where(info => info.Width.HasValue && info.Height.HasValue).ToList();
            if (withResolution.Count == 0)
            {
                return null;
            }

            // The first exact match in input order wins; Create passes the sorted list, so ties go
            // to the earlier name.
            LayoutDisplayInfo exact = withResolution.FirstOrDefault(info => info.Width.Value == screenSize.Width && info.Height.Value == screenSize.Height);
            if (exact != null)
            {
                return exact;
            }

            // For a 1366x768 screen with 1280x720 and 1920x1080 rows there is no exact match, and
            // 1280x720 is picked as the only one that fits.
            LayoutDisplayInfo largestFit = withResolution
                .Where(info => info.Width.Value <= screenSize.Width && info.Height.Value <= screenSize.Height)
                .OrderByDescending(info => info.Width.Value * info.Height.Value)
                .ThenByDescending(info => info.Width.Value)
                .FirstOrDefault();
            if (largestFit != null)
            {
                return largestFit;
            }

            // Nothing fits here, so the smallest layout is taken as closest: on a 1024x600 screen
            // the same two rows give 1280x720.
            return withResolution
                .OrderBy(info => info.Width.Value * info.Height.Value)
                .ThenBy(info => info.Width.Value)
                .FirstOrDefault();
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Each side needs three to five digits, and the x between them may be upper or lower case
        /// and have spaces around it.
        /// </summary>
        private static readonly Regex ResolutionRegex = new Regex(@"(?<width>\d{3,5})\s*x\s*(?<height>\d{3,5})", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    }
}
