/*
 * Keeps an index from a ushort compatible id to every table preset declaring that id, each paired
 * with the preset collection it came from. The constructor fills the index first from embedded
 * resources under "Presets" and then from the user presets folder, creating that folder when it is
 * missing. Any file that fails to load is logged and skipped. AddPresets and RemovePresets keep
 * the index in step when collections change later, and GetPresets reads it.
 */
using FENLAVIK.IO;
using FENLAVIK.Models.Presets;
using FENLAVIK.Util.Config;
using FENLAVIK.Util.Log;
using DradaZa;
using System;
using System.Collections.Generic;
using System.IO;

namespace FENLAVIK.UI.Model.Presets
{
    /// <summary>
    /// Provider of presets for managing .mepres files.
    /// </summary>
    public class PresetsModel : IPresetsModel
    {
		/// <summary>
		/// Each value pairs the owning collection with one table preset, so removal can match both
		/// parts.
		/// </summary>
		private Dictionary<ushort, List<Tuple<IPresets, IPreset>>> CompatiblePresets { get; set; }
        private static FENLAVIK.Util.Log.ILogger Logger = LogRepository.Instance["Core"];
        private static string ME_PRES_EXT = ".mepres";

		public PresetsModel()
		{
			this.CompatiblePresets = new Dictionary<ushort, List<Tuple<IPresets, IPreset>>>();
			LoadResourcePresets();
			LoadUserPresets();
		}

		private void LoadResourcePresets()
		{
            var presetList = ResourceHelper.ListEmbeddedResources("Presets");

            if (presetList != null)
			{
				foreach (var pres in presetList)
				{
					// The extension test is case-sensitive; other resources under Presets are
					// ignored.
					if (pres.EndsWith(ME_PRES_EXT))
					{
						try
						{
							var presets = FENLAVIK.Models.Presets.PresetFactory.Create(new ResourceSource(pres));
							AddPresets(presets);
						}
                        catch(Exception ex)
                        {
                            Logger.LogError("PresetsModel:LoadResourcePresets:Error processing preset resource [" + pres + "]" + Environment.NewLine + ex.ToString());
                        }
                    }
				}
			}
		}
        
		private void LoadUserPresets()
		{
			if (Directory.Exists(Defaults.USER_PRESETS_FOLDER_PATH))
			{
				foreach (var pres in Directory.GetFiles(Defaults.USER_PRESETS_FOLDER_PATH))
				{
					if (pres.EndsWith(ME_PRES_EXT))
					{
						try
						{
							var presets = FENLAVIK.Models.Presets.PresetFactory.Create(new FileSource(pres));
							AddPresets(presets);
						}
						catch (Exception ex)
						{
							Logger.LogError("PresetsModel:LoadUserPresets:Error processing preset file [" + pres + "]" + Environment.NewLine + ex.ToString());
						}
					}
				}
			}
			else
			{
				//directory not exists so try to create it
				try
				{
					// A newly created folder holds no files, so no user presets load in this run.
					Directory.CreateDirectory(Defaults.USER_PRESETS_FOLDER_PATH);
				}
				catch (Exception ex)
				{
					Logger.LogError("PresetsModel:LoadUserPresets:Error creating preset directory [" + Defaults.USER_PRESETS_FOLDER_PATH + "]" + Environment.NewLine + ex.ToString());
				}
			}
		}

		/// <summary>
		/// Adding the same collection twice, or a table that lists an id twice, leaves duplicate
		/// entries.
		/// </summary>
		public void AddPresets(IPresets presets)
		{
			foreach (var tablePresets in presets.Tables)
			{
				AddTablePreset(presets, tablePresets);
			}
		}

		private void AddTablePreset(IPresets parent, ITablePreset table)
		{
			// Null tables are skipped rather than indexed.
			if (table == null)
			{
				return;
			}

			foreach (var compatibleId in table.CompatibleIds)
			{
				List<Tuple<IPresets, IPreset>> presetList;
				if (!CompatiblePresets.TryGetValue(compatibleId, out presetList))
				{
					presetList = new List<Tuple<IPresets, IPreset>>();
					CompatiblePresets[compatibleId] = presetList;
				}
				// A table with three compatible ids is listed under all three keys.
				presetList.Add(new Tuple<IPresets, IPreset>(parent, table));
			}
		}

		public void RemovePresets(IPresets presets)
		{
			foreach (var tablePresets in presets.Tables)
			{
				RemoveTablePreset(presets, tablePresets);
			}
		}

		private void RemoveTablePreset(IPresets source, ITablePreset table)
		{
			if (table == null)
			{
				return;
			}

			foreach (var compatibleId in table.CompatibleIds)
			{
				List<Tuple<IPresets, IPreset>> presetList;
				if (CompatiblePresets.TryGetValue(compatibleId, out presetList))
				{
					// Matches by reference on both the collection and the table, so only the exact
					// objects that were added are removed. A list left empty stays in the
					// dictionary.
					presetList.RemoveAll((tuple) => (tuple.Item1 == source && tuple.Item2 == table));
				}
			}
		}

        public Tuple<IPresets, IPreset>[] GetPresets(ushort id)
        {
            // Unknown ids yield an empty array, never null. A known id yields a copy, so changing
            // that array does not touch the index.
            Tuple<IPresets, IPreset>[] result = new Tuple<IPresets, IPreset>[0];
            List<Tuple<IPresets, IPreset>> presetList;

            if (CompatiblePresets.TryGetValue(id, out presetList))
            {
                result = presetList.ToArray();
            }
            return result;
        }
    }
}
