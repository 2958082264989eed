// Stand-in for Unity's Splines package (UnityEngine.Splines) and Unity.Mathematics' float3. Not Unity: the
// spline is the polyline through its knots (closed or open), t in 0..1 measured along its length.
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Mathematics
{
    public struct float3
    {
        public float x, y, z;

        public float3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator Vector3(float3 v) => new Vector3(v.x, v.y, v.z);
        public static implicit operator float3(Vector3 v) => new float3(v.x, v.y, v.z);
    }
}

namespace UnityEngine.Splines
{
    using Unity.Mathematics;

    public struct BezierKnot
    {
        public float3 Position;

        public BezierKnot(float3 position)
        {
            Position = position;
        }
    }

    public class Spline
    {
        readonly List<Vector3> points = new List<Vector3>();

        public bool Closed { get; set; }

        public void Add(BezierKnot knot)
        {
            points.Add(knot.Position);
        }

        int SegmentCount => points.Count < 2 ? 0 : Closed ? points.Count : points.Count - 1;

        Vector3 Segment(int i) => points[(i + 1) % points.Count] - points[i];

        public float GetLength()
        {
            float length = 0f;
            for (int i = 0; i < SegmentCount; i++) length += Segment(i).magnitude;
            return length;
        }

        // The point at t and the direction there, scaled by the length (the derivative by t).
        internal void Evaluate(float t, out Vector3 position, out Vector3 tangent)
        {
            position = points.Count > 0 ? points[0] : Vector3.zero;
            tangent = Vector3.zero;
            float length = GetLength();
            float distance = Mathf.Clamp01(t) * length;
            for (int i = 0; i < SegmentCount; i++)
            {
                Vector3 segment = Segment(i);
                float segmentLength = segment.magnitude;
                if (distance <= segmentLength || i == SegmentCount - 1)
                {
                    position = points[i] + segment * (segmentLength > 0f ? distance / segmentLength : 0f);
                    tangent = segment.normalized * length;
                    return;
                }
                distance -= segmentLength;
            }
        }
    }

    // Positions, tangents and up vectors in world space, through the container's transform.
    public class SplineContainer : Behaviour
    {
        public Spline Spline { get; set; } = new Spline();

        public float3 EvaluatePosition(float t)
        {
            Spline.Evaluate(t, out Vector3 position, out Vector3 _);
            // Scale is left out here, unlike the Splines package, which maps the point through the
            // whole transform, including its scale.
            return transform.rotation * position + transform.position;
        }

        public float3 EvaluateTangent(float t)
        {
            Spline.Evaluate(t, out Vector3 _, out Vector3 tangent);
            return transform.rotation * tangent;
        }

        public float3 EvaluateUpVector(float t)
        {
            // t and the knots are ignored, so this is always the container's rotated world up,
            // whereas the Splines package interpolates the up vector from the knots' rotations.
            return transform.rotation * Vector3.up;
        }
    }
}
