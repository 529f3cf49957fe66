/*
 * Holds the application's shared fonts, colours, brushes and pixel sizes as static members. Every
 * font helper goes through CreateFont, which builds a new point-sized Font on each call and wraps
 * construction failures with the requested family, size and style. The colour fields start with a
 * base palette, followed by role-specific fields that mostly alias those base colours or reuse
 * their RGB values with an alpha channel. Apart from the two font-name constants, all fields are
 * mutable statics set once in declaration order, so an alias captures the value its source had at
 * that moment.
 */
using System;
using System.Drawing;

namespace FENLAVIK.UI
{
    public class Theme
    {
        /// <summary>
        /// Constants are compiled into the code that uses them, so another assembly picks up a
        /// changed name only after it is rebuilt.
        /// </summary>
        public const string FontFamily = "Segoe UI";
        public const string MonoFontFamily = "Consolas";

        /// <summary>
        /// Each call allocates a new Font that the caller owns and must dispose. The 8.75 default
        /// is in points because CreateFont passes GraphicsUnit.Point.
        /// </summary>
        public static Font UiFont(float size = 8.75f, FontStyle style = FontStyle.Regular)
        {
            return CreateFont(FontFamily, size, style);
        }

        /// <summary>
        /// Uses the same 8.75 default as UiFont, but fixes the style to Bold instead of taking it
        /// as a parameter.
        /// </summary>
        public static Font UiBoldFont(float size = 8.75f)
        {
            return UiFont(size, FontStyle.Bold);
        }

        public static Font TelemetryFont(float size = 22f, FontStyle style = FontStyle.Regular)
        {
            // The family is a literal rather than a constant, so changing FontFamily does not
            // affect it. Its 22-point default is much larger than the 8.75 used by the other
            // helpers.
            return CreateFont("Segoe UI Semilight", size, style);
        }

        public static Font MonoFont(float size = 8.75f, FontStyle style = FontStyle.Regular)
        {
            return CreateFont(MonoFontFamily, size, style);
        }

        private static Font CreateFont(string family, float size, FontStyle style)
        {
            // Any exception from the Font constructor is rethrown as InvalidOperationException
            // with the original exception as InnerException. For example, a failing UiBoldFont()
            // produces the message "Failed to create font [Segoe UI 8.75pt Bold]".
            try
            {
                return new Font(family, size, style, GraphicsUnit.Point);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Failed to create font [" + family + " " + size + "pt " + style + "]", ex);
            }
        }

        // Shared application canvas and surface palette.
        public static Color Canvas = Color.FromArgb(18, 20, 23);
        /// <summary>
        /// The three-argument FromArgb gives opaque colours (alpha 255). The four-argument form
        /// used further down takes alpha first, so FromArgb(112, 168, 224, 238) is drawn at 112/255
        /// opacity.
        /// </summary>
        public static Color Surface = Color.FromArgb(31, 34, 39);
        public static Color SurfaceRaised = Color.FromArgb(39, 43, 49);
        public static Color SurfaceSunken = Color.FromArgb(13, 15, 18);
        public static Color SurfaceHeader = Color.FromArgb(43, 48, 55);
        public static Color SurfaceInput = Color.FromArgb(222, 227, 231);
        public static Color SettingsGridRow = Color.FromArgb(34, 38, 43);
        public static Color SettingsGridAltRow = Color.FromArgb(38, 42, 48);
        public static Color SettingsGridSection = Color.FromArgb(41, 48, 55);
        public static Color SettingsGridDivider = Color.FromArgb(55, 63, 72);
        public static Color SettingsGridDisabled = Color.FromArgb(82, 90, 98);
        public static Color DirtyInputBackColor = Color.FromArgb(238, 177, 83);
        public static Color TextPrimary = Color.FromArgb(239, 244, 248);
        public static Color TextSecondary = Color.FromArgb(185, 196, 205);
        public static Color TextMuted = Color.FromArgb(130, 144, 154);
        public static Color TextOnLight = Color.FromArgb(23, 27, 31);
        public static Color BorderSubtle = Color.FromArgb(60, 67, 75);
        public static Color BorderStrong = Color.FromArgb(83, 94, 105);
        public static Color FocusRing = Color.FromArgb(0, 188, 235);
        public static Color AccentTelemetry = Color.FromArgb(0, 176, 230);
        public static Color AccentTelemetrySoft = Color.FromArgb(19, 93, 118);
        public static Color AccentSelection = Color.FromArgb(0, 136, 184);
        public static Color NavigationBack = Color.FromArgb(24, 27, 31);
        public static Color NavigationSearchBack = Color.FromArgb(14, 16, 20);
        public static Color NavigationSearchBorder = Color.FromArgb(58, 66, 75);
        public static Color NavigationRowHover = Color.FromArgb(38, 44, 51);
        public static Color NavigationRowSelected = Color.FromArgb(0, 96, 132);
        /// <summary>
        /// Color is a struct, so an alias copies the value at type initialisation; assigning
        /// AccentTelemetry later leaves this field at (0, 176, 230). Static initialisers run top to
        /// bottom, so an alias must appear after its source, or it reads Color.Empty.
        /// </summary>
        public static Color NavigationRowSelectedBorder = AccentTelemetry;
        public static Color NavigationCategoryText = Color.FromArgb(236, 242, 247);
        public static Color NavigationItemText = Color.FromArgb(214, 223, 231);
        public static Color NavigationMutedText = TextMuted;
        public static Color NavigationCountText = Color.FromArgb(146, 161, 173);
        public static Color NavigationChevron = Color.FromArgb(156, 172, 184);
        public static Color NavigationScrollbarTrack = Color.FromArgb(20, 23, 27);
        public static Color NavigationScrollbarThumb = Color.FromArgb(72, 83, 94);
        public static Color NavigationScrollbarThumbHover = Color.FromArgb(104, 119, 132);
        public static Color NavigationScrollbarThumbPressed = AccentTelemetry;
        public static Color StatusOk = Color.FromArgb(0, 164, 127);
        public static Color StatusInfo = Color.FromArgb(0, 136, 184);
        public static Color StatusWarning = Color.FromArgb(229, 164, 45);
        public static Color StatusCritical = Color.FromArgb(211, 64, 72);
        public static Color StatusInactive = Color.FromArgb(63, 70, 78);
        public static int WidgetBorderSize = 2;
        public static int WidgetHeaderHeight = 28;
        public static int ControlPadding = 6;
        public static int NavigationWidth = 244;
        public static int NavigationRowHeight = 32;
        public static int NavigationIndent = 18;
        public static int NavigationIconSize = 18;
        public static int NavigationScrollbarWidth = 10;
        /// <summary>
        /// Together the three settings-grid widths come to 152 + 260 + 20 = 432.
        /// </summary>
        public static int SettingsGridLabelWidth = 152;
        public static int SettingsGridValueWidth = 260;
        public static int SettingsGridHelpWidth = 20;

        //General colours
        public static Color MDIBaseColor = Canvas;
        /// <summary>
        /// These general names are one step from the palette: ApplicationBackColour is Surface (31,
        /// 34, 39), and SelectedHighlightColor is AccentTelemetry (0, 176, 230). Many later fields
        /// alias these names rather than the base colours.
        /// </summary>
        public static Color ApplicationBackColour = Surface;
        public static Color ForeTextColor = TextPrimary;
        public static Color SelectedHighlightColor = AccentTelemetry;
        public static Color ApplicationLightBackColour = SurfaceRaised;

        //Border Colours
        public static Color BorderColours = BorderSubtle;

        // 2D Tuning Target Cells colours, etc
        public static Pen TunedOuterColor = Pens.White;
        /// <summary>
        /// The brush is created once at type initialisation with StatusCritical's value at that
        /// time. It is one shared instance, so disposing it anywhere affects every later user. The
        /// pen above is the framework's shared Pens.White.
        /// </summary>
        public static Brush TunedInnerColor = new SolidBrush(StatusCritical);

        //Widget colours
        public static Color ConnStatusConnected = StatusOk;
        public static Color ConnStatusDisconnected = StatusCritical;
        /// <summary>
        /// Offline resolves to StatusInfo (0, 136, 184), which has the same RGB as AccentSelection
        /// but is written as a separate literal.
        /// </summary>
        public static Color ConnStatusOffline = StatusInfo;
        public static Color WidgetCloseXColour = SelectedHighlightColor;
        /// <summary>
        /// Like TunedInnerColor, this is one shared brush, fixed at initialisation to
        /// SelectedHighlightColor, which resolves to AccentTelemetry.
        /// </summary>
        public static SolidBrush ResizeBrush = new SolidBrush(SelectedHighlightColor);

        //TAB Colours
        public static Color TABBackColorGeneral = SurfaceHeader;
        public static Color TABBackColorActive = AccentSelection;
        public static Color TABBackColorHover = AccentTelemetrySoft;
        public static Color TABTextColor = ForeTextColor;
        public static Color TabBaseColor = SurfaceHeader;

        //Digital RealDisplays Colours
        public static Color DigitalReadOutBackColor = SurfaceSunken;
        /// <summary>
        /// In the error state the background is StatusCritical and the text is TextPrimary, giving
        /// near-white text on red.
        /// </summary>
        public static Color DigitalReadoutBackColorError = StatusCritical;
        public static Color DigitalReadOutForeOnlineColor = SelectedHighlightColor;
        public static Color DigitalReadOutForeOfflineColor = TextMuted;
        public static Color DigitalReadOutForeErrorColor = TextPrimary;
        /// <summary>
        /// The trace colours reuse palette RGB with low alpha. The fill uses FocusRing's (0, 188,
        /// 235) at alpha 24. The warning pair uses StatusWarning's RGB at 126 and 28. The centre
        /// line uses TextSecondary's RGB at 58.
        /// </summary>
        public static Color DigitalReadoutTraceLine = Color.FromArgb(112, 168, 224, 238);
        public static Color DigitalReadoutTraceFill = Color.FromArgb(24, 0, 188, 235);
        public static Color DigitalReadoutTraceWarningLine = Color.FromArgb(126, 229, 164, 45);
        public static Color DigitalReadoutTraceWarningFill = Color.FromArgb(28, 229, 164, 45);
        public static Color DigitalReadoutTraceCenterLine = Color.FromArgb(58, 185, 196, 205);

        // Dedicated Live Dash colours
        public static Color LiveDashBack = Color.FromArgb(20, 23, 27);
        public static Color LiveDashHeaderBack = Color.FromArgb(35, 40, 46);
        public static Color LiveDashTileBack = Color.FromArgb(15, 18, 22);
        public static Color LiveDashTileBorder = Color.FromArgb(57, 66, 75);
        public static Color LiveDashAccent = AccentTelemetry;
        /// <summary>
        /// Stale and unavailable tiles resolve to StatusInactive (63, 70, 78) and StatusCritical
        /// (211, 64, 72). The normal accent stays AccentTelemetry.
        /// </summary>
        public static Color LiveDashStaleAccent = StatusInactive;
        public static Color LiveDashUnavailableAccent = StatusCritical;
        public static Color LiveDashValueText = Color.FromArgb(0, 204, 255);
        public static Color LiveDashLabelText = TextSecondary;
        public static Color LiveDashMutedText = TextMuted;
        public static Color LiveDashStaleText = Color.FromArgb(156, 169, 179);
        public static Color LiveDashWarning = StatusWarning;
        public static Color LiveDashCritical = StatusCritical;

        //Drive mode configuration
        public static Color DriveConfigBackColor = SurfaceInput;
        /// <summary>
        /// This is dark text for the light SurfaceInput background (222, 227, 231), the only light
        /// surface in the base palette.
        /// </summary>
        public static Color DriveConfigForeColor = TextOnLight;

        //Playback colours
        public static Color PlaybackBackColor = SurfaceHeader;
        public static Color PlaybackFocusedBackColor = AccentTelemetrySoft;

        //Autotune Table Colours
        public static Color ONEDtableINPUTBackColor = ApplicationBackColour;
        public static Color ONEDtableINPUTForeColor = ForeTextColor;
        public static Color ONEDtableOUTPUTBackColor = ApplicationBackColour;
        public static Color ONEDtableOUTPUTForeColor = ForeTextColor;
        public static Color ONEDtableCELLFocusColor = SelectedHighlightColor;

        //Autotune Graph Colours
        public static Color ONEDtableGRAPHTextColor = ForeTextColor;
        /// <summary>
        /// The dash lines resolve to Surface, while the graph background resolves to SurfaceRaised,
        /// so the dashes are slightly darker than the plot.
        /// </summary>
        public static Color ONEDtableGRAPHDashLinesColor = ApplicationBackColour;
        public static Color ONEDtableGRAPHAxisLinesColor = ForeTextColor;
        public static Color ONEDtableGRAPHBackColor = ApplicationLightBackColour;
        public static Color ONEDtableGRAPHLineColor = SelectedHighlightColor;
        public static Color ONEDtableCursorColor = Color.Yellow;

        // Dedicated dyno-style one-dimensional graph colours
        public static Color OneDGraphBackColor = Surface;
        public static Color OneDGraphPlotBackTop = Color.FromArgb(28, 32, 37);
        public static Color OneDGraphPlotBackBottom = Color.FromArgb(18, 21, 25);
        /// <summary>
        /// The fill pair shares AccentTelemetry's RGB and differs only in alpha: 82 at the top and
        /// 10 at the bottom.
        /// </summary>
        public static Color OneDGraphFillTop = Color.FromArgb(82, 0, 176, 230);
        public static Color OneDGraphFillBottom = Color.FromArgb(10, 0, 176, 230);
        public static Color OneDGraphLineColor = AccentTelemetry;
        public static Color OneDGraphLineGlowColor = Color.FromArgb(64, 0, 176, 230);
        public static Color OneDGraphMarkerFillColor = SurfaceSunken;
        public static Color OneDGraphMarkerBorderColor = AccentTelemetry;
        public static Color OneDGraphSelectedMarkerFillColor = StatusWarning;
        /// <summary>
        /// BorderSubtle's RGB (60, 67, 75) at alpha 66, so the grid is fainter than the axis, which
        /// uses BorderStrong at full opacity.
        /// </summary>
        public static Color OneDGraphGridColor = Color.FromArgb(66, 60, 67, 75);
        public static Color OneDGraphAxisColor = BorderStrong;
        public static Color OneDGraphAxisTextColor = TextSecondary;
        public static Color OneDGraphCursorColor = StatusWarning;
        public static Color OneDGraphCursorTextColor = TextPrimary;
        /// <summary>
        /// SurfaceSunken's RGB at alpha 220, so the label background is nearly opaque over the
        /// plot.
        /// </summary>
        public static Color OneDGraphCursorLabelBackColor = Color.FromArgb(220, 13, 15, 18);

        //2D Map Graph Colours
        public static Color TWODTablePointsTrail = Color.FromArgb(190, 229, 164, 45);
        public static Color TWODTableCrosshair = StatusWarning;
        public static Color TWODTableRectangle = StatusWarning;
        /// <summary>
        /// A literal close to StatusCritical (211, 64, 72) but not equal to it. Because it is not
        /// an alias, it does not follow changes to the palette.
        /// </summary>
        public static Color TWODtableCurrentSelectedBackColor = Color.FromArgb(211, 34, 50);

        // Dedicated dyno-style 2D grid and heat-map colours
        public static Color TwoDGridBackColor = SurfaceSunken;
        public static Color TwoDGridHeaderBackColor = Color.FromArgb(42, 48, 55);
        public static Color TwoDGridHeaderBackColorHot = Color.FromArgb(52, 60, 68);
        public static Color TwoDGridHeaderTextColor = TextPrimary;
        public static Color TwoDGridCellTextLight = TextPrimary;
        public static Color TwoDGridCellTextDark = Color.FromArgb(16, 19, 23);
        public static Color TwoDGridCellBorder = Color.FromArgb(48, 56, 64);
        public static Color TwoDGridSelectedBorder = StatusWarning;
        /// <summary>
        /// The selected fill is StatusWarning's RGB at alpha 56, and the current-cell fill is
        /// AccentTelemetry's RGB at alpha 42.
        /// </summary>
        public static Color TwoDGridSelectedFill = Color.FromArgb(56, 229, 164, 45);
        public static Color TwoDGridCurrentFill = Color.FromArgb(42, 0, 176, 230);
        public static Color TwoDGridFocusBorder = AccentTelemetry;
        public static Color TwoDGridTunedMarker = StatusCritical;
        /// <summary>
        /// Five heat stops run from Low to High. Mid, MidHigh and High repeat the RGB of StatusOk,
        /// StatusWarning and StatusCritical as literals, so editing those status colours leaves the
        /// heat ramp unchanged.
        /// </summary>
        public static Color TwoDHeatLow = Color.FromArgb(13, 66, 88);
        public static Color TwoDHeatMidLow = Color.FromArgb(0, 132, 156);
        public static Color TwoDHeatMid = Color.FromArgb(0, 164, 127);
        public static Color TwoDHeatMidHigh = Color.FromArgb(229, 164, 45);
        public static Color TwoDHeatHigh = Color.FromArgb(211, 64, 72);
        /// <summary>
        /// SurfaceSunken's RGB at alpha 224, with the border aliased to BorderStrong.
        /// </summary>
        public static Color TwoDReadoutBack = Color.FromArgb(224, 13, 15, 18);
        public static Color TwoDReadoutBorder = BorderStrong;
        public static Color TwoDReadoutText = TextPrimary;

        //Autotuning 2D Graph Colours
        public static Color TWODtableAutotuneCursorOffCenterBackColor = Color.FromArgb(0, 0, 0);
        public static Color TWODtableAutotuneCellCorrectBackColor = Color.FromArgb(0, 164, 127);
        public static Color TWODtableAutotuneCellTooRichBackColor = Color.FromArgb(0, 128, 255);
        public static Color TWODtableAutotuneCellTooLeanBackColor = Color.FromArgb(204, 102, 0);

        //StatusStrip
        public static Color StatusStripGeneralBack = SurfaceHeader;
        public static Color StatusStripItemsBack = StatusInactive;
        public static Color NewFormsButtonBack = SurfaceRaised;
        /// <summary>
        /// StatusStripItemsBack must stay above the fields that alias it, because of initialisation
        /// order. Through it, every stopped or not-required state resolves to StatusInactive (63,
        /// 70, 78).
        /// </summary>
        public static Color CalibrationSourceStatusStripDefaultBackColor = StatusStripItemsBack;
        public static Color CalibrationSourceStatusStripLoadedBackColor = StatusOk;
        public static Color LoggingStatusStripStoppedBackColor = StatusStripItemsBack;
        public static Color LoggingStatusStripStartedBackColor = StatusOk;
        public static Color LoggingStatusStripPendingBackColor = StatusWarning;
        public static Color AutotuneStatusStripStoppedBackColor = StatusStripItemsBack;
        public static Color AutotuneStatusStripStartedBackColor = StatusOk;
        public static Color PowerCycleNotRequiredStatusStripBackColor = StatusStripItemsBack;
        public static Color PowerCycleRequiredStatusStripBackColor = StatusCritical;
        public static Color PlaybackStartedStatusStripBackColor = StatusOk;
        public static Color InjectorsNOTMaxedStatusStripBackColor = StatusStripItemsBack;
        public static Color InjectorsMaxedStatusStripBackColor = StatusCritical;
        public static Color OfflineModeStatusStoppedBackColor = StatusStripItemsBack;
        public static Color OfflineModeStatusStartedBackColor = StatusOk;

        //3D Table Colours
        public static Color Back3DGraph = SurfaceRaised;

        // Dedicated dyno-style 3D map scene colours
        public static Color ThreeDGraphBackTop = Color.FromArgb(28, 32, 37);
        /// <summary>
        /// The scene background pairs a literal top colour with SurfaceSunken at the bottom. Only
        /// the bottom follows the palette.
        /// </summary>
        public static Color ThreeDGraphBackBottom = SurfaceSunken;
        public static Color ThreeDGraphAxis = Color.FromArgb(138, 151, 163);
        public static Color ThreeDGraphAxisMuted = Color.FromArgb(78, 89, 100);
        public static Color ThreeDGraphAxisText = TextSecondary;
        /// <summary>
        /// A near-black at alpha 90, so mesh lines darken the surface under them without hiding it.
        /// </summary>
        public static Color ThreeDGraphMeshLine = Color.FromArgb(90, 11, 15, 18);
        public static Color ThreeDGraphCurrentCursor = StatusWarning;
        public static Color ThreeDGraphSelectedCursor = AccentTelemetry;

        //Shared
        public static Color BackColor = ApplicationBackColour;
        public static Color LegendForeground = TextPrimary;
        // General Histogram Colours 
        public static Color[] HistogramSeriesColors = new Color[] { DigitalReadOutForeOnlineColor, Color.Aqua, Color.LightGray, Color.White };
    }
}
