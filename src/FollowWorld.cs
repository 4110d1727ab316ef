/*
 * Keeps a screen-space label over a world object and shrinks its font as the camera gets farther
 * away. Start binds the parent canvas to the main camera and records the text's font size as the
 * largest size. Update then resizes the text each frame and moves the label to the object's screen
 * point, raised by additionalYOffset.
 */
using TMPro;
using UnityEngine;

public class FollowWorld : MonoBehaviour
{
    [SerializeField] private RectTransform rectTransform;
    [SerializeField] private float additionalYOffset = 0;
    [SerializeField] public TMP_Text text;

    public GameObject _lookAt;
    public bool debug = false;
    public float MAX_SIZE;
    public float MAX_DISTANCE = 50f;
    public float MIN_SIZE = 0.2f;

    private Camera _camera;
    private float _width;
    private float _height;


    void Start() {
        _camera = Camera.main;
        transform.parent.GetComponent<Canvas>().worldCamera = _camera;
        _width = rectTransform.sizeDelta.x;
        _height = rectTransform.sizeDelta.y;
        // Overwrites any MAX_SIZE set in the inspector.
        MAX_SIZE = text.fontSize;
    }

    void Update() {
        var lookAt = _lookAt.transform.position;
        var cameraDistance = Vector3.Distance(lookAt, Camera.main.transform.position);
        if(debug) Debug.Log(cameraDistance);
        var overLimitDistance = cameraDistance > MAX_DISTANCE;
        // Linear from MAX_SIZE at distance 0 to MIN_SIZE at MAX_DISTANCE; with 36, 0.2 and 50, a
        // distance of 25 gives 36 - 0.5 * 35.8 = 18.1.
        var size = MAX_SIZE - (cameraDistance / MAX_DISTANCE) * (MAX_SIZE - MIN_SIZE);
        if (overLimitDistance || !IsVisibleOnScreen(lookAt)) {
            // A font size of 0 hides the label when it is out of range or off screen.
            text.fontSize = 0;
        } else {
            text.fontSize = size;
        }
        transform.position = _camera.WorldToScreenPoint(new Vector3(lookAt.x, lookAt.y + additionalYOffset, lookAt.z));
    }

    private void SetNewSizeValues(float size) {
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _width * size);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _height * size);
    }

    private bool IsVisibleOnScreen(Vector3 lookAt) {
        var position = _camera.WorldToScreenPoint(lookAt);
        var pixelRect = _camera.pixelRect;
        // z > 1 requires the point to be more than one unit in front of the camera; x and y must
        // fall inside the camera's pixel rectangle.
        return position.z > 1 && position.y > 0 && position.x > 0 && position.x <= pixelRect.width && position.y <= pixelRect.height;
    }
}
