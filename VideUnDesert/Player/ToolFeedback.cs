/*
 * Declares values for the result of a tool use.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using VideUnDesert.Progression;
using VideUnDesert.Save;

namespace VideUnDesert.Player
{
    public enum ToolFeedback { None, Worked, Missed, Full, NoBattery }
}
