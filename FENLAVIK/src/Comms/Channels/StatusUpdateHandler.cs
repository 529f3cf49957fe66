/*
 * Handler shape for comms status changes, delivered as CommsStatusEventArgs.
 */
namespace FENLAVIK.Comms.Channels
{
    public delegate void StatusUpdateHandler(object sender, CommsStatusEventArgs e);
}
