/*
 * Builds a track piece by piece at runtime from UI sliders and buttons. Awake spawns the start
 * piece, copies the current slider values and spawns the first editable piece. After that, slider
 * and button callbacks only store values and set updateNeeded, and FixedUpdate rebuilds the
 * current piece's mesh from them at most once per physics step. The create button places a new
 * piece at the end of the current one, makes it the current piece and points the virtual camera at
 * it, so earlier pieces keep their last mesh.
 */
using Cinemachine;
using TormeTec.Skripts;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class CourseCreator : MonoBehaviour
{
    public GameObject startPrefab;
    public GameObject basePrefab;
    public float width=10f;

    public Material baseMaterial;
    public Transform center;

    /// <summary>
    /// Turn size in multiples of 90 degrees, multiplied by 90 before it reaches the mesh generator;
    /// a slider value of 1.5 gives a 135 degree turn.
    /// </summary>
    private float amoutOf90s;

    private CinemachineVirtualCamera cam;

    /// <summary>
    /// The piece the sliders currently edit: the start piece during Awake, then each newly created
    /// piece in turn.
    /// </summary>
    private MeshFilter currentMeshFilter;
    private VisualElement curveElement;
    private float height;
    private float innerRadius;
    /// <summary>
    /// Chooses between the turn mesh and the straight mesh in both FixedUpdate and
    /// CreateNextComponent, and also decides how the next piece is placed.
    /// </summary>
    private bool isCurve;
    private bool isInverted;
    private bool isOtherTurn;
    private bool isXAligned;

    private float length;
    public VisualElement root;
    private VisualElement straightElement;

    /// <summary>
    /// Every spawned piece in creation order, with the start piece at index 0.
    /// </summary>
    private readonly List<GameObject> courseComponents = new List<GameObject>();

    /// <summary>
    /// Set by every UI callback and cleared in FixedUpdate, so several slider changes in one step
    /// cause a single mesh rebuild.
    /// </summary>
    private bool updateNeeded;

    private void Awake() {
        // The start piece must exist before its MeshFilter is read, and InitializeValues must run
        // before CreateNextComponent so the first piece uses the slider values instead of zero
        // defaults.
        courseComponents.Add(Instantiate(startPrefab, Vector3.zero, Quaternion.identity));
        currentMeshFilter = courseComponents[0].GetComponent<MeshFilter>();

        cam =  FindFirstObjectByType<CinemachineVirtualCamera>();
        root = GetComponent<UIDocument>().rootVisualElement;
        curveElement = root.Q<VisualElement>("curveSettings");
        straightElement = root.Q<VisualElement>("straightSettings");
        InitializeButtons();
        InitializeValues();
        CreateNextComponent();
    }

    private void FixedUpdate() {
        if (updateNeeded) {
            updateNeeded = false;
            if (isCurve) {
                currentMeshFilter.mesh = CourseMeshGenerator.CreateTurnMesh(width, 90f * amoutOf90s, height, innerRadius, isXAligned, isInverted, isOtherTurn);
            }
            else {
                currentMeshFilter.mesh = CourseMeshGenerator.CreateStaightMesh(width, length, height, isXAligned, isInverted);
            }
        }
    }

    private void InitializeButtons() {
        root.Q<Slider>("radiusSlider").RegisterValueChangedCallback(v => {
            innerRadius = v.newValue;
            updateNeeded = true;
        });
        root.Q<Slider>("degreeSlider").RegisterValueChangedCallback(v => {
            amoutOf90s = v.newValue;
            updateNeeded = true;
        });
        root.Q<Slider>("lengthSlider").RegisterValueChangedCallback(v => {
            length = v.newValue;
            updateNeeded = true;
        });
        root.Q<Slider>("heightSlider").RegisterValueChangedCallback(v => {
            height = v.newValue;
            updateNeeded = true;
        });

        // Buttons
        root.Q<Button>("createButton").clicked += () => CreateNextComponent();
        // Flips the turn direction of the current curve; IsLeftCurve reads it when the next piece
        // is placed.
        root.Q<Button>("toggleTurn").clicked += () => {
            isOtherTurn = !isOtherTurn;
            updateNeeded = true;
        };
        // Switches the mesh type and also which settings panel is shown.
        root.Q<Button>("toggleType").clicked += () => {
            isCurve = !isCurve;
            updateNeeded = true;
            ToggleVisibleElement();
        };
    }

    /// <summary>
    /// Change callbacks fire only on later changes, so the sliders' starting values are copied
    /// here.
    /// </summary>
    private void InitializeValues() {
        innerRadius = root.Q<Slider>("radiusSlider").value;
        amoutOf90s = root.Q<Slider>("degreeSlider").value;
        length = root.Q<Slider>("lengthSlider").value;
        height = root.Q<Slider>("heightSlider").value;
    }

    private void ToggleVisibleElement() {
        if (isCurve) {
            curveElement.style.display = DisplayStyle.Flex;
            straightElement.style.display = DisplayStyle.None;
        }
        else {
            curveElement.style.display = DisplayStyle.None;
            straightElement.style.display = DisplayStyle.Flex;

        }
    }

    /// <summary>
    /// The new piece's pose is derived from the current piece's transform. For a curve it moves
    /// diagonally by the lane-centre radius and turns 90 degrees to that side; with innerRadius 5
    /// and width 10, targetRadius is 10, so a right curve from the origin facing +Z ends at (10,
    /// height, 10) facing +X. A straight moves forward by length and keeps its rotation. Height is
    /// always added along world up.
    /// </summary>
    private void CreateNextComponent() {
        var prevTransform = currentMeshFilter.gameObject.transform;
        var pos = prevTransform.position;
        var rot = prevTransform.rotation;
        if (isCurve) {
            float targetRadius = innerRadius + width * 0.5f;
            if (IsLeftCurve()) {
                pos += (prevTransform.forward - prevTransform.right) * targetRadius + new Vector3(0, height, 0);
                rot = Quaternion.LookRotation(-prevTransform.right, prevTransform.up);
            } else {
                pos += (prevTransform.forward + prevTransform.right) * targetRadius + new Vector3(0, height, 0);
                rot = Quaternion.LookRotation(prevTransform.right, prevTransform.up);
            }
        } else {
            pos += prevTransform.forward * length + new Vector3(0, height, 0);
        }
        // The new piece is built from the current values, so it matches the previous piece until a
        // slider changes.
        var component = Instantiate(basePrefab, pos, rot);
        cam.Follow = component.transform;
        cam.LookAt = component.transform;
        currentMeshFilter = component.GetComponent<MeshFilter>();
        courseComponents.Add(component);
        if (isCurve) {
            currentMeshFilter.mesh = CourseMeshGenerator.CreateTurnMesh(width, 90f * amoutOf90s, height, innerRadius, isXAligned, isInverted, isOtherTurn);
        } else {
            currentMeshFilter.mesh = CourseMeshGenerator.CreateStaightMesh(width, length, height, isXAligned, isInverted);
        }
        component.GetComponent<MeshRenderer>().material = baseMaterial;
    }
    /// <summary>
    /// C# evaluates this as (isXAligned == isInverted) == !isOtherTurn; with both alignment flags
    /// false, the curve is left exactly when isOtherTurn is false.
    /// </summary>
    private bool IsLeftCurve() {
        return isXAligned == isInverted == !isOtherTurn;
    }
}
