/*
 * Stand-in for the ending's cinematic side of Marcel's head guard, which keeps his head turned to
 * the player. It sits on Marcel's actor and holds no value of its own: the ending reports read
 * only whether it is enabled.
 */
using UnityEngine;

namespace VideUnDesert.Gameplay
{
    public sealed class MerchantHead : MonoBehaviour
    {
    }
}
