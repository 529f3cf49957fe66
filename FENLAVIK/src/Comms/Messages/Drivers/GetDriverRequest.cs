/*
 * Builds the read request for one driver: the driver model's Id goes to the entity request base as
 * the target, and the model itself stays on the request for whoever handles the reply.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Models.Data.Driver;
using System;

namespace FENLAVIK.Comms.Messages.Drivers
{

    public class GetDriverRequest : EntityMessageRequest
    {
        public DriverModel DriverModel { get; private set; }
        public GetDriverRequest(DriverModel driverModel) : base(MessageType.REQ, MessageClass.Drivers, DriversCommand.GetDriver, driverModel.Id)
        {
            DriverModel = driverModel;
            // Writes the requested Id to standard output each time a request is constructed.
            Console.WriteLine("Getting" + driverModel.Id);
        }

        public override string ToString()
        {
            return base.ToString() + " " + Command?.ToString() + " " + Id;
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
