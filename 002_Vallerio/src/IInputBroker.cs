/*
 * Holds one shared Event<bool> flag for whether world input is enabled.
 */
using VallerioUtils;

public interface IInputBroker
{
    Event<bool> IsWorldInputEnabled { get; set; }
}
