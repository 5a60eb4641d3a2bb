using UnityEngine;

[ExecuteInEditMode]
public class ParallaxLayer : MonoBehaviour {
    public float parallaxFactor;   // Relative transform speed, the higher the number the further away it will go when the camera moves.
    void Start () {
        FindFirstObjectByType<ParallaxCamera>().onCameraTranslate += Move;
    }

    // -------------------------------------------
    // Move layers according to camera position
    // -------------------------------------------

    public void Move (float delta)
    {
        Vector3 newPos = transform.localPosition;   // Get the current position
        // Camera moves +2, delta is -2; with factor 0.5 the layer moves +1.
        newPos.x -= delta * parallaxFactor;         // Calculate the new X position
        transform.localPosition = newPos;           // Assign the new position to the transform
    }
}
