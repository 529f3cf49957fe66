/*
 * Converts and relabels air-fuel ratio values when the display-mode setting asks for lambda
 * instead of AFR. It reads Settings.Default on each call, so results follow setting changes at
 * once. Name and unit heuristics decide which data links and tables count as AFR-like. The
 * providers use that test together with FormatValue and TryParseDisplayValue to convert in both
 * directions, and use IsFuelRatioSetting to know when to refresh. The label helpers rewrite AFR
 * wording to Lambda only in lambda mode.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.Properties;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Providers
{
  public static class FuelRatioDisplayService
  {
    public const string ModeAfr = "AFR";
    public const string ModeLambda = "Lambda";

    /// <summary>
    /// Compared case-insensitively, so any other value, including null, means AFR display.
    /// </summary>
    public static bool IsLambdaMode => string.Equals(Settings.Default.FuelRatioDisplayMode, ModeLambda, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Values outside 5 to 25 fall back to 14.7. A setting of 30, for example, is ignored.
    /// </summary>
    public static double StoichAfr
    {
      get
      {
        var value = Settings.Default.FuelRatioStoichAfr;
        return value >= 5 && value <= 25 ? value : 14.7;
      }
    }

    /// <summary>
    /// In lambda mode, raw 13.23 with a stoichiometric AFR of 14.7 displays as 0.9, and ToRaw turns
    /// 0.9 back into 13.23. In AFR mode both directions return the input unchanged. The float
    /// overloads compute in double.
    /// </summary>
    public static double ToDisplay(double rawAfr) => IsLambdaMode ? rawAfr / StoichAfr : rawAfr;
    public static float ToDisplay(float rawAfr) => (float)ToDisplay((double)rawAfr);
    public static double ToRaw(double displayValue) => IsLambdaMode ? displayValue * StoichAfr : displayValue;
    public static float ToRaw(float displayValue) => (float)ToRaw((double)displayValue);

    public static bool IsAfrLike(DataLinkModel model)
    {
      if (model is null)
      {
        return false;
      }

      return IsAfrLike(model.Name, model.MeasureUnit);
    }

    /// <summary>
    /// A table qualifies through its output link, its output name or its own name. The names are
    /// checked with no unit.
    /// </summary>
    public static bool IsAfrLike(TableModel table)
    {
      if (table is null)
      {
        return false;
      }

      return IsAfrLike(table.OutputDataLink)
        || IsAfrLike(table.OutputName, null)
        || IsAfrLike(table.Name, null);
    }

    /// <summary>
    /// Broader than IsAfrLike: any mention of lambda in the table, output, output-link or category
    /// name also counts.
    /// </summary>
    public static bool IsLambdaRelated(TableModel table)
    {
      if (table is null)
      {
        return false;
      }

      return IsAfrLike(table)
        || ContainsLambda(table.Name)
        || ContainsLambda(table.OutputName)
        || ContainsLambda(table.OutputDataLink?.Name)
        || ContainsLambda(table.Category?.Name);
    }

    /// <summary>
    /// After normalizing, "AFR Target" becomes "afrtarget" and matches. Names that contain afr
    /// along with trim or deadband, such as "AFR Trim", are rejected even when the unit says AFR.
    /// Otherwise a unit containing afr decides, else the name does.
    /// </summary>
    public static bool IsAfrLike(string name, string unit)
    {
      var normalizedName = Normalize(name);
      var normalizedUnit = Normalize(unit);

      if (IsAmbiguousAfrErrorOrTrim(normalizedName))
      {
        return false;
      }

      if (!string.IsNullOrEmpty(normalizedUnit) && normalizedUnit.Contains("afr"))
      {
        return true;
      }

      return normalizedName.Contains("afr");
    }

    public static string FormatDataLinkName(DataLinkModel model)
    {
      if (model is null)
      {
        return string.Empty;
      }

      var name = FormatLabelText(model.Name);
      var unit = FormatUnitLabel(model.MeasureUnit);

      if (string.IsNullOrWhiteSpace(unit))
      {
        return name;
      }

      return name + " (" + unit + ")";
    }

    /// <summary>
    /// The longer phrases go first so that "Lambda AFR Error" becomes "Lambda Error" instead of
    /// "Lambda Lambda Error". The bare AFR replacement runs last, and then any doubled Lambda is
    /// collapsed.
    /// </summary>
    public static string FormatLabelText(string text)
    {
      if (!IsLambdaMode || string.IsNullOrWhiteSpace(text))
      {
        return text ?? string.Empty;
      }

      text = ReplaceOrdinalIgnoreCase(text, "Lambda AFR Error", "Lambda Error");
      text = ReplaceOrdinalIgnoreCase(text, "Lambda AFR Err.", "Lambda Err.");
      text = ReplaceOrdinalIgnoreCase(text, "Lambda AFR Err", "Lambda Err");
      text = ReplaceOrdinalIgnoreCase(text, "AFR Error", "Lambda Error");
      text = ReplaceOrdinalIgnoreCase(text, "AFR Err.", "Lambda Err.");
      text = ReplaceOrdinalIgnoreCase(text, "AFR Err", "Lambda Err");
      text = ReplaceOrdinalIgnoreCase(text, ModeAfr, ModeLambda);
      return CollapseRepeatedLambda(text);
    }

    public static string FormatUnitLabel(string unit)
    {
      if (!IsLambdaMode || string.IsNullOrWhiteSpace(unit))
      {
        return unit ?? string.Empty;
      }

      return ReplaceOrdinalIgnoreCase(unit, ModeAfr, ModeLambda);
    }

    /// <summary>
    /// An AFR-like model forces the unit to AFR, shown as "(Lambda)" in lambda mode. A blank unit
    /// returns "" rather than "()".
    /// </summary>
    public static string UnitNameWithBrackets(DataLinkModel model, string fallbackName)
    {
      var unit = model is not null && IsAfrLike(model)
        ? FormatUnitLabel(ModeAfr)
        : FormatUnitLabel(fallbackName);

      if (string.IsNullOrWhiteSpace(unit))
      {
        return string.Empty;
      }

      return "(" + unit + ")";
    }

    /// <summary>
    /// For example, raw 13.23 with "{0:0.###}" in lambda mode with stoichiometric AFR 14.7 gives
    /// "0.9".
    /// </summary>
    public static string FormatValue(float rawValue, string format)
    {
      var value = ToDisplay(rawValue);
      return string.Format(CultureInfo.CurrentCulture, format, value);
    }

    /// <summary>
    /// A float is taken as a display value directly. Other input is parsed in the current culture
    /// and then in the invariant culture, so "0.9" still parses where the comma is the separator.
    /// Null becomes "" and returns false.
    /// </summary>
    public static bool TryParseDisplayValue(object input, out float rawValue)
    {
      rawValue = 0;
      if (input is float displayValue)
      {
        rawValue = ToRaw(displayValue);
        return true;
      }

      if (float.TryParse(Convert.ToString(input, CultureInfo.CurrentCulture), out displayValue))
      {
        rawValue = ToRaw(displayValue);
        return true;
      }

      if (float.TryParse(Convert.ToString(input, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out displayValue))
      {
        rawValue = ToRaw(displayValue);
        return true;
      }

      return false;
    }

    public static bool IsFuelRatioSetting(string propertyName)
    {
      return propertyName == nameof(Settings.FuelRatioDisplayMode)
        || propertyName == nameof(Settings.FuelRatioStoichAfr);
    }

    /// <summary>
    /// Takes a normalized name and returns true only when it contains afr together with trim or
    /// deadband.
    /// </summary>
    private static bool IsAmbiguousAfrErrorOrTrim(string normalizedName)
    {
      if (!normalizedName.Contains("afr"))
      {
        return false;
      }

      return new[] { "trim", "deadband" }.Any(normalizedName.Contains);
    }

    private static bool ContainsLambda(string value)
    {
      return Normalize(value).Contains("lambda");
    }

    /// <summary>
    /// Lowercases the text and drops every character that is not a letter or digit. Null gives "".
    /// </summary>
    private static string Normalize(string value)
    {
      return new string((value ?? string.Empty).ToLowerInvariant().Where(char.IsLetterOrDigit).ToArray());
    }

    /// <summary>
    /// Replaces every occurrence. The search resumes after the inserted text, so a replacement that
    /// contains oldValue cannot loop. For example, "afr/AFR" becomes "Lambda/Lambda".
    /// </summary>
    private static string ReplaceOrdinalIgnoreCase(string source, string oldValue, string newValue)
    {
      if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(oldValue))
      {
        return source ?? string.Empty;
      }

      var index = source.IndexOf(oldValue, StringComparison.OrdinalIgnoreCase);
      while (index >= 0)
      {
        source = source.Substring(0, index) + newValue + source.Substring(index + oldValue.Length);
        index = source.IndexOf(oldValue, index + newValue.Length, StringComparison.OrdinalIgnoreCase);
      }

      return source;
    }

    /// <summary>
    /// Repeats until nothing changes, because one pass can leave a new pair. "Lambda Lambda Lambda"
    /// becomes "Lambda Lambda" on the first pass and "Lambda" on the second.
    /// </summary>
    private static string CollapseRepeatedLambda(string source)
    {
      string previous;

      do
      {
        previous = source;
        source = ReplaceOrdinalIgnoreCase(source, "Lambda Lambda", ModeLambda);
      }
      while (!string.Equals(previous, source, StringComparison.Ordinal));

      return source;
    }
  }
}
