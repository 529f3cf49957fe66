namespace DradaZa
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Turns folder-style paths into manifest resource names of the form AssemblyName.Folder.File
    /// and reads those resources. Overloads without an Assembly argument use the assembly that
    /// contains this class.
    /// </summary>
    public class ResourceHelper
    {
        /// <summary>
        /// Returnează un stream pentru o resursă embedded, specificând numele complet (Namespace.Path.File.Extension)
        /// </summary>
        public static Stream GetResourceAsStream(string formatedResourceName)
        {
            // The name is passed through unformatted, so it must already be the full manifest
            // name, including the assembly prefix.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(formatedResourceName);
        }

        /// <summary>
        /// Returneaza un stream pentru o resursa embedded in assembly-ul primit.
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="resourceName">Calea catre resursa (Fisier, Folder\Fisier, Folder.Folder.Fisier, Folder/Folder\Folder.Fisier)</param>
        public static Stream GetResourceAsStream(Assembly assembly, string resourceName)
        {
            // Unlike the overload above, this one formats the path first, so "Folder\File.xml"
            // also works here.
            return assembly.GetManifestResourceStream(FormatResourceName(assembly, resourceName));
        }

        /// <summary>
        /// Returneaza o lista cu toate fisierele intr-un folder, embedded in asseblyul executabil
        /// </summary>
        /// <param name="folder">Numele unui folder embedded in assembly-ul executabil, in care se vor cauta toate fisierele</param>
        /// <returns></returns>
        public static string[] ListEmbeddedResources(string folder)
        {
            return ListEmbeddedResources(Assembly.GetExecutingAssembly(), folder);
        }

        /// <summary>
        /// Returnează conținutul sub formă de string a unui fișier embedded in assembly-ul executabil
        /// </summary>
        public static string GetEmbeddedResourceAsString(string resourceName)
        {
            return GetEmbeddedResourceAsString(Assembly.GetExecutingAssembly(), resourceName);
        }

        /// <summary>
        /// Returnează conținutul sub formă de bytes[] a unui fișier embedded in assembly-ul curent
        /// </summary>
        public static byte[] GetEmbeddedResourceAsBytes(string resourceName)
        {
            return GetEmbeddedResourceAsBytes(Assembly.GetExecutingAssembly(), resourceName);
        }

        /// <summary>
        /// Returnează un stream pentru un fisier embedded in assembly-ul executabil
        /// </summary>
        public static Stream GetEmbeddedResourceAsStream(string resourceName)
        {
            return GetEmbeddedResourceAsStream(Assembly.GetExecutingAssembly(), resourceName);
        }

        /// <summary>
        /// Metodă simplificată de a suplini GetManifestResourceStream, folosind numele complet al resursei
        /// (fără a mai fi nevoie să verificăm dacă resursa se numește sau nu ca folder sau fișier).
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        public static Stream GetManifestResourceStream(string resourceName)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
        }

        private static string FormatResourceName(string resourceName)
        {
            return FormatResourceName(Assembly.GetExecutingAssembly(), resourceName);
        }

        public static string[] ListEmbeddedResources(Assembly assembly, string folder)
        {
            string searchText = FormatResourceName(assembly, folder);

            // The trailing dot keeps a folder from matching a sibling that shares its prefix, so
            // "Icons" does not pick up "IconsOld".
            if (!searchText.EndsWith(@"."))
            {
                searchText += @".";
            }
            
            string[] namesArray = assembly.GetManifestResourceNames();

            List<string> matchingNames = new List<string>();

            for (int i = 0; i < namesArray.Count(); i++)
            {
                // Both sides are lowercased, so the match ignores case even though manifest names
                // keep their case.
                if (namesArray[i].ToLower().StartsWith(searchText.ToLower()))
                {
                    // Only the assembly name and its dot are cut off; the folder prefix stays in
                    // each result. For example, "App.Icons.Tree.fuel.png" becomes
                    // "Icons.Tree.fuel.png".
                    matchingNames.Add(namesArray[i].Substring(assembly.GetName().Name.Length + 1));
                }
            }

            return matchingNames.ToArray();
        }

        /// <summary>
        /// Returnează conținutul sub formă de string a unui fișier embedded in assembly-ul primit.
        /// </summary>
        public static string GetEmbeddedResourceAsString(Assembly assembly, string resourceName)
        {
            // Once formatted, the name always starts with the assembly name, so callers pass only
            // the folder path.
            resourceName = FormatResourceName(assembly, resourceName);

            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                // A missing resource gives null here rather than an exception.
                if (stream == null)
                {
                    return null;
                }

                using (StreamReader sr = new StreamReader(stream))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Returnează conținutul sub formă de bytes[] a unui fișier embedded in assembly-ul primit.
        /// </summary>
        public static byte[] GetEmbeddedResourceAsBytes(Assembly assembly, string resourceName)
        {
            // The name is formatted first, and the full manifest name is tried as given if that
            // finds nothing. An unknown name leaves stream null, and reading Length then throws.
            using (Stream stream = assembly.GetManifestResourceStream(FormatResourceName(assembly, resourceName))
                                   ?? assembly.GetManifestResourceStream(resourceName))
            {
                var byteArray = new byte[stream.Length];
                // A single Read call is assumed to fill the whole buffer.
                stream.Read(byteArray, 0, byteArray.Length);

                return byteArray;
            }
        }

        /// <summary>
        /// Returnează un stream pentru un fisier embedded in assembly-ul primit
        /// </summary>
        public static Stream GetEmbeddedResourceAsStream(Assembly assembly, string resourceName)
        {
            resourceName = FormatResourceName(assembly, resourceName);
            return assembly.GetManifestResourceStream(resourceName);
        }

        /// <summary>
        /// Toate resursele embedded ale assembly-ului au specificat API calea ca fiind: Namespace / folders / file
        /// De aceea, metodele GetResourceAsStream, GetEmbeddedResourceAsString, GetEmbeddedResourceAsStream primesc și ele calea specificată cu format API.
        /// Rezumat. Dacă resursa xml este plasată in:
        /// *folderul rădăcină al proiectului: - folosiți "debit_retetar.xml", sau "\debit_retetar.xml", sau "/debit_retetar.xml"
        /// *în Folder/Subfolder/debit_retetar.xml - folosiți "Folder\Subfolder\debit_retetar.xml", sau "/Folder/Subforlder/debit_retetar.xml", sau "Folder/Subfolder/debit_retetar.xml"
        /// Metoda FormatResourceName formatează calea specificată, înlocuind / și \ cu ., evitând eventualele probleme din cauza numelor de folder care încep cu cifră,
        /// sau a prezentei spațiilor sau alte caractere din numele folderelor, înlocuind aceste semne cu _ (lowdash) și atașând la început numele assembly-ului.
        /// </summary>
        public static string FormatResourceName(Assembly assembly, string resourceName)
        {
            //Este posibil să fi fost primit resourceName cu \, / sau fără niciunul, care ajunge să fie referința la un folder rădăcină al proiectului
            //Assembly e format doar din: \Namespace\Folder\Fisier
            if (resourceName.StartsWith("\\"))
            {
                // Only one leading separator is removed. A second one would leave an empty first
                // segment and therefore a leading dot.
                resourceName = resourceName.Substring(1);
            }
            else if (resourceName.StartsWith("/"))
            {
                resourceName = resourceName.Substring(1);
            }

            //Explodam calea fisierului
            string[] splitPath = resourceName.Split(new[] { '\\', '/' });

            // Any of these characters inside a folder segment becomes '_'. The build does the same
            // when it names embedded resources, so the lookup only matches if both agree.
            char[] reservedChars = { '\u00A0', ' ', ',', ';', '|', '~', '@', '#', '%', '^', '&', '*', '+', '-', '/', '\\', '<', '>', '?', '[', ']', '(', ')', '{', '}', '"', '\'', ':', '!' };

            // The loop stops one short of the end, so the file name keeps its spaces and symbols
            // unchanged. Only folder segments are rewritten.
            for (int i = 0; i < splitPath.Length - 1; i++)
            {
                var folderChars = splitPath[i].ToCharArray();

                List<char> nowChars = new List<char>();

                for (int j = 0; j < folderChars.Length; j++)
                {
                    if (char.IsDigit(folderChars[j]))
                    {
                        // A digit at the start of a segment, or right after a dot inside it, gets
                        // '_' in front and is kept. For example, "2024.v1" becomes "_2024.v1",
                        // while "a.1b" becomes "a._1b".
                        if (j == 0 || folderChars[j - 1].Equals('.'))
                        {
                            nowChars.Add('_');
                            nowChars.Add(folderChars[j]);
                            continue;
                        }
                    }

                    if (reservedChars.Contains(folderChars[j]))
                    {
                        nowChars.Add('_');
                    }
                    else
                    {
                        nowChars.Add(folderChars[j]);
                    }
                }

                splitPath[i] = new string(nowChars.ToArray());
            }

            // Path separators become dots, and dots already in the name stay as they are. For
            // example, "Icons\Tree\fuel.png" becomes "Icons.Tree.fuel.png".
            resourceName = string.Join(".", splitPath);

            // The prefix is the assembly's simple name, which must match the root namespace used
            // when the resources were embedded.
            return assembly.GetName().Name + "." + resourceName;
        }
    }
}
