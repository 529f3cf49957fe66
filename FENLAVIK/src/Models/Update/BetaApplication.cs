/*
 * Has the same fields as ReleaseApplication. Its own type selects the BetaApplication element name
 * in Updates.
 */
using System.Xml.Serialization;

namespace FENLAVIK.Models.Update
{
    public class BetaApplication : ReleaseApplication
    {
    }
}
