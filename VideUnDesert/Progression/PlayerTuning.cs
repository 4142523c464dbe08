/*
 * Player movement, look and camera values, kept in an asset created from the editor menu. The
 * defaults apply to a new asset. Nothing here reads or checks them, so their units and ranges are
 * decided where they are used.
 */
using UnityEngine;

namespace VideUnDesert.Progression
{
    // How the player moves and looks: the speeds, the turning limits, the camera. One place, so they
    // can be told apart without digging for them.
    [CreateAssetMenu(menuName = "Vide un désert/Réglages joueur", fileName = "PlayerTuning")]
    public sealed class PlayerTuning : ScriptableObject
    {
        public float walkSpeed = 5.2f;
        public float sprintSpeed = 8.4f;
        public float acceleration = 38f;
        public float airControl = 0.35f;
        /// <summary>
        /// Negative, so it pulls downward along the vertical axis.
        /// </summary>
        public float gravity = -24f;
        public float jumpSpeed = 7.2f;

        public float uphillPenalty = 0.45f;
        public float maxRockSlope = 1.2f;

        public float eyeHeight = 1.62f;
        public float mouseSensitivity = 0.11f;
        public float stickSensitivity = 160f;
        public float fieldOfView = 72f;

        public float tiltLimit = 84f;
        public float interactRange = 4.5f;
        public float outsideMargin = 60f;

        public float strideLength = 1.9f;
        public float bobHeight = 0.024f;
        public float bobRoll = 0.3f;
        public float strafeRoll = 0.6f;
        public float landingDip = 0.3f;
        public float sprintFieldOfView = 5f;
    }
}
