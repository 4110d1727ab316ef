using System;
using System.Linq;
using TormeTec.Skripts;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;
using Object = UnityEngine.Object;

// The stand-in scene is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CourseEditorTests
{
    [Fact]
    public void EditorPlacesEachPieceAfterTheLastAndRebuildsItFromTheSliders() {
        var ui = Scenes.CourseEditor();
        ui.Q<Slider>("lengthSlider").value = 30;
        Engine.Frame();
        // Setting the length slider to 30 rebuilds the second piece so its mesh reaches z = 30,
        // checked to three decimal places.
        Assert.Equal(30, Pieces()[1].mesh.vertices.Max(v => v.z), 3);

        ui.Q<Button>("createButton").clicked();
        ui.Q<Button>("toggleType").clicked();
        // Toggling the type shows the curve settings and hides the straight ones.
        Assert.Equal(DisplayStyle.Flex, ui.Q<VisualElement>("curveSettings").style.display);
        Assert.Equal(DisplayStyle.None, ui.Q<VisualElement>("straightSettings").style.display);
        ui.Q<Button>("createButton").clicked();
        ui.Q<Button>("toggleTurn").clicked();
        ui.Q<Button>("createButton").clicked();

        var pieces = Pieces();
        // Each new piece starts where the previous one ends: 20 + 30 gives z = 50. The later
        // pieces come after the editor switched to curves and flipped the turn direction.
        Assert.Equal(new[] { "(0.00, 0.00, 0.00)", "(0.00, 0.00, 20.00)", "(0.00, 0.00, 50.00)", "(-25.00, 0.00, 75.00)", "(-50.00, 0.00, 100.00)" },
            pieces.Select(p => p.transform.position.ToString()));
        // After the first turn the heading is -x, and the flipped turn brings it back to +z.
        Assert.Equal("(-1.00, 0.00, 0.00)", pieces[3].transform.forward.ToString());
        Assert.Equal("(0.00, 0.00, 1.00)", pieces[4].transform.forward.ToString());
    }

    [Fact]
    public void PiecesKeepTheirWidthAndRadiiAndEndRaisedWhereTheNextPieceGoes() {
        var straight = CourseMeshGenerator.CreateStaightMesh(10, 30, 4, false, false);
        // A width of 10 spans exactly 10 units across x.
        Assert.Equal(10, straight.vertices.Max(v => v.x) - straight.vertices.Min(v => v.x));
        Assert.Equal("(0.00, 4.00, 30.00)", End(straight));
        var turn = CourseMeshGenerator.CreateTurnMesh(10, 90, 6, 20, false, false, false);
        // Turn vertices lie 20 or 30 from (-25, 0, 0), the inner radius and inner radius plus
        // width. The centre line at radius 25 therefore ends at (-25, 25) after 90 degrees.
        Assert.All(turn.vertices, v => Assert.Contains(MathF.Round(Vector3.Distance(new Vector3(v.x, 0, v.z), new Vector3(-25, 0, 0)), 3), new[] { 20f, 30f }));
        Assert.Equal("(-25.00, 6.00, 25.00)", End(turn));
        FacesUp(straight);
        FacesUp(turn);
    }

    [Fact]
    public void MirrorsAndTheOtherTurnFlipTheArcAndStillFaceUp() {
        // The last flag sends the arc to +x, the second flips it to -z, and the first flips both x
        // and z.
        Assert.Equal("(25.00, 0.00, 25.00)", End(CourseMeshGenerator.CreateTurnMesh(10, 90, 0, 20, false, false, true)));
        Assert.Equal("(-25.00, 0.00, -25.00)", End(CourseMeshGenerator.CreateTurnMesh(10, 90, 0, 20, false, true, false)));
        Assert.Equal("(25.00, 0.00, -25.00)", End(CourseMeshGenerator.CreateTurnMesh(10, 90, 0, 20, true, false, false)));
        // No mirror combination may leave a triangle facing down.
        foreach (var mirror in new[] { (false, true), (true, false), (true, true) }) {
            FacesUp(CourseMeshGenerator.CreateTurnMesh(10, 90, 0, 20, mirror.Item1, mirror.Item2, true));
            FacesUp(CourseMeshGenerator.CreateStaightMesh(10, 30, 0, mirror.Item1, mirror.Item2));
        }
    }

    /// <summary>
    /// Collects every `MeshFilter` in the scene, so any mesh present counts as a piece.
    /// </summary>
    private static MeshFilter[] Pieces() => Object.FindObjectsByType<MeshFilter>(FindObjectsSortMode.None);

    // Where the centre line ends: between the last left and right vertex.
    private static string End(Mesh mesh) => ((mesh.vertices[^2] + mesh.vertices[^1]) * 0.5f).ToString();

    // Unity draws clockwise triangles seen from above.
    private static void FacesUp(Mesh mesh) {
        for (int t = 0; t < mesh.triangles.Length; t += 3) {
            var a = mesh.vertices[mesh.triangles[t]];
            var (u, w) = (mesh.vertices[mesh.triangles[t + 1]] - a, mesh.vertices[mesh.triangles[t + 2]] - a);
            // This is the y part of the cross product of the two edges, so a positive value means
            // the normal points up.
            Assert.True(u.z * w.x - u.x * w.z > 0);
        }
    }
}
