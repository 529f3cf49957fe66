/*
 * Pairs a display name with a URI string, both fixed at construction; ToString returns only the
 * name, so a list showing these objects shows names.
 */
using System;

namespace FENLAVIK.UI.Views.Help.Resources
{
    public class ResourceCategory
    {
        public string Name { get; private set; }
        public string Uri { get; private set; }
        public ResourceCategory(string name, string uri)
        {
            Name = name;
            Uri = uri;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
