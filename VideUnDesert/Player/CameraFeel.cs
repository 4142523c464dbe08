/*
 * Gives the first-person camera its body: a head bob that dips on each footfall of the motor's
 * stride, a roll that sways with the stride and leans into strafing, a dip when a fall lands, and
 * a wider field of view while sprinting. The amounts come from the tuning's feel fields, and the
 * result goes to PlayerLook.SetFeel every frame; switching this component off clears it.
 */
using UnityEngine;
using VideUnDesert.Progression;

namespace VideUnDesert.Player
{
    public sealed class CameraFeel : MonoBehaviour
    {
        [SerializeField] private PlayerMotor motor;
        [SerializeField] private PlayerLook look;

        /// <summary>Current landing dip in metres, eased back to zero.</summary>
        private float dip;

        private void OnEnable()
        {
            if (motor != null) motor.Landed += OnLanded;
        }

        private void OnDisable()
        {
            if (motor != null) motor.Landed -= OnLanded;
            dip = 0f;
            if (look != null) look.SetFeel(0f, 0f, 0f);
        }

        private void OnLanded(float speed)
        {
            PlayerTuning tuning = Game.Config.player;
            // A fall of 12 m/s or more gives the full dip.
            dip = Mathf.Max(dip, Mathf.Clamp01(speed / 12f) * tuning.landingDip);
        }

        private void LateUpdate()
        {
            if (motor == null || look == null) return;
            PlayerTuning tuning = Game.Config.player;
            float dt = Time.deltaTime;
            // 0 standing still, 1 at walking speed and above.
            float moving = motor.Grounded ? Mathf.Clamp01(motor.PlanarSpeed / Mathf.Max(0.1f, tuning.walkSpeed)) : 0f;
            // StrideCycle runs 0..2 over two footfalls; the sine is 0 on each footfall, where the
            // head is lowest, and the sway changes side every step.
            float wave = Mathf.Sin(motor.StrideCycle * Mathf.PI);
            float bob = (Mathf.Abs(wave) - 0.5f) * tuning.bobHeight * moving;
            float side = Vector3.Dot(motor.Velocity, transform.right) / Mathf.Max(0.1f, tuning.walkSpeed);
            float roll = wave * tuning.bobRoll * moving - Mathf.Clamp(side, -1f, 1f) * tuning.strafeRoll;
            float sprint = Mathf.Clamp01((motor.PlanarSpeed - tuning.walkSpeed)
                                         / Mathf.Max(0.1f, tuning.sprintSpeed - tuning.walkSpeed));
            dip = Mathf.Lerp(dip, 0f, 1f - Mathf.Exp(-8f * dt));
            look.SetFeel(bob - dip, roll, sprint * tuning.sprintFieldOfView);
        }
    }
}
