/*
 * Builds the set of widget layouts the user can choose from and tracks which one is current.
 * ReadLayouts pairs each .melayout file in the user layouts folder with a resource of the same
 * path, falling back to the default layout resource. It then adds every built-in assembly layout
 * whose key is not already taken, giving each a file location in the user folder. ToResourcePath
 * and ToOsPath translate between paths under that folder and resource paths under the layouts
 * resource folder. The current layout name is stored in application settings, and GetCurrentLayout
 * rebuilds the matching resource key from it.
 */
using FENLAVIK.IO;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FENLAVIK.UI.Model.Layout
{
    public class LayoutManagerModel : ILayoutManagerModel
    {
        public LayoutManagerModel(IApplicationModel applicationModel)
        {
            this.ApplicationModel = applicationModel;
        }

        public Dictionary<string, WidgetLayout> ReadLayouts()
        {
            var layouts = new Dictionary<string, WidgetLayout>();

            // Only the top level of the folder is searched, and the suffix test is case-sensitive.
            var filesPath = Directory.GetFiles(Defaults.MELAYOUTS_FOLDER_PATH).Where(x => x.EndsWith(".melayout")).ToList();
            foreach (var path in filesPath)
            {
                // Stripping the folder prefix leaves a path that normally starts with a separator,
                // which ToResourcePath handles.
                var relativePath = path.Substring(Defaults.MELAYOUTS_FOLDER_PATH.Length);
                relativePath = ToResourcePath(relativePath);

                var source = ResourcesModel.FindLayoutByPath(relativePath);
                // A user file with no same-named resource still gets a layout built on the default
                // layout resource; if that is missing too, the file is skipped.
                if (source == null)
                {
                    source = ResourcesModel.FindLayoutByPath(ToResourcePath(Defaults.DEFAULT_LAYOUT_NAME));
                }
                if (source != null)
                {
                    var fileSource = new FileSource(path);
                    var layout = new WidgetLayout(source, fileSource);
                    layouts[relativePath] = layout;
                }
            }

            var defaultLayouts = GetDefaultLayoutFiles();
            foreach (var file in defaultLayouts)
            {
                // User files were added first, so a built-in layout is only added when no user
                // file took its key.
                if (!layouts.ContainsKey(file.AbsolutePath))
                {
                    var source = ResourcesModel.FindLayoutByPath(file.AbsolutePath);
                    // The file location points into the user folder, where a copy of this built-in
                    // layout would live.
                    var fileSource = new FileSource(Path.Combine(Defaults.MELAYOUTS_FOLDER_PATH, ToOsPath(file.OSPath)));
                    var layout = new WidgetLayout(source, fileSource);

                    layouts[file.AbsolutePath] = layout;
                }
            }

            return layouts;
        }

        /// <summary>
        /// Drops the leading layouts folder name so the result is relative to
        /// MELAYOUTS_FOLDER_PATH, which is itself the layouts root.
        /// </summary>
        private string ToOsPath(string resourcePath)
        {
            var relative = ResourcesModel.ToOsPath(resourcePath);
            if (relative.StartsWith(LAYOUT_FOLDER + System.IO.Path.DirectorySeparatorChar))
            {
                return relative.Substring(LAYOUT_FOLDER.Length + 1);
            }
            return relative;
        }

        private string ToResourcePath(string osPath)
        {
            // Path.Combine would discard LAYOUT_FOLDER when the second part starts with a
            // separator, so that case is joined by plain concatenation.
            if (osPath.StartsWith(string.Format("{0}", Path.DirectorySeparatorChar)))
            {
                return ResourcesModel.ToResourcePath(LAYOUT_FOLDER + osPath);
            }
            return ResourcesModel.ToResourcePath(Path.Combine(LAYOUT_FOLDER, osPath));
        }

        public WidgetLayout CreateLayout(string filePath)
        {
            WidgetLayout layout = null;

            // Every new layout starts from the default layout resource; null is returned when that
            // resource cannot be found.
            var source = ResourcesModel.FindLayoutByPath(ToResourcePath(Defaults.DEFAULT_LAYOUT_NAME));
            if (source != null)
            {
                var fileSource = new FileSource(filePath);
                layout = new WidgetLayout(source, fileSource);
            }

            return layout;
        }

        public void SetCurrentLayout(WidgetLayout layout)
        {
            // Only the file name without extension is saved, which GetCurrentLayout later turns
            // back into "Layouts/<name>.melayout".
            FENLAVIK.Properties.Settings.Default.Layout = Path.GetFileNameWithoutExtension(layout.Path);
            FENLAVIK.Properties.Settings.Default.Save();

            // The application's active layout is only swapped while device data is present; the
            // setting is saved either way.
            if (ApplicationModel.DeviceDataModel != null)
            {
                ApplicationModel.WidgetLayout = layout;
            }
        }

        public WidgetLayout GetCurrentLayout()
        {
            var layoutFilepath = "Layouts/" + ApplicationModel.DefaultLayoutFileName + ".melayout";

            var source = ResourcesModel.FindLayoutByPath(layoutFilepath);
            if (source == null)
            {
                source = ResourcesModel.FindLayoutByPath(ToResourcePath(Defaults.DEFAULT_LAYOUT_NAME));
            }

            // Source may still be null here when neither the named nor the default resource
            // exists.
            var fileSource = new FileSource(Path.Combine(Defaults.MELAYOUTS_FOLDER_PATH, ToOsPath(layoutFilepath)));

            return new WidgetLayout(source, fileSource);
        }

        public WidgetLayout GetCurrentLayout(Dictionary<string, WidgetLayout> list)
        {
            var layoutName = "Layouts/" + ApplicationModel.DefaultLayoutFileName + ".melayout";
            WidgetLayout layout = null;
            // Returns null when the list has no entry under this key.
            list.TryGetValue(layoutName, out layout);

            return layout;
        }

        private FENLAVIK.Xml.Model.Net.Resources.FileInfo[] GetDefaultLayoutFiles()
        {
            return ResourcesModel.AssemblyLayouts.ListFiles(true);
        }

        private FENLAVIK.UI.Model.Main.IApplicationModel ApplicationModel { get; set; }

        /// <summary>
        /// Read through ApplicationModel on every access rather than cached.
        /// </summary>
        private FENLAVIK.UI.Model.Resources.IResourcesModel ResourcesModel
        {
            get
            {
                return this.ApplicationModel.ResourcesModel;
            }
        }

        static readonly string LAYOUT_FOLDER = FENLAVIK.UI.Model.Resources.ResourcesModel.LAYOUTS_FOLDER_NAME;
    }
}
