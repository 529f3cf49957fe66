using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Models.Data.Driver;

namespace FENLAVIK.Comms.Messages.Drivers
{
    /// <summary>
    /// Request for the CB to store the Driver for a give Driver Identifier (byte)
    /// in non-volatile memory.
    /// </summary>
    public class StoreDriverRequest : EntityMessageRequest
    {
        /// <summary>
        /// Kept with the request, though only the driver Id is passed to the base and no driver
        /// data is added.
        /// </summary>
        DriverModel DriverModel { get; set; }
        public StoreDriverRequest(DriverModel driverModel) : 
            base(MessageType.REQ, MessageClass.Drivers, DriversCommand.StoreInNVM, driverModel.Id)
        {
            DriverModel = driverModel;
        }

        public override string ToString()
        {
            return base.ToString() + " " + Command?.ToString() + " " + Id;
        }

        /// <summary>
        /// The visitor must also implement IMessageRequestVisitor, or the cast throws.
        /// </summary>
        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
