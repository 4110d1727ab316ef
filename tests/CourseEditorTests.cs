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
        Assert.Equal(30, Pieces()[1].mesh.vertices.Max(v => v.z), 3);

        ui.Q<Button>("createButton").clicked();
        ui.Q<Button>("toggleType").clicked();
        Assert.Equal(DisplayStyle.Flex, ui.Q<VisualElement>("curveSettings").style.display);
        Assert.Equal(DisplayStyle.None, ui.Q<VisualElement>("straightSettings").style.display);
        ui.Q<Button>("createButton").clicked();
        ui.Q<Button>("toggleTurn").clicked();
        ui.Q<Button>("createButton").clicked();

        var pieces = Pieces();
        Assert.Equal(new[] { "(0.00, 0.00, 0.00)", "(0.00, 0.00, 20.00)", "(0.00, 0.00, 50.00)", "(-25.00, 0.00, 75.00)", "(-50.00, 0.00, 100.00)" },
            pieces.Select(p => p.transform.position.ToString()));
        Assert.Equal("(-1.00, 0.00, 0.00)", pieces[3].transform.forward.ToString());
        Assert.Equal("(0.00, 0.00, 1.00)", pieces[4].transform.forward.ToString());
    }

    [Fact]
    public void StraightSpansWidthAndLengthAndRises() {
        var mesh = CourseMeshGenerator.CreateStaightMesh(10, 30, 4, false, false);
        Assert.Equal(-5, mesh.vertices.Min(v => v.x));
        Assert.Equal(5, mesh.vertices.Max(v => v.x));
        Assert.All(mesh.vertices, v => Assert.Equal(v.z / 30 * 4, v.y, 3));
        Assert.Equal(30, mesh.vertices.Max(v => v.z));
        FacesUp(mesh);
    }

    [Fact]
    public void TurnKeepsItsRadiiAndEndsWhereTheNextPieceGoes() {
        var mesh = CourseMeshGenerator.CreateTurnMesh(10, 90, 6, 20, false, false, false);
        var centre = new Vector3(-25, 0, 0);
        Assert.All(mesh.vertices, v => Assert.Contains(MathF.Round(Flat(v, centre), 3), new[] { 20f, 30f }));
        Assert.Equal((-25f, 6f, 25f), End(mesh));
        FacesUp(mesh);
    }

    [Fact]
    public void MirrorsAndTheOtherTurnFlipTheArcAndStillFaceUp() {
        Assert.Equal((25f, 0f, 25f), End(CourseMeshGenerator.CreateTurnMesh(10, 90, 0, 20, false, false, true)));
        Assert.Equal((-25f, 0f, -25f), End(CourseMeshGenerator.CreateTurnMesh(10, 90, 0, 20, false, true, false)));
        Assert.Equal((25f, 0f, -25f), End(CourseMeshGenerator.CreateTurnMesh(10, 90, 0, 20, true, false, false)));
        foreach (var mirror in new[] { (false, true), (true, false), (true, true) }) {
            FacesUp(CourseMeshGenerator.CreateTurnMesh(10, 90, 0, 20, mirror.Item1, mirror.Item2, true));
            FacesUp(CourseMeshGenerator.CreateStaightMesh(10, 30, 0, mirror.Item1, mirror.Item2));
        }
    }

    private static MeshFilter[] Pieces() => Object.FindObjectsByType<MeshFilter>(FindObjectsSortMode.None);

    private static float Flat(Vector3 v, Vector3 centre) => MathF.Sqrt((v.x - centre.x) * (v.x - centre.x) + (v.z - centre.z) * (v.z - centre.z));

    // Where the centre line ends: between the last left and right vertex.
    private static (float, float, float) End(Mesh mesh) {
        var (l, r) = (mesh.vertices[^2], mesh.vertices[^1]);
        return (MathF.Round((l.x + r.x) / 2, 3), MathF.Round((l.y + r.y) / 2, 3), MathF.Round((l.z + r.z) / 2, 3));
    }

    // Unity draws clockwise triangles seen from above.
    private static void FacesUp(Mesh mesh) {
        for (int t = 0; t < mesh.triangles.Length; t += 3) {
            var (a, b, c) = (mesh.vertices[mesh.triangles[t]], mesh.vertices[mesh.triangles[t + 1]], mesh.vertices[mesh.triangles[t + 2]]);
            var (u, w) = (b - a, c - a);
            Assert.True(u.z * w.x - u.x * w.z > 0, $"triangle {t / 3} faces down");
        }
    }
}
