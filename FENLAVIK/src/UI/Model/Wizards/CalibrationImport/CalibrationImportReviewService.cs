/*
 * Compares a source calibration with a target device data model, lists the comparison as review
 * candidates, and later writes the candidates the user keeps into a target model. Analyse walks
 * the target drivers and tables, optionally narrowed to one model by id. It pairs each with a
 * source model by id or normalized name and emits candidates for config parameters, input and
 * output links, and tables. ApplySelected replays the selected, importable candidates and
 * re-resolves indices and link ids against the models it is given at that moment.
 * BuildReviewedTargetModel chains the steps for an upload: first the current target values, then
 * notes, then the selected imports. Three fixed table shape pairs are converted by keeping
 * endpoints, spreading a line evenly, or bilinear interpolation; the only shared data is the
 * static seed map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Models;
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.UI.Model.Wizards.CalibrationImport
{
    /// <summary>
    /// Holds no instance fields. Candidates from Analyse carry the ids and array indices that
    /// ApplySelected needs later. If the models change between the two calls, the apply step
    /// re-checks bounds and links and skips whatever no longer fits instead of throwing.
    /// </summary>
    public class CalibrationImportReviewService
    {
        /// <summary>
        /// Parameters that have no counterpart in an older calibration can be seeded from another
        /// parameter of the same driver. Keyed by the driver's Id; each entry maps the normalized
        /// target parameter name to the source parameter name. A seeded import is marked Derived
        /// and can be declined per item.
        /// </summary>
        private static readonly Dictionary<ushort, Dictionary<string, string>> SeededParams =
            new Dictionary<ushort, Dictionary<string, string>>
            {
                {
                    8198, new Dictionary<string, string>
                    {
                        { Normalize("CL Min Duty"), "PWM Min Duty" },
                        { Normalize("CL Max Duty"), "PWM Max Duty" }
                    }
                }
            };

        /// <summary>
        /// Builds the full candidate list. A null filter analyses everything. A DriverModel or
        /// TableModel filter limits analysis to target models of that kind whose Id equals the
        /// filter's. A filter of any other DataModel type runs neither loop, so only the version
        /// information is returned.
        /// </summary>
        public CalibrationImportAnalysis Analyse(DeviceDataModel targetModel, DeviceDataModel sourceModel,
            DataModel filter = null)
        {
            // Versions are recorded before the null check, so the report can still show whichever
            // side was loaded.
            CalibrationImportAnalysis analysis = new CalibrationImportAnalysis
            {
                SourceVersion = sourceModel?.VersionInformation,
                TargetVersion = targetModel?.VersionInformation
            };

            // When either side is missing, a single warning is the only candidate and nothing else
            // is compared.
            if (targetModel == null || sourceModel == null)
            {
                analysis.Candidates.Add(Warning("Calibration or target DEF is missing."));
                return analysis;
            }

            // A driver filter skips the table loop and a table filter skips the driver loop,
            // because a table and a driver can share an id.
            if (filter == null || filter is DriverModel)
            {
                // Sorting by category text and then by name gives the report a stable order that
                // does not depend on dictionary enumeration order.
                foreach (DriverModel targetDriver in Filter(targetModel.AllDrivers.Values, filter)
                             .OrderBy(driver => driver.Category.ToString()).ThenBy(driver => driver.Name))
                {
                    // Pairs by id first and then by normalized name. A null result becomes a
                    // Missing driver entry inside AnalyseDriver.
                    DriverModel sourceDriver = ResolveSourceDriver(sourceModel, targetDriver);
                    AnalyseDriver(analysis, targetModel, sourceModel, targetDriver, sourceDriver);
                }
            }

            if (filter == null || filter is TableModel)
            {
                foreach (TableModel targetTable in Filter(targetModel.AllTables.Values, filter)
                             .OrderBy(table => table.Category.ToString()).ThenBy(table => table.Name))
                {
                    // Same id-then-name pairing as for drivers. A null source table is reported as
                    // Missing table.
                    TableModel sourceTable = ResolveSourceTable(sourceModel, targetTable);
                    AnalyseTable(analysis, targetTable, sourceTable);
                }
            }

            return analysis;
        }

        /// <summary>
        /// Only candidates that are both Selected and Importable are used, so warnings and missing
        /// items are dropped even if they were ticked. Each group shares one target id plus a table
        /// flag. Driver groups go to ApplyDriver, and table groups copy or convert exactly one
        /// table.
        /// </summary>
        public void ApplySelected(DeviceDataModel targetModel, DeviceDataModel sourceModel,
            IEnumerable<CalibrationImportCandidate> decisions)
        {
            if (targetModel == null || sourceModel == null || decisions == null)
                return;

            // Tables and drivers are grouped apart, since a table and a driver can share an id.
            foreach (var driverGroup in decisions.Where(candidate => candidate.Selected && candidate.Importable)
                         .GroupBy(candidate => new { candidate.TargetModelId, IsTable = candidate.Kind == CalibrationImportCandidateKind.Table }))
            {
                // Table groups skip the driver lookup, so a driver that happens to share the
                // table's id is never written from table decisions.
                DriverModel targetDriver = driverGroup.Key.IsTable ? null : targetModel.GetDriverModel(driverGroup.Key.TargetModelId);
                if (targetDriver != null)
                {
                    ApplyDriver(targetModel, sourceModel, targetDriver, driverGroup);
                    // Stops a driver group from also falling through to the table lookup with the
                    // same id.
                    continue;
                }

                TableModel targetTable = targetModel.GetTableModel(driverGroup.Key.TargetModelId);
                if (targetTable != null)
                {
                    // Only the first table candidate in the group is used. Its SourceModelId picks
                    // the source table, which can differ from the target id when the pair was
                    // matched by name.
                    CalibrationImportCandidate tableDecision = driverGroup.FirstOrDefault(candidate =>
                        candidate.Kind == CalibrationImportCandidateKind.Table);
                    TableModel sourceTable = tableDecision == null
                        ? null
                        : sourceModel.GetTableModel(tableDecision.SourceModelId);
                    // Mirrors AnalyseTable's order: a direct copy when type, rows and columns
                    // match, otherwise one of the three fixed shape conversions. Any other shape
                    // pair leaves the target table untouched.
                    if (sourceTable != null && IsSameShape(targetTable, sourceTable))
                    {
                        targetTable.Enabled = sourceTable.Enabled;
                        // Input0 is the column axis. Input1, the row axis, is copied only for
                        // tables with more than one row, matching how AnalyseTable compares axes.
                        targetTable.Input0.CopyFrom(sourceTable.Input0.ToArray());

                        if (targetTable.Rows > 1)
                            targetTable.Input1.CopyFrom(sourceTable.Input1.ToArray());

                        targetTable.Output.CopyFrom(sourceTable.Output.ToArray());
                    }
                    else if (IsCondensableHrt(targetTable, sourceTable))
                    {
                        ApplyCondensedHrt(targetTable, sourceTable);
                    }
                    else if (IsExpandableHrt(targetTable, sourceTable))
                    {
                        ApplyExpandedHrt(targetTable, sourceTable);
                    }
                    else if (IsRescalableTable(targetTable, sourceTable))
                    {
                        ApplyRescaledTable(targetTable, sourceTable);
                    }
                }
            }
        }

        /// <summary>
        /// With no upload model, the source model itself is returned unchanged. Otherwise the
        /// upload model is overwritten with the current target's values, takes the source notes,
        /// and then receives only the selected imports. Running the import before the copy would
        /// let the copy erase it.
        /// </summary>
        public DeviceDataModel BuildReviewedTargetModel(DeviceDataModel uploadTargetModel,
            DeviceDataModel currentTargetModel, DeviceDataModel sourceModel,
            IEnumerable<CalibrationImportCandidate> decisions)
        {
            if (uploadTargetModel == null)
                return sourceModel;

            // Start from the current target values, then apply only what the user reviewed.
            CopyCurrentValues(uploadTargetModel, currentTargetModel);
            // Passes null notes when the source model is missing.
            uploadTargetModel.UpdateNotes(sourceModel?.Notes);
            // Returns without changes when sourceModel or decisions is null, so the upload model
            // then holds just the current target values.
            ApplySelected(uploadTargetModel, sourceModel, decisions);

            return uploadTargetModel;
        }

        /// <summary>
        /// Copies values by id through each model's Serialize and Deserialize pair. Tables are
        /// copied only when type, rows and columns match, so a table whose layout changed keeps the
        /// upload model's own values. Drivers are copied whenever the id exists in the current
        /// model.
        /// </summary>
        private static void CopyCurrentValues(DeviceDataModel uploadTargetModel, DeviceDataModel currentTargetModel)
        {
            if (uploadTargetModel == null || currentTargetModel == null)
                return;

            foreach (TableModel uploadTable in uploadTargetModel.AllTables.Values)
            {
                TableModel currentTable = currentTargetModel.GetTableModel(uploadTable.Id);
                if (currentTable != null && IsSameShape(uploadTable, currentTable))
                    uploadTable.Deserialize(currentTable.Serialize());
            }

            foreach (DriverModel uploadDriver in uploadTargetModel.AllDrivers.Values)
            {
                DriverModel currentDriver = currentTargetModel.GetDriverModel(uploadDriver.Id);
                if (currentDriver != null)
                    uploadDriver.Deserialize(currentDriver.Serialize());
            }
        }

        /// <summary>
        /// Keeps models whose Id equals the filter's. A null filter passes the sequence through
        /// unchanged.
        /// </summary>
        private static IEnumerable<T> Filter<T>(IEnumerable<T> models, DataModel filter) where T : DataModel
        {
            if (filter == null)
                return models;

            return models.Where(model => model.Id == filter.Id);
        }

        /// <summary>
        /// An exact id match wins even if its name differs. Otherwise the first source driver whose
        /// normalized name matches is used, in dictionary enumeration order, or null when none
        /// does.
        /// </summary>
        private static DriverModel ResolveSourceDriver(DeviceDataModel sourceModel, DriverModel targetDriver)
        {
            DriverModel exactMatch = sourceModel.GetDriverModel(targetDriver.Id);
            if (exactMatch != null)
                return exactMatch;

            return sourceModel.AllDrivers.Values.FirstOrDefault(driver => SameName(driver.Name, targetDriver.Name));
        }

        /// <summary>
        /// Same rule as ResolveSourceDriver, applied to tables. A match found by name later shows
        /// up as Remapped.
        /// </summary>
        private static TableModel ResolveSourceTable(DeviceDataModel sourceModel, TableModel targetTable)
        {
            TableModel exactMatch = sourceModel.GetTableModel(targetTable.Id);
            if (exactMatch != null)
                return exactMatch;

            return sourceModel.AllTables.Values.FirstOrDefault(table => SameName(table.Name, targetTable.Name));
        }

        /// <summary>
        /// Emits one candidate per target config parameter, followed by the link candidates.
        /// Matching uses the normalized name plus IsCompatibleWith rather than position, so a
        /// parameter that moved still gets its value. When there is no match, the seed map is tried
        /// before the parameter is reported as missing.
        /// </summary>
        private static void AnalyseDriver(CalibrationImportAnalysis analysis, DeviceDataModel targetModel,
            DeviceDataModel sourceModel, DriverModel targetDriver, DriverModel sourceDriver)
        {
            if (sourceDriver == null)
            {
                analysis.Candidates.Add(NotImportable(CalibrationImportCandidateKind.Warning,
                    targetDriver, null, "Missing driver", "No matching driver was found in the imported calibration."));
                return;
            }

            // Built once per driver, so each target parameter finds same-named source parameters
            // without rescanning the whole array.
            Dictionary<string, List<int>> sourceParamsByName = BuildParamIndex(sourceDriver);

            for (int i = 0; i < targetDriver.ConfigParams.Length; i++)
            {
                DriverModelParam targetParam = targetDriver.ConfigParams[i];
                // Source indices are not consumed. Two target parameters with the same name and
                // compatible settings can therefore match the same source entry.
                int sourceIndex = FindCompatibleParam(sourceDriver, sourceParamsByName, targetParam);

                if (sourceIndex < 0)
                {
                    // Seeding is tried only when no compatible same-name parameter exists. A
                    // calibration that already has the parameter uses its own value, never the
                    // seed.
                    int seedIndex = FindSeedParam(sourceDriver, sourceParamsByName, targetDriver, targetParam);
                    if (seedIndex >= 0)
                    {
                        // The parameter does not exist in the imported calibration, so its value
                        // is taken from the parameter it was split out of.
                        DriverModelParam seed = sourceDriver.ConfigParams[seedIndex];
                        // Only a changed value is preselected. An unchanged seed is listed but
                        // left unticked, and clearing a selected one keeps the target's current
                        // value.
                        bool changed = targetParam.Value != seed.Value;

                        analysis.Candidates.Add(new CalibrationImportCandidate
                        {
                            Kind = CalibrationImportCandidateKind.DriverParameter,
                            MatchType = CalibrationImportMatchType.Derived,
                            Action = CalibrationImportAction.Import,
                            Importable = true,
                            Selected = changed,
                            SafeDefault = changed,
                            IsChanged = changed,
                            ValueDelta = targetParam.Type == ParamType.InputBox && changed
                                ? seed.Value - targetParam.Value
                                : (float?)null,
                            TargetModelId = targetDriver.Id,
                            SourceModelId = sourceDriver.Id,
                            TargetModelName = targetDriver.Name,
                            SourceModelName = sourceDriver.Name,
                            TargetIndex = i,
                            SourceIndex = seedIndex,
                            ItemName = targetParam.UsedName,
                            TargetValue = FormatParamValue(targetParam),
                            SourceValue = FormatParamValue(seed),
                            Reason = "taken from " + seed.UsedName,
                            Details =
                                "The imported calibration predates this parameter. It is seeded from [" + seed.UsedName +
                                "], which is what this parameter was split out of, so the tune keeps behaving as it " +
                                "did. Clear it to use the definition default instead."
                        });
                        continue;
                    }

                    // Not importable, so ApplySelected filters it out and the target parameter
                    // keeps its value.
                    analysis.Candidates.Add(new CalibrationImportCandidate
                    {
                        Kind = CalibrationImportCandidateKind.DriverParameter,
                        MatchType = CalibrationImportMatchType.Missing,
                        Action = CalibrationImportAction.Ignore,
                        Importable = false,
                        IsChanged = true,
                        TargetModelId = targetDriver.Id,
                        SourceModelId = sourceDriver.Id,
                        TargetModelName = targetDriver.Name,
                        SourceModelName = sourceDriver.Name,
                        TargetIndex = i,
                        ItemName = targetParam.UsedName,
                        TargetValue = FormatParamValue(targetParam),
                        Reason = "Not in file, keeps current value",
                        Details = "The imported calibration does not contain a parameter with the same name, type, " +
                            "and options. The current value is kept."
                    });
                    continue;
                }

                DriverModelParam sourceParam = sourceDriver.ConfigParams[sourceIndex];
                // Exact versus Moved is purely positional and does not affect the import. For
                // target index 3, a match at source index 3 is Exact and a match at index 5 is
                // Moved.
                bool sameIndex = sourceIndex == i;
                bool valueChanged = targetParam.Value != sourceParam.Value;

                // ValueDelta is set only for changed InputBox parameters; for example, target 10
                // and source 12.5 give 2.5. Combo-box values are option ids, so no delta is shown
                // for them.
                analysis.Candidates.Add(new CalibrationImportCandidate
                {
                    Kind = CalibrationImportCandidateKind.DriverParameter,
                    MatchType = sameIndex ? CalibrationImportMatchType.Exact : CalibrationImportMatchType.Moved,
                    Action = CalibrationImportAction.Import,
                    Importable = true,
                    Selected = valueChanged,
                    SafeDefault = valueChanged,
                    IsChanged = valueChanged,
                    ValueDelta = targetParam.Type == ParamType.InputBox && valueChanged
                        ? sourceParam.Value - targetParam.Value
                        : (float?)null,
                    TargetModelId = targetDriver.Id,
                    SourceModelId = sourceDriver.Id,
                    TargetModelName = targetDriver.Name,
                    SourceModelName = sourceDriver.Name,
                    TargetIndex = i,
                    SourceIndex = sourceIndex,
                    ItemName = targetParam.UsedName,
                    TargetValue = FormatParamValue(targetParam),
                    SourceValue = FormatParamValue(sourceParam),
                    Reason = sameIndex ? "Exact parameter match" : "Same parameter at a different position",
                    Details = "Matched by exact normalized parameter name, type, and combo-box options."
                });
            }

            // Inputs are reported before outputs. Each call handles one side through the inputs
            // flag.
            AnalyseDriverLinks(analysis, targetModel, sourceModel, targetDriver, sourceDriver, true);
            AnalyseDriverLinks(analysis, targetModel, sourceModel, targetDriver, sourceDriver, false);
        }

        /// <summary>
        /// Only slots present on both drivers are compared. For example, 4 target and 6 source
        /// inputs compare slots 0 to 3, and the two extra source slots are not reported.
        /// </summary>
        private static void AnalyseDriverLinks(CalibrationImportAnalysis analysis, DeviceDataModel targetModel,
            DeviceDataModel sourceModel, DriverModel targetDriver, DriverModel sourceDriver, bool inputs)
        {
            bool editable = inputs ? targetDriver.EditableInputs : targetDriver.EditableOutputs;
            ushort[] targetLinks = inputs ? targetDriver.InputLinkIds.ToArray() : targetDriver.OutputLinkIds.ToArray();
            ushort[] sourceLinks = inputs ? sourceDriver.InputLinkIds.ToArray() : sourceDriver.OutputLinkIds.ToArray();
            string[] targetNames = inputs ? targetDriver.InputNames : targetDriver.OutputNames;
            int count = Math.Min(targetLinks.Length, sourceLinks.Length);

            // Fixed links cannot be imported, so differences are only reported as ignored entries.
            // A slot is skipped when the ids are equal, when either link is unknown in its own
            // model, or when the source id resolves to the target id.
            if (!editable)
            {
                for (int i = 0; i < count; i++)
                {
                    ushort targetId = targetLinks[i];
                    ushort sourceId = sourceLinks[i];
                    if (targetId == sourceId)
                        continue;

                    DataLinkModel sourceLink = sourceModel.GetDataLink(sourceId);
                    DataLinkModel targetLink = targetModel.GetDataLink(targetId);
                    if (targetLink == null || sourceLink == null ||
                        ResolveDataLinkId(targetModel, sourceModel, sourceId) == targetId)
                        continue;

                    analysis.Candidates.Add(new CalibrationImportCandidate
                    {
                        Kind = inputs ? CalibrationImportCandidateKind.DriverInput : CalibrationImportCandidateKind.DriverOutput,
                        MatchType = CalibrationImportMatchType.Missing,
                        Action = CalibrationImportAction.Ignore,
                        Importable = false,
                        IsChanged = true,
                        TargetModelId = targetDriver.Id,
                        SourceModelId = sourceDriver.Id,
                        TargetModelName = targetDriver.Name,
                        SourceModelName = sourceDriver.Name,
                        TargetIndex = i,
                        SourceIndex = i,
                        ItemName = (inputs ? "Input " : "Output ") + (i + 1) + " " + SafeName(targetNames, i),
                        TargetValue = DataLinkText(targetModel, targetId),
                        SourceValue = DataLinkText(sourceModel, sourceId),
                        Reason = "Fixed connection, differs in file",
                        Details = LinkDetails(targetModel, sourceModel, targetId, sourceId)
                    });
                }

                return;
            }

            // Editable slots produce one candidate per compared slot, including unchanged ones,
            // which are listed unselected. A zero resolved id marks the slot as unavailable on
            // this firmware.
            for (int i = 0; i < count; i++)
            {
                ushort sourceId = sourceLinks[i];
                // Returns 0 when the target model has neither the source id nor a link with the
                // source link's name.
                ushort importedId = ResolveDataLinkId(targetModel, sourceModel, sourceId);
                bool available = importedId != 0;

                // When available, the source side shows the target model's link for the resolved
                // id, which is exactly what ApplyDriver would write.
                analysis.Candidates.Add(new CalibrationImportCandidate
                {
                    Kind = inputs ? CalibrationImportCandidateKind.DriverInput : CalibrationImportCandidateKind.DriverOutput,
                    MatchType = available ? CalibrationImportMatchType.Exact : CalibrationImportMatchType.Missing,
                    Action = available ? CalibrationImportAction.Import : CalibrationImportAction.Ignore,
                    Importable = available,
                    Selected = available && targetLinks[i] != importedId,
                    SafeDefault = available && targetLinks[i] != importedId,
                    IsChanged = !available || targetLinks[i] != importedId,
                    TargetModelId = targetDriver.Id,
                    SourceModelId = sourceDriver.Id,
                    TargetModelName = targetDriver.Name,
                    SourceModelName = sourceDriver.Name,
                    TargetIndex = i,
                    SourceIndex = i,
                    ItemName = (inputs ? "Input " : "Output ") + (i + 1) + " " + SafeName(targetNames, i),
                    TargetValue = DataLinkText(targetModel, targetLinks[i]),
                    SourceValue = available ? DataLinkText(targetModel, importedId) : DataLinkText(sourceModel, sourceId),
                    Reason = available ? "Can be imported" : "Input not available on this firmware",
                    Details = LinkDetails(targetModel, sourceModel, targetLinks[i], sourceId)
                });
            }
        }

        /// <summary>
        /// Emits one candidate per target table. Cell, axis and enabled differences are counted
        /// only when shapes match. For any other shape pair the table counts as changed and is
        /// importable only if one of the three conversions applies.
        /// </summary>
        private static void AnalyseTable(CalibrationImportAnalysis analysis, TableModel targetTable, TableModel sourceTable)
        {
            if (sourceTable == null)
            {
                analysis.Candidates.Add(NotImportable(CalibrationImportCandidateKind.Table,
                    targetTable, null, "Missing table", "No matching table was found in the imported calibration."));
                return;
            }

            bool sameShape = IsSameShape(targetTable, sourceTable);
            bool condensable = !sameShape && IsCondensableHrt(targetTable, sourceTable);
            bool expandable = !sameShape && IsExpandableHrt(targetTable, sourceTable);
            // The three conversion checks test disjoint shape pairs, so at most one of them is
            // true, and the Reason text picks whichever it is.
            bool rescalable = !sameShape && IsRescalableTable(targetTable, sourceTable);
            bool transformable = condensable || expandable || rescalable;

            int changedCells = 0;
            int changedAxis = 0;
            // Both extremes start at 0, so MinCellDelta is never above 0 and MaxCellDelta never
            // below 0. If every changed cell rises by 1 to 3, the result is min 0 and max 3.
            float minDelta = 0;
            float maxDelta = 0;
            bool enabledChanged = false;

            if (sameShape)
            {
                // Output is a flat array of Rows times Cols cells. Deltas are source minus target,
                // so a positive delta means the import raises that cell.
                for (int i = 0; i < targetTable.Rows * targetTable.Cols; i++)
                {
                    float delta = sourceTable.Output[i] - targetTable.Output[i];
                    if (delta != 0)
                    {
                        changedCells++;
                        if (delta < minDelta)
                            minDelta = delta;
                        if (delta > maxDelta)
                            maxDelta = delta;
                    }
                }

                // Input0 has one breakpoint per column, and each differing breakpoint adds one to
                // the axis count.
                for (int col = 0; col < targetTable.Cols; col++)
                    if (sourceTable.Input0[col] != targetTable.Input0[col])
                        changedAxis++;

                // The row axis is compared only for multi-row tables, the same rule the copy in
                // ApplySelected follows.
                if (targetTable.Rows > 1)
                    for (int row = 0; row < targetTable.Rows; row++)
                        if (sourceTable.Input1[row] != targetTable.Input1[row])
                            changedAxis++;

                enabledChanged = sourceTable.Enabled != targetTable.Enabled;
            }

            // Any shape difference counts as a change, even when no cells were compared.
            bool anyChange = !sameShape || changedCells > 0 || changedAxis > 0 || enabledChanged;

            // Same-shape tables are Exact when the ids match and Remapped when paired by name.
            // Other shapes are Resized when convertible and Incompatible otherwise. Reason and
            // Details prefer the conversion text, then the size text, then identical values or a
            // count summary.
            analysis.Candidates.Add(new CalibrationImportCandidate
            {
                Kind = CalibrationImportCandidateKind.Table,
                MatchType = sameShape
                    ? (targetTable.Id == sourceTable.Id ? CalibrationImportMatchType.Exact : CalibrationImportMatchType.Remapped)
                    : (transformable ? CalibrationImportMatchType.Resized : CalibrationImportMatchType.Incompatible),
                Action = sameShape || transformable ? CalibrationImportAction.Import : CalibrationImportAction.Ignore,
                Importable = sameShape || transformable,
                Selected = (sameShape || transformable) && anyChange,
                SafeDefault = (sameShape || transformable) && anyChange,
                IsChanged = anyChange,
                ChangedCellCount = changedCells,
                ChangedAxisCount = changedAxis,
                MinCellDelta = minDelta,
                MaxCellDelta = maxDelta,
                EnabledChanged = enabledChanged,
                TargetModelId = targetTable.Id,
                SourceModelId = sourceTable.Id,
                TargetModelName = targetTable.Name,
                SourceModelName = sourceTable.Name,
                ItemName = targetTable.Name,
                TargetValue = TableSummary(targetTable),
                SourceValue = TableSummary(sourceTable),
                Reason = condensable
                    ? "16 points reduced to first and last"
                    : (expandable
                        ? "2 points spread over 16 (straight line)"
                        : (rescalable
                            ? "16x16 interpolated to 8x8"
                            : (!sameShape ? "Different table size" : (!anyChange ? "Identical values" : TableChangeSummary(changedCells, changedAxis, enabledChanged))))),
                Details = condensable
                    ? "The target table is a 2-point line. The first and last points of the imported 16-point " +
                      "table will be used; any curvature in between is lost."
                    : (expandable
                        ? "The target table has 16 points. The imported 2-point line is spread evenly across them, " +
                          "so the calibration stays a straight line between the same endpoints."
                        : (rescalable
                            ? "The target table is 8x8. The new axes keep the imported endpoints, evenly re-spread; " +
                              "output values are interpolated from the imported 16x16 data."
                            : (sameShape
                                ? "The table can be copied directly. Axes and output values will be imported."
                                : "FENLAVIK does not interpolate or resize tables of this shape, so this table keeps its current values.")))
            });
        }

        /// <summary>
        /// Each candidate looks up its own source driver by SourceModelId. The stored indices are
        /// checked against the current array lengths, so a stale or out-of-range candidate is
        /// skipped rather than throwing.
        /// </summary>
        private static void ApplyDriver(DeviceDataModel targetModel, DeviceDataModel sourceModel, DriverModel targetDriver,
            IEnumerable<CalibrationImportCandidate> decisions)
        {
            foreach (CalibrationImportCandidate candidate in decisions)
            {
                DriverModel sourceDriver = sourceModel.GetDriverModel(candidate.SourceModelId);
                if (sourceDriver == null)
                    continue;

                switch (candidate.Kind)
                {
                    case CalibrationImportCandidateKind.DriverParameter:
                        // Both indices must fall inside their drivers' ConfigParams arrays. The
                        // value is copied as a raw float, so combo-box option ids are carried over
                        // unchanged.
                        if (candidate.TargetIndex < 0 || candidate.TargetIndex >= targetDriver.ConfigParams.Length ||
                            candidate.SourceIndex < 0 || candidate.SourceIndex >= sourceDriver.ConfigParams.Length)
                            continue;

                        targetDriver.ConfigParams[candidate.TargetIndex].Value =
                            sourceDriver.ConfigParams[candidate.SourceIndex].Value;
                        break;

                    case CalibrationImportCandidateKind.DriverInput:
                        // Editability is checked again here, so a fixed input is never written
                        // even if such a candidate reaches this method.
                        if (!targetDriver.EditableInputs || candidate.TargetIndex < 0 ||
                            candidate.TargetIndex >= targetDriver.InputLinkIds.Length || candidate.SourceIndex < 0 ||
                            candidate.SourceIndex >= sourceDriver.InputLinkIds.Length)
                            continue;

                        // The link is resolved again at apply time against the models passed in
                        // now. A result of 0 means no id or name match, and the slot keeps its
                        // current link.
                        ushort inputId = ResolveDataLinkId(targetModel, sourceModel,
                            sourceDriver.InputLinkIds[candidate.SourceIndex]);
                        if (inputId == 0)
                            continue;

                        targetDriver.InputLinkIds[candidate.TargetIndex] = inputId;
                        break;

                    case CalibrationImportCandidateKind.DriverOutput:
                        // Same guards as for inputs, applied to the output arrays and the outputs'
                        // editability flag.
                        if (!targetDriver.EditableOutputs || candidate.TargetIndex < 0 ||
                            candidate.TargetIndex >= targetDriver.OutputLinkIds.Length || candidate.SourceIndex < 0 ||
                            candidate.SourceIndex >= sourceDriver.OutputLinkIds.Length)
                            continue;

                        ushort outputId = ResolveDataLinkId(targetModel, sourceModel,
                            sourceDriver.OutputLinkIds[candidate.SourceIndex]);
                        if (outputId == 0)
                            continue;

                        targetDriver.OutputLinkIds[candidate.TargetIndex] = outputId;
                        break;
                }
            }
        }

        /// <summary>
        /// Maps each normalized name to every index that carries it, in ascending order, so
        /// duplicate names keep all their positions.
        /// </summary>
        private static Dictionary<string, List<int>> BuildParamIndex(DriverModel driver)
        {
            Dictionary<string, List<int>> result = new Dictionary<string, List<int>>();

            for (int i = 0; i < driver.ConfigParams.Length; i++)
            {
                string name = Normalize(driver.ConfigParams[i].Name);
                if (!result.ContainsKey(name))
                    result[name] = new List<int>();

                result[name].Add(i);
            }

            return result;
        }

        /// <summary>
        /// Returns the source index to seed a target parameter from, or -1. All of these must hold:
        /// the target driver's Id is in SeededParams, the target parameter's normalized name has an
        /// entry, the mapped source name exists on the source driver, and both parameters are
        /// InputBox.
        /// </summary>
        private static int FindSeedParam(DriverModel sourceDriver, Dictionary<string, List<int>> sourceParamsByName,
            DriverModel targetDriver, DriverModelParam targetParam)
        {
            if (!SeededParams.TryGetValue(targetDriver.Id, out Dictionary<string, string> mapping))
                return -1;

            // The mapping keys were normalized when the map was built, so the lookup normalizes as
            // well.
            if (!mapping.TryGetValue(Normalize(targetParam.Name), out string sourceName))
                return -1;

            List<int> candidates;
            if (!sourceParamsByName.TryGetValue(Normalize(sourceName), out candidates))
                return -1;

            foreach (int sourceIndex in candidates)
            {
                // Limiting seeds to InputBox pairs keeps combo-box option ids from being copied
                // between different parameters.
                if (sourceDriver.ConfigParams[sourceIndex].Type == targetParam.Type &&
                    targetParam.Type == ParamType.InputBox)
                    return sourceIndex;
            }

            return -1;
        }

        /// <summary>
        /// Returns the first same-name source index whose parameter IsCompatibleWith the target, or
        /// -1 when the name is absent or no candidate is compatible.
        /// </summary>
        private static int FindCompatibleParam(DriverModel sourceDriver,
            Dictionary<string, List<int>> sourceParamsByName, DriverModelParam targetParam)
        {
            List<int> candidates;
            if (!sourceParamsByName.TryGetValue(Normalize(targetParam.Name), out candidates))
                return -1;

            foreach (int sourceIndex in candidates)
            {
                if (targetParam.IsCompatibleWith(sourceDriver.ConfigParams[sourceIndex]))
                    return sourceIndex;
            }

            return -1;
        }

        /// <summary>
        /// An id that exists in the target wins, whatever its name. Otherwise the source link's
        /// name is matched against the target links. For example, source id 40 missing from the
        /// target with no matching name returns 0.
        /// </summary>
        private static ushort ResolveDataLinkId(DeviceDataModel targetModel, DeviceDataModel sourceModel, ushort sourceId)
        {
            if (targetModel.GetDataLink(sourceId) != null)
                return sourceId;

            string sourceName = sourceModel.GetDataLink(sourceId)?.Name;
            if (string.IsNullOrWhiteSpace(sourceName))
                return 0;

            DataLinkModel match = targetModel.AllDataLinks.Values.FirstOrDefault(link => SameName(link.Name, sourceName));
            return match == null ? (ushort)0 : match.Id;
        }

        /// <summary>
        /// Requires the same TableType plus equal row and column counts. A null table on either
        /// side is never the same shape.
        /// </summary>
        private static bool IsSameShape(TableModel target, TableModel source)
        {
            return target != null && source != null && target.Type == source.Type && target.Rows == source.Rows &&
                   target.Cols == source.Cols;
        }

        // A 16-point source table imported into a 2-point target table.
        internal static bool IsCondensableHrt(TableModel target, TableModel source)
        {
            return target != null && source != null &&
                target.Type == TableType.T1x2 && target.Rows == 1 && target.Cols == 2 &&
                source.Type == TableType.T1x16 && source.Rows == 1 && source.Cols == 16;
        }

        /// <summary>
        /// The reverse of IsCondensableHrt: a 2-point source imported into a 16-point target.
        /// </summary>
        internal static bool IsExpandableHrt(TableModel target, TableModel source)
        {
            return target != null && source != null &&
                target.Type == TableType.T1x16 && target.Rows == 1 && target.Cols == 16 &&
                source.Type == TableType.T1x2 && source.Rows == 1 && source.Cols == 2;
        }

        /// <summary>
        /// Only a 16x16 source into an 8x8 target qualifies. Every other pair of grid sizes stays
        /// Incompatible.
        /// </summary>
        private static bool IsRescalableTable(TableModel target, TableModel source)
        {
            return target != null && source != null && target.Type == TableType.T8x8 && target.Rows == 8 &&
                target.Cols == 8 && source.Type == TableType.T16x16 && source.Rows == 16 && source.Cols == 16;
        }

        // Keeps only the first and last points of the source table.
        internal static void ApplyCondensedHrt(TableModel target, TableModel source)
        {
            // For a 16-point source lastIndex is 15, so the axis and output both become the values
            // at points 0 and 15.
            int lastIndex = source.Cols - 1;
            target.Enabled = source.Enabled;
            target.Input0.CopyFrom(new float[] { source.Input0[0], source.Input0[lastIndex] });
            target.Output.CopyFrom(new float[] { source.Output[0], source.Output[lastIndex] });
        }

        /// <summary>
        /// The axis and the output are both spread linearly between the source's two points, so the
        /// table stays the same straight line. An output of 10 to 40 becomes 10, 12, and so on up
        /// to 40, in steps of 2.
        /// </summary>
        internal static void ApplyExpandedHrt(TableModel target, TableModel source)
        {
            target.Enabled = source.Enabled;
            target.Input0.CopyFrom(SpreadAxis(source.Input0.ToArray(), target.Cols));
            target.Output.CopyFrom(SpreadAxis(source.Output.ToArray(), target.Cols));
        }

        /// <summary>
        /// Replaces the axes and every cell of an 8x8 target using data from a 16x16 source.
        /// </summary>
        private static void ApplyRescaledTable(TableModel target, TableModel source)
        {
            float[] sourceAxis0 = source.Input0.ToArray();
            float[] sourceAxis1 = source.Input1.ToArray();
            float[] sourceOutput = source.Output.ToArray();
            // The new axes span the same endpoints as the source axes, so the samples cover the
            // source grid from edge to edge.
            float[] targetAxis0 = SpreadAxis(sourceAxis0, target.Cols);
            // Input1 is the row axis, so it is spread over Rows, while Input0 is spread over Cols.
            float[] targetAxis1 = SpreadAxis(sourceAxis1, target.Rows);
            float[] targetOutput = new float[target.Rows * target.Cols];

            for (int row = 0; row < target.Rows; row++)
            {
                for (int col = 0; col < target.Cols; col++)
                {
                    // Cells are stored row-major, so cell (row, col) sits at row times Cols plus
                    // col. source.Cols is the stride SampleBilinear uses to index the source
                    // output.
                    targetOutput[row * target.Cols + col] = SampleBilinear(sourceAxis0, sourceAxis1, sourceOutput,
                        source.Cols, targetAxis0[col], targetAxis1[row]);
                }
            }

            // The target is written only after every sample has been computed from arrays taken
            // from the source.
            target.Enabled = source.Enabled;
            target.Input0.CopyFrom(targetAxis0);
            target.Input1.CopyFrom(targetAxis1);
            target.Output.CopyFrom(targetOutput);
        }

        /// <summary>
        /// Returns count evenly spaced values from the first to the last element of source and
        /// ignores the middle values. With first 0, last 1400 and count 8, the step is 200: 0, 200,
        /// and so on up to 1400. The callers pass 16 or 8.
        /// </summary>
        private static float[] SpreadAxis(float[] source, int count)
        {
            float start = source[0];
            float end = source[source.Length - 1];
            float[] result = new float[count];
            for (int i = 0; i < count; i++)
                result[i] = start + (end - start) * i / (count - 1);

            return result;
        }

        /// <summary>
        /// Interpolates along axis0 within the bottom and top rows, then between those two results
        /// along axis1. With fractions 0.5 and 0.25, bottom cells 0 and 10 and top cells 20 and 30
        /// give 5 and 25, then 10.
        /// </summary>
        private static float SampleBilinear(float[] axis0, float[] axis1, float[] output, int cols, float value0, float value1)
        {
            FindSegment(axis0, value0, out int left, out int right, out float horizontalFraction);
            FindSegment(axis1, value1, out int bottom, out int top, out float verticalFraction);
            float lower = Lerp(output[bottom * cols + left], output[bottom * cols + right], horizontalFraction);
            float upper = Lerp(output[top * cols + left], output[top * cols + right], horizontalFraction);
            return Lerp(lower, upper, verticalFraction);
        }

        /// <summary>
        /// Finds the neighbouring axis indices around a value and how far between them it lies.
        /// Direction comes from the endpoints, so descending axes work too: in 0, 10, 20 the value
        /// 15 gives 1, 2 and 0.5, and in 20, 10, 0 it gives 0, 1 and 0.5. On a shared breakpoint
        /// the first segment wins.
        /// </summary>
        private static void FindSegment(float[] axis, float value, out int lower, out int upper, out float fraction)
        {
            bool ascending = axis[axis.Length - 1] >= axis[0];
            for (int i = 0; i < axis.Length - 1; i++)
            {
                float current = axis[i];
                float next = axis[i + 1];
                if (ascending ? value >= current && value <= next : value <= current && value >= next)
                {
                    lower = i;
                    upper = i + 1;
                    // A flat segment would divide by zero, so its fraction is 0 and the lower
                    // point's value is used.
                    fraction = next == current ? 0 : (value - current) / (next - current);
                    return;
                }
            }

            // Outside the axis the value clamps to the nearer end. Both indices point to the last
            // or the first breakpoint with fraction 0, so the edge cell is returned unchanged.
            bool afterEnd = ascending ? value > axis[axis.Length - 1] : value < axis[axis.Length - 1];
            lower = upper = afterEnd ? axis.Length - 1 : 0;
            fraction = 0;
        }

        /// <summary>
        /// A fraction of 0 gives a and 1 gives b. Values outside that range extrapolate along the
        /// same line.
        /// </summary>
        private static float Lerp(float a, float b, float fraction)
        {
            return a + (b - a) * fraction;
        }

        /// <summary>
        /// A report-only entry with no model ids, used when a whole model is missing. Importable is
        /// false, so ApplySelected never acts on it.
        /// </summary>
        private static CalibrationImportCandidate Warning(string text)
        {
            return new CalibrationImportCandidate
            {
                Kind = CalibrationImportCandidateKind.Warning,
                MatchType = CalibrationImportMatchType.Incompatible,
                Action = CalibrationImportAction.Ignore,
                Importable = false,
                IsChanged = true,
                Reason = text,
                Details = text
            };
        }

        /// <summary>
        /// Builds a Missing, ignored entry for a driver or table. Ids fall back to 0 when a model
        /// is absent, and ItemName prefers the target's name over the source's.
        /// </summary>
        private static CalibrationImportCandidate NotImportable(CalibrationImportCandidateKind kind, DataModel target,
            DataModel source, string reason, string details)
        {
            return new CalibrationImportCandidate
            {
                Kind = kind,
                MatchType = CalibrationImportMatchType.Missing,
                Action = CalibrationImportAction.Ignore,
                Importable = false,
                TargetModelId = target?.Id ?? 0,
                SourceModelId = source?.Id ?? 0,
                TargetModelName = target?.Name,
                SourceModelName = source?.Name,
                ItemName = target?.Name ?? source?.Name,
                Reason = reason,
                Details = details,
                IsChanged = true
            };
        }

        /// <summary>
        /// Puts the target and source link texts on two lines for the details pane.
        /// </summary>
        private static string LinkDetails(DeviceDataModel targetModel, DeviceDataModel sourceModel, ushort targetId,
            ushort sourceId)
        {
            return "Target: " + DataLinkText(targetModel, targetId) + Environment.NewLine +
                   "Source: " + DataLinkText(sourceModel, sourceId);
        }

        /// <summary>
        /// Shows the id alone when the model or link is absent or unnamed, and otherwise shows the
        /// id, a dash and the link name.
        /// </summary>
        private static string DataLinkText(DeviceDataModel model, ushort id)
        {
            string name = model?.GetDataLink(id)?.Name;
            return id + (string.IsNullOrWhiteSpace(name) ? string.Empty : " - " + name);
        }

        /// <summary>
        /// Returns an empty string for a null table, otherwise the table type followed by rows x
        /// columns, such as 16x16.
        /// </summary>
        private static string TableSummary(TableModel table)
        {
            return table == null ? string.Empty : table.Type + " " + table.Rows + "x" + table.Cols;
        }

        /// <summary>
        /// Guards against name arrays that are shorter than the link arrays by returning an empty
        /// name.
        /// </summary>
        private static string SafeName(string[] names, int index)
        {
            return names == null || index < 0 || index >= names.Length ? string.Empty : names[index];
        }

        /// <summary>
        /// Shows at most three decimals and drops trailing zeros, so 1.23456 shows as 1.235 and 2
        /// as 2. The current culture's decimal separator is used.
        /// </summary>
        private static string FormatValue(float value)
        {
            return value.ToString("0.###");
        }

        // A combo box stores the index of its chosen item, so the report shows the item's name.
        private static string FormatParamValue(DriverModelParam param)
        {
            if (param.Type == ParamType.ComboBox && param.Options != null)
            {
                // The float is rounded and clamped to the ushort range before being compared with
                // option ids. A value of 2.6 becomes 3, negative values become 0, and Math.Round's
                // default rounds 2.5 to 2.
                ushort index = (ushort)Math.Min(ushort.MaxValue, Math.Max(0, Math.Round(param.Value)));
                foreach (ComboBoxOption option in param.Options)
                {
                    if (option.Id == index)
                        return option.Name;
                }
            }

            // When no option has that id, the raw number is shown instead.
            return FormatValue(param.Value);
        }

        /// <summary>
        /// Joins only the non-zero parts; for example, 3 cells and 1 breakpoint give "3 cells
        /// differ · 1 axis breakpoint moved". AnalyseTable calls it only when something changed, so
        /// at least one part is present.
        /// </summary>
        private static string TableChangeSummary(int changedCells, int changedAxis, bool enabledChanged)
        {
            List<string> parts = new List<string>();
            if (changedCells > 0)
                parts.Add(changedCells + (changedCells == 1 ? " cell differs" : " cells differ"));
            if (changedAxis > 0)
                parts.Add(changedAxis + (changedAxis == 1 ? " axis breakpoint moved" : " axis breakpoints moved"));
            if (enabledChanged)
                parts.Add("enabled state differs");

            return string.Join(" · ", parts);
        }

        /// <summary>
        /// Compares names after whitespace normalization, so differences in case, padding or
        /// internal spacing do not prevent a match.
        /// </summary>
        private static bool SameName(string left, string right)
        {
            return string.Equals(Normalize(left), Normalize(right), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Trims, lowercases with the invariant culture and collapses runs of spaces, tabs and line
        /// breaks to one space. For example, "  CL  Min", a tab, "Duty " becomes "cl min duty",
        /// which is the form of the SeededParams keys.
        /// </summary>
        private static string Normalize(string value)
        {
            return string.Join(" ", (value ?? string.Empty).Trim().ToLowerInvariant()
                .Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
