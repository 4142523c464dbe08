/*
 * Stand-in for the engine's Rect (x, y, width, height) and Ray (origin and unit direction).
 */
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) => (this.x, this.y, this.width, this.height) = (x, y, width, height);

        /// <summary>
        /// With a negative width this gives the lesser edge, while Unity's xMin is always x.
        /// </summary>
        public float xMin => Math.Min(x, x + width);
        public float xMax => Math.Max(x, x + width);
        public float yMin => Math.Min(y, y + height);
        public float yMax => Math.Max(y, y + height);
    }

    public struct Ray
    {
        private readonly Vector3 dir;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            dir = direction.normalized;
        }

        public Vector3 origin { get; }

        public Vector3 GetPoint(float distance) => origin + dir * distance;
    }
}
