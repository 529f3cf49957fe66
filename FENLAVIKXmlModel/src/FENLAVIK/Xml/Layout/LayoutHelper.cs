/*
 * Loads layout XML from a file path or a stream. Version 1 loads deserialize the XML and then pass
 * it through each registered adapter in list order. Version 2 loads try V2 deserialization first.
 * If that fails, or the version string does not match, they reload the source as V1 and convert
 * it. The adapter list and the converter are set up once in the static constructor and shared by
 * all calls. The migration method uses the V2 loader to rewrite every matching file in a folder,
 * keeping a backup and deleting the original.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENLAVIK.Util.IO;
using FENLAVIK.Util.Log;
using FENLAVIK.Util.Xml;
using LayoutV1 = FENLAVIK.Xml.Model.Layout.V1;
using FENLAVIK.Xml.Model.Layout.V2;
using LayoutV2 = FENLAVIK.Xml.Model.Layout.V2;

namespace FENLAVIK.Xml.Layout
{
    /// <summary>
    /// Layout helper.
    /// </summary>
    public class LayoutHelper
    {
        private static readonly ILogger Logger = LogRepository.Instance["Core"];

        /// <summary>
        /// Each adapter gets the result of the one before it, so list order decides the order of
        /// the rewrites.
        /// </summary>
        private static List<ILayoutAdapter> LayoutAdapters { get; set; }

        private static ILayoutConverter LayoutConverter { get; set; }

        static LayoutHelper()
        {
            // Only the digital readout adapter is registered, and it must run before conversion,
            // since the converter reads MultiDroWidget instances for the "MDRO" code.
            LayoutAdapters = new List<ILayoutAdapter>();
            LayoutAdapters.Add(new DigitalReadoutLayoutAdapter());
            LayoutConverter = new LayoutConverter();
        }
        /// <summary>
        /// Loads the layout version 1.
        /// </summary>
        /// <returns>The layout version 1.</returns>
        /// <param name="layoutFile">Layout file.</param>
        public static LayoutV1.Layout LoadLayoutV1(string layoutFile)
        {
            try
            {
                // Any exception during loading or adapting is logged and turned into null, so
                // callers cannot tell a failed load from an empty one.
                LayoutV1.Layout layout = XmlHelper.CreateObjectFromFile<LayoutV1.Layout>(layoutFile);

                if (layout != null)
                {
                    foreach (ILayoutAdapter layoutAdapter in LayoutAdapters)
                    {
                        // The result is reassigned, so an adapter may return a different object
                        // than the one it was given.
                        layout = layoutAdapter.Adapt(layout);
                    }
                }

                return layout;
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:Error in loading version 1 layout file. Exception: {2}", "LayoutHelper", "LoadLayoutV1", e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Loads the layout version 1.
        /// </summary>
        /// <returns>The layout version 1.</returns>
        /// <param name="layoutStream">Layout stream.</param>
        public static LayoutV1.Layout LoadLayoutV1(Stream layoutStream)
        {
            try
            {
                // Deserialization reads from the stream's current position; the V2 loaders seek to
                // the start before calling this.
                LayoutV1.Layout layout = XmlHelper.CreateObject<LayoutV1.Layout>(layoutStream);

                if (layout != null)
                {
                    foreach (ILayoutAdapter layoutAdapter in LayoutAdapters)
                    {
                        layout = layoutAdapter.Adapt(layout);
                    }
                }

                return layout;
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:Error in loading version 1 layout stream. Exception:{2}{3}", "LayoutHelper", "LoadLayoutV1",
                    Environment.NewLine, e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Loads a V2 layout, trying to convert it from V1 if needed.
        /// </summary>
        /// <returns>The layout.</returns>
        /// <param name="layoutFile">Layout file.</param>
        public static LayoutV2.Layout LoadLayoutV2(string layoutFile)
        {
            LayoutV2.Layout layout = null;

            try
            {
                layout = XmlHelper.CreateObjectFromFile<LayoutV2.Layout>(layoutFile);

                // A null result, a missing Version, or a different version string (compared
                // ordinally and case-sensitively) all count as "not V2" and trigger the V1
                // fallback.
                if (layout == null ||
                    layout.Version == null ||
                    !layout.Version.Equals(LayoutV2.Layout.LAYOUT_VERSION_2))
                {
                    // Cleared first so that a V2 object with the wrong version is never returned
                    // when the V1 fallback also fails.
                    layout = null;

                    // LoadLayoutV1 catches its own errors and returns null. An exception that
                    // reaches the catch below therefore comes from V2 deserialization or from
                    // Convert, and in the Convert case the V1 load and conversion are tried once
                    // more.
                    LayoutV1.Layout layoutV1 = LayoutHelper.LoadLayoutV1(layoutFile);

                    if (layoutV1 != null)
                    {
                        layout = LayoutConverter.Convert(layoutV1);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:New XML format not recognized File=[{2}]. Error:\n\r{3}", "LayoutHelper", "LoadLayoutV2",
                    layoutFile, e.ToString());

                // If the second attempt also throws, its own exception is discarded: the log
                // carries only the first exception's message, and null is returned.
                try
                {
                    LayoutV1.Layout layoutV1 = LayoutHelper.LoadLayoutV1(layoutFile);
                    if (layoutV1 != null)
                    {
                        layout = LayoutConverter.Convert(layoutV1);
                    }
                }
                catch
                {
                    Logger.LogError("{0}:{1}:No XML recognized. Error:\n\r{2}", "LayoutHelper", "LoadLayoutV2", e.Message);
                }
            }

            return layout;
        }

        /// <summary>
        /// Loads a V2 layout, trying to convert it from V1 if needed.
        /// </summary>
        /// <returns>The layout.</returns>
        /// <param name="layoutFileStream">Layout file.</param>
        public static LayoutV2.Layout LoadLayoutV2(Stream layoutFileStream)
        {
            LayoutV2.Layout layout = null;

            try
            {
                layout = XmlHelper.CreateObject<LayoutV2.Layout>(layoutFileStream);

                if (layout == null ||
                    layout.Version == null ||
                    !layout.Version.Equals(LayoutV2.Layout.LAYOUT_VERSION_2))
                {
                    layout = null;

                    // Deserialization has moved the stream, so it must be rewound before
                    // re-reading. A stream that cannot seek throws here, and the catch below tries
                    // to seek again and then logs the failure.
                    layoutFileStream.Seek(0, SeekOrigin.Begin);

                    LayoutV1.Layout layoutV1 = LayoutHelper.LoadLayoutV1(layoutFileStream);

                    if (layoutV1 != null)
                    {
                        layout = LayoutConverter.Convert(layoutV1);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:New XML format not recognized. Error:\n\r{2}", "LayoutHelper", "LoadLayoutV2", e.ToString());

                try
                {
                    // Rewinds again because the failed attempt may have left the stream anywhere.
                    layoutFileStream.Seek(0, SeekOrigin.Begin);

                    LayoutV1.Layout layoutV1 = LayoutHelper.LoadLayoutV1(layoutFileStream);
                    if (layoutV1 != null)
                    {
                        layout = LayoutConverter.Convert(layoutV1);
                    }
                }
                catch
                {
                    Logger.LogError("{0}:{1}:No XML recognized. Error:\n\r{2}", "LayoutHelper", "LoadLayoutV2", e.ToString());
                }
            }

            return layout;
        }

        /// <summary>
        /// Copies and transforms layouts to its new version.
        /// </summary>
        /// <param name="layoutsPath">Layouts path.</param>
        /// <param name="layoutsExtension">Layouts extension.</param>
        /// <param name="melayoutsPath">Melayouts path.</param>
        /// <param name="melayoutsExtension">Melayouts extension.</param>
        public static void CopyAndTransformOldLayouts(string layoutsPath, string layoutsExtension, string melayoutsPath, string melayoutsExtension)
        {
            // Only files directly in the folder are listed, not subfolders. Errors from listing,
            // such as a missing folder, are not caught here.
            string[] filePaths = Directory.GetFiles(layoutsPath);

            foreach (string path in filePaths)
            {
                // The extension includes its dot and is compared case-sensitively, so ".xml"
                // matches "a.xml" but not "a.XML". Files that are already V2 also match and are
                // rewritten.
                if (Path.GetExtension(path).Equals(layoutsExtension))
                {
                    Logger.LogInfo("{0}:{1}:Transforming old layout XML [{2}]", "LayoutHelper", "CopyAndTransformOldLayouts", path);
                    LayoutV2.Layout layout = LayoutHelper.LoadLayoutV2(path);

                    // A file that could not be loaded in either format is left where it is.
                    if (layout != null)
                    {
                        // The order is write, then back up, then delete. For example, "a.xml" with
                        // the target extension ".lay" becomes "a.lay" in the target folder, and
                        // the original is copied to "a.xml.back". If any step throws, the later
                        // steps are skipped, so the original is not deleted.
                        try
                        {
                            // create new foramt file
                            XmlHelper.CreateXML(layout, Path.Combine(melayoutsPath,
                                            Path.GetFileNameWithoutExtension(path) + melayoutsExtension));
                            // archive old format file
                            FileUtils.CopyFile(path, path + ".back");
                            // delete old format file
                            File.Delete(path);
                        }
                        catch (Exception e)
                        {
                            Logger.LogError("{0}:{1}:Error transforming old layout XML. Error:\n\r{2}", "LayoutHelper",
                                            "CopyAndTransformOldLayouts", e.ToString());
                        }
                    }
                }
            }
        }

    }
}
