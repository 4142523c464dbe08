/*
 * A ring laid on the sand, such as the machine's aim mark: Set places it at a point with a radius
 * and a colour, and Alpha fades it. The transform sits on the point and is scaled to the ring's
 * diameter, so a flat ring model under it follows.
 */
using UnityEngine;

namespace VideUnDesert.Gameplay
{
    public sealed class GroundRing : MonoBehaviour
    {
        public Vector3 Point { get; private set; }
        public float Radius { get; private set; }
        public Color Color { get; private set; } = Color.white;
        public float Alpha { get; set; }

        public void Set(Vector3 point, float radius, Color color)
        {
            Point = point;
            Radius = radius;
            Color = color;
            transform.position = point;
            transform.localScale = new Vector3(radius * 2f, 1f, radius * 2f);
        }
    }
}
