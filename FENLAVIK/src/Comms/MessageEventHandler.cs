/*
 * Handler shape that passes a MessageEventArgs along with its sender.
 */
namespace FENLAVIK.Comms
{
    public delegate void MessageEventHandler(object sender, MessageEventArgs e);
}
