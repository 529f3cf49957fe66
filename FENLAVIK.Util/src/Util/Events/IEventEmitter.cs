/*
 * Defines a string-keyed event bus whose handlers receive the sender and a payload object.
 */
namespace FENLAVIK.Util.Events
{
  using System;

  public interface IEventEmitter
  {
    void On(String ev, Action<Object,Object> action);
    void Remove(String ev, Action<Object,Object> action);
    void Emit(String ev, Object sender, Object data);
    void EmitAsync(String ev, Object sender, Object data);

  }
}
