/*
 * Stand-in for the engine's Camera: a perspective lens (field of view, clip planes, screen aspect)
 * projecting through its transform; Render draws nothing.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        internal static readonly List<Camera> all = new List<Camera>();

        private Camera()
        {
            all.Add(this);
        }

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                all.RemoveAll(c => !Alive(c));
                return all.Find(c => c.enabledFlag && c.go != null && !c.go.IsPrefab && c.go.activeInHierarchy && c.go.tag == "MainCamera");
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float aspect => (float)Screen.width / Screen.height;
        public RenderTexture targetTexture { get; set; }

        // Copies the lens settings and also the other camera's place, as the engine does.
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            targetTexture = other.targetTexture;
            transform.SetPositionAndRotation(other.transform.position, other.transform.rotation);
        }

        public void Render()
        {
        }

        private float TanHalfFov => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);

        // x, y in 0..1 across the view; z is the distance along the camera's forward axis.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = TanHalfFov;
            return new Vector3(0.5f + 0.5f * local.x / (local.z * tan * aspect), 0.5f + 0.5f * local.y / (local.z * tan), local.z);
        }
    }
}
