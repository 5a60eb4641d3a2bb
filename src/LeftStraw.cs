/*
 * A straw that eases toward a target position and stretches its sprite vertically. It keeps a
 * child BubbleFinder at the stretched end so it can report the nearest bubble there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeftStraw : Straw
{
    public float moveSpeed = 5f;
    public float minSize = 4.6f;
    public float maxSize = 15.2f;
    
    private Vector3 targetPosition;
    private Coroutine moveCoroutine;
    
    private BubbleFinder bubbleFinder;
    private SpriteRenderer sr;
    
    void Awake()
    {
        bubbleFinder = GetComponentInChildren<BubbleFinder>();
        sr = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Later calls only retarget, because one coroutine at a time chases the latest position.
    /// </summary>
    public void Move(Vector3 pos)
    {
        targetPosition = pos;
        
        if (moveCoroutine == null)
        {
            moveCoroutine = StartCoroutine(MoveCor());
        }
    }

    IEnumerator MoveCor()
    {
        while (true)
        {
            // Lerping by deltaTime × speed closes a fixed fraction of the gap each frame, about 8%
            // at 60 fps with speed 5. The position snaps once it is within 0.01.
            transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * moveSpeed);
            
            if (Vector3.Distance(transform.position, targetPosition) < 0.01f)
            {
                transform.position = targetPosition;
                moveCoroutine = null;
                yield break;
            }
            yield return null;
        }
    }
    
    public void SetSize(float y)
    {
        if (sr == null) return;
        
        // The length is kept between 4.6 and 15.2. The sprite's width stays fixed at 1.
        y = Mathf.Clamp(y, minSize, maxSize);
        
        sr.size = new Vector2(1, y);

        Vector3 tr = bubbleFinder.transform.localPosition;
        // The finder moves to -y, tracking the straw's end as its length changes.
        bubbleFinder.transform.localPosition = new Vector3(tr.x, -y, tr.z);
    }
    
    public Bubble GetClosestBubble()
    {
        if (bubbleFinder == null) return null;
        return bubbleFinder.GetClosestBubble();
    }
}
