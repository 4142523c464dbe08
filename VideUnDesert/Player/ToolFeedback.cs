/*
 * Declares values for the result of a tool use.
 */
namespace VideUnDesert.Player
{
    public enum ToolFeedback { None, Worked, Missed, Full, NoBattery }
}
