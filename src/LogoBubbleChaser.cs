/*
 * Moves this UI element to the mouse every frame, converting the screen point into the parent's
 * local space with no camera, as for an overlay canvas.
 */
using UnityEngine;

public class LogoBubbleChaser : MonoBehaviour
{
    private void Update()
    {
        RectTransform rt = transform as RectTransform;
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            transform.parent.GetComponent<RectTransform>(),
            Input.mousePosition, 
            null,
            out localPoint
        );
        rt.anchoredPosition = localPoint;
    }
}
