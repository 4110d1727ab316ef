using System;
using System.Collections.Generic;
using UnityEngine;

namespace TormeTec.Skripts
{
    /// <summary>
    /// Builds road pieces in the piece's own space: they start at the pivot heading +z, with +x to
    /// the right. isInverted negates z and isXAligned swaps x and z.
    /// </summary>
    public static class CourseMeshGenerator
    {
        private const float DegreesPerSegment = 5f;

        public static Mesh CreateStaightMesh(float width, float length, float height, bool isXAligned, bool isInverted)
        {
            var left = new List<Vector3> { new Vector3(-width / 2, 0, 0), new Vector3(-width / 2, height, length) };
            var right = new List<Vector3> { new Vector3(width / 2, 0, 0), new Vector3(width / 2, height, length) };
            return CreateStrip(left, right, isXAligned, isInverted);
        }

        /// <summary>
        /// The arc turns about a centre one centre-line radius to the left (to the right for the
        /// other turn) and rises evenly to height.
        /// </summary>
        public static Mesh CreateTurnMesh(float width, float degrees, float height, float innerRadius, bool isXAligned, bool isInverted, bool isOtherTurn)
        {
            float side = isOtherTurn ? 1f : -1f;
            float radius = innerRadius + width / 2;
            int segments = Math.Max(1, (int)Math.Ceiling(degrees / DegreesPerSegment));
            var left = new List<Vector3>();
            var right = new List<Vector3>();
            for (int i = 0; i <= segments; i++)
            {
                float angle = degrees * i / segments * MathF.PI / 180f;
                float y = height * i / segments;
                left.Add(ArcPoint(side, radius, radius + side * width / 2, angle, y));
                right.Add(ArcPoint(side, radius, radius - side * width / 2, angle, y));
            }
            return CreateStrip(left, right, isXAligned, isInverted);
        }

        private static Vector3 ArcPoint(float side, float radius, float distance, float angle, float y)
        {
            return new Vector3(side * (radius - distance * MathF.Cos(angle)), y, distance * MathF.Sin(angle));
        }

        private static Mesh CreateStrip(List<Vector3> left, List<Vector3> right, bool isXAligned, bool isInverted)
        {
            var vertices = new Vector3[left.Count * 2];
            var triangles = new List<int>();
            // A single mirror reverses the winding, so the triangles are flipped to keep facing up.
            bool isMirrored = isXAligned != isInverted;
            for (int i = 0; i < left.Count; i++)
            {
                vertices[2 * i] = Mirror(left[i], isXAligned, isInverted);
                vertices[2 * i + 1] = Mirror(right[i], isXAligned, isInverted);
                if (i == 0) continue;
                int left0 = 2 * i - 2, right0 = 2 * i - 1, left1 = 2 * i, right1 = 2 * i + 1;
                triangles.AddRange(isMirrored
                    ? new[] { left0, right0, left1, left1, right0, right1 }
                    : new[] { left0, left1, right0, left1, right1, right0 });
            }
            var mesh = new Mesh { vertices = vertices, triangles = triangles.ToArray() };
            mesh.RecalculateNormals();
            return mesh;
        }

        private static Vector3 Mirror(Vector3 v, bool isXAligned, bool isInverted)
        {
            if (isInverted) v.z = -v.z;
            return isXAligned ? new Vector3(v.z, v.y, v.x) : v;
        }
    }
}
