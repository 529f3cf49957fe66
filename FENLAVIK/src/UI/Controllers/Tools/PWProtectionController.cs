using FENLAVIK.Comms.Messages.Sys;
using FENLAVIK.Models.Calibrations;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.Generic;
using System.Collections.Generic;

namespace FENLAVIK.UI.Controllers.Tools
{
    /// <summary>
    /// Locks and unlocks the ECU with a password. After a change the lock state is read back, and
    /// the message handler stores it in the device data model.
    /// </summary>
    public class PWProtectionController
    {
        private IApplicationModel ApplicationModel { get; }

        public PWProtectionController(IApplicationModel applicationModel)
        {
            ApplicationModel = applicationModel;
        }

        public PasswordProtectionState State => ApplicationModel.DeviceDataModel?.PasswordProtectionState;

        public IActionResponse SetState(bool lockState, bool temporary, string password, string contact)
        {
            var request = new PWLockSetStateRequest(lockState, temporary, password, contact, new List<ushort>());
            var response = ApplicationModel.ProtocolService.SendMessageFrame(request).AwaitResponse() as PWLockSetStateResponse;
            if (response == null || !response.Status.IsSuccessful())
            {
                return new ActionResponse(false, response == null ? Strings.WaitingReconnect : response.Status.Name);
            }
            ApplicationModel.ProtocolService.SendMessageFrame(new PWLockGetStateRequest());
            return ActionResponse.SUCCESS;
        }
    }
}
