/*
 * Produces canned replies to request frames, choosing each reply by visiting the request's
 * concrete type through Accept. Each reply payload starts with a MessageStatus byte. The
 * IsSupported requests get Failure; the table and driver requests get Success, followed by the
 * request's id and, where relevant, echoed data. Multi-byte values come from BitConverter, so
 * their byte order follows BitConverter.IsLittleEndian.
 */
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.DataLog;
using FENLAVIK.Comms.Messages.Drivers;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Tables;
using TriggerLogger = FENLAVIK.Comms.Messages.TriggerLogger;
using System;
using System.Collections.Generic;

namespace FENLAVIK.Comms.Channels
{
  // Helper class to generate message.
  class EchoResponseBuilder : MessageVisitorAdapter<MessageResponse>
  {
    public MessageResponse BuildResponse(MessageFrame request)
    {
      // Double dispatch: Accept calls the Visit overload that matches the frame's runtime type.
      return request.Accept(this);
    }

    #region -- Overrides --

    public override MessageResponse Visit(IsSupportedRequest frame)
    {
      // Failure status followed by four zero bytes.
      return new IsSupportedResponse(new byte[] { (byte)MessageStatus.Failure, 0, 0, 0, 0});
    }

    public override MessageResponse Visit(TriggerLogger.IsSupportedRequest frame)
    {
      return new TriggerLogger.IsSupportedResponse(new byte[] { (byte)MessageStatus.Failure });
    }

    public override MessageResponse Visit(GetTableRequest frame)
    {
      List<byte> table = new List<byte>() { (byte)MessageStatus.Success };
      // Payload: status, table id, serialized length as UInt16, then the serialized model. A
      // length above 65535 is cut by the cast; for example, 70000 becomes 4464.
      table.AddRange(BitConverter.GetBytes(frame.TableModel.Id));
      var bytes = frame.TableModel.Serialize();
      table.AddRange(BitConverter.GetBytes((UInt16)bytes.Length));
      table.AddRange(bytes);
      return new GetTableResponse(table.ToArray());
    }

    public override MessageResponse Visit(SetTableRequest frame)
    {
      List<byte> response = new List<byte>() { (byte)MessageStatus.Success };
      response.AddRange(BitConverter.GetBytes(frame.Id));
      return new SetTableResponse(response.ToArray());
    }

    public override MessageResponse Visit(SetTableDataRequest frame)
    {
      List<byte> response = new List<byte>();
      response.Add((byte)MessageStatus.Success);
      response.AddRange(BitConverter.GetBytes(frame.Id));
      response.Add((byte)frame.elemType);
      // Entry count as UInt16, then for each entry its offset as UInt16 and only the first element
      // of that entry's data. Data must have at least as many entries as Offsets, each non-empty,
      // or indexing throws.
      response.AddRange(BitConverter.GetBytes((UInt16)frame.Offsets.Length));
      for (int i = 0; i < frame.Offsets.Length; i++)
      {
        response.AddRange(BitConverter.GetBytes((UInt16)frame.Offsets[i]));
        response.AddRange(BitConverter.GetBytes(frame.Data[i][0]));
      }
      return new SetTableDataResponse(response.ToArray());
    }

    public override MessageResponse Visit(StoreTableRequest frame)
    {
      List<byte> response = new List<byte>() { (byte)MessageStatus.Success };
      response.AddRange(BitConverter.GetBytes(frame.Id));
      return new StoreTableResponse(response.ToArray());
    }

    public override MessageResponse Visit(GetDriverRequest frame)
    {
      List<byte> table = new List<byte>() { (byte)MessageStatus.Success };
      // Same layout as the table reply: status, driver id, UInt16 length, serialized driver model.
      table.AddRange(BitConverter.GetBytes(frame.DriverModel.Id));
      var bytes = frame.DriverModel.Serialize();
      table.AddRange(BitConverter.GetBytes((UInt16)bytes.Length));
      table.AddRange(bytes);
      return new GetDriverResponse(table.ToArray());
    }

    public override MessageResponse Visit(SetDriverRequest frame)
    {
      List<byte> response = new List<byte>() { (byte)MessageStatus.Success };
      response.AddRange(BitConverter.GetBytes(frame.Id));
      return new SetDriverResponse(response.ToArray());
    }

    public override MessageResponse Visit(GetCanReservedIdsRequest frame)
    {
      // Success status followed by a single zero byte.
      return new GetCanReservedIdsResponse(new byte[] { (byte)MessageStatus.Success, (byte)0 });
    }

    public override MessageResponse Visit(StoreDriverRequest frame)
    {
      List<byte> response = new List<byte>() { (byte)MessageStatus.Success };
      response.AddRange(BitConverter.GetBytes(frame.Id));
      return new StoreDriverResponse(response.ToArray());
    }

    #endregion
  }
}
