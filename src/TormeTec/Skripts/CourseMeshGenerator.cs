using System;
using System.Collections.Generic;
using System.Linq;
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
            var edges = new List<Vector3>
            {
                new Vector3(-width / 2, 0, 0), new Vector3(width / 2, 0, 0),
                new Vector3(-width / 2, height, length), new Vector3(width / 2, height, length)
            };
            return CreateStrip(edges, isXAligned, isInverted);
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
            var edges = new List<Vector3>();
            for (int i = 0; i <= segments; i++)
            {
                float angle = degrees * i / segments * MathF.PI / 180f;
                float y = height * i / segments;
                edges.Add(ArcPoint(side, radius, radius + side * width / 2, angle, y));
                edges.Add(ArcPoint(side, radius, radius - side * width / 2, angle, y));
            }
            return CreateStrip(edges, isXAligned, isInverted);
        }

        private static Vector3 ArcPoint(float side, float radius, float distance, float angle, float y)
        {
            return new Vector3(side * (radius - distance * MathF.Cos(angle)), y, distance * MathF.Sin(angle));
        }

        /// <summary>
        /// edges holds the left and then the right edge of each cross-section, from the start.
        /// </summary>
        private static Mesh CreateStrip(List<Vector3> edges, bool isXAligned, bool isInverted)
        {
            var triangles = new List<int>();
            // A single mirror reverses the winding, so the triangles are flipped to keep facing up.
            bool isMirrored = isXAligned != isInverted;
            for (int i = 2; i < edges.Count; i += 2)
            {
                triangles.AddRange(isMirrored
                    ? new[] { i - 2, i - 1, i, i, i - 1, i + 1 }
                    : new[] { i - 2, i, i - 1, i, i + 1, i - 1 });
            }
            var mesh = new Mesh { vertices = edges.Select(v => Mirror(v, isXAligned, isInverted)).ToArray(), triangles = triangles.ToArray() };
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
