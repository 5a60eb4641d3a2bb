/*
 * A base straw that turns smoothly toward an angle and works out where each held bubble sits along
 * it. While a rotation coroutine is running, Rotate only stores the new target, so repeated calls
 * steer that coroutine. The coroutine clears its handle when it arrives or when the object is
 * disabled.
 */
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine;
using DG.Tweening;

public class Straw : MonoBehaviour
{
    public Transform bubbleFirst;
    public float rotationSpeed = 5f;
    public float bubbleOffset = 0.7f;
    
    private float targetAngle;
    private Coroutine rotationCoroutine;
    private void OnDisable()
    {
        // Clearing the handle matters: without it, Rotate would still see a coroutine after the
        // straw's parent is reactivated and would never start a new one.
        if (rotationCoroutine != null)
        {
            StopCoroutine(rotationCoroutine);
            rotationCoroutine = null;
        }
    }
    
    public virtual Vector2 GetBubbleLocalPos(int index, int totalCount = -1)
    {
        Vector3 bubblePos = this.bubbleFirst.localPosition;
        Bubble bubble = FindFirstObjectByType<Bubble>();
        // Each index steps down by bubbleOffset, so index 2 sits 1.4 below bubbleFirst; no shift
        // applies when no Bubble exists in the scene.
        if(bubble)
            bubblePos.y -= bubbleOffset * index;
        return bubblePos;
    }
    
    public void Rotate(float angle)
    {
        targetAngle = angle;
        if(rotationCoroutine == null)
            rotationCoroutine = StartCoroutine(RotateCor());
    }

    private IEnumerator RotateCor()
    {
        // StartCoroutine runs to the first yield at once; yielding first keeps a snap there from
        // clearing the handle before Rotate stores it, which would stop the straw from turning.
        yield return null;
        while (true)
        {
            // Covers deltaTime × rotationSpeed of the remaining arc each frame, about 8% at 60
            // fps, and snaps once within 0.1 degrees.
            float newAngle = Mathf.LerpAngle(transform.eulerAngles.z, targetAngle, Time.deltaTime * rotationSpeed);
            transform.rotation = Quaternion.Euler(0, 0, newAngle);
            if(Mathf.Abs(Mathf.DeltaAngle(newAngle, targetAngle)) < 0.1f)
            {
                transform.rotation = Quaternion.Euler(0f, 0f, targetAngle);
                rotationCoroutine = null;
                yield break;
            }
            yield return null;
        }
    }
}
