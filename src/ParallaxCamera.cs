/*
 * Reports the camera's horizontal movement to subscribers each frame and moves the camera at
 * constant speed to a target on request. LateUpdate compares x with the last seen value and passes
 * the difference through onCameraTranslate. MoveCameraTo replaces any running move with a new
 * SmoothMove coroutine.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class ParallaxCamera : MonoBehaviour {
    public float cameraMoveSpeed = 30f;
    public delegate void ParallaxCameraDelegate (float deltaMovement);
    public ParallaxCameraDelegate onCameraTranslate;
    private float oldPosition;
    private Coroutine moveCoroutine;

    void Start () {
        oldPosition = transform.position.x;
    }

    void LateUpdate () {
        // Detect movement at the end of the frame so camera scripts are accounted for
        if (transform.position.x != oldPosition) {
            if (onCameraTranslate != null) {
                // Old minus new, so moving right from x 2 to x 5 sends -3.
                float delta = oldPosition - transform.position.x;
                onCameraTranslate(delta);
            }
            oldPosition = transform.position.x;
        }
    }

    public void MoveCameraTo(Vector3 targetPosition)
    {
        // Stopping the previous move keeps two coroutines from writing the position in the same
        // frame.
        if (moveCoroutine != null)
        {
            StopCoroutine(moveCoroutine);
            moveCoroutine = null;
        }
        moveCoroutine = StartCoroutine(SmoothMove(targetPosition));
    }

    private IEnumerator SmoothMove(Vector3 targetPosition)
    {
        Vector3 startPosition = transform.position;
        float elapsedTime = 0f;   
        float totalDistance = Vector3.Distance(startPosition, targetPosition);
        // The move lasts distance / speed seconds, so 60 units at 30 per second takes 2 s; a zero
        // distance skips the loop and never reaches the division inside the lerp.
        while (elapsedTime < (totalDistance / cameraMoveSpeed))
        {
            transform.position = Vector3.Lerp(startPosition, targetPosition, elapsedTime * cameraMoveSpeed / totalDistance);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        transform.position = targetPosition;
    }
}
