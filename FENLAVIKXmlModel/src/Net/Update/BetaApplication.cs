/*
 * A ReleaseApplication subtype with nothing of its own, used to tell beta entries apart in update
 * lists.
 */
namespace FENLAVIK.Xml.Model.Net.Update {
    public class BetaApplication : ReleaseApplication {}
}
