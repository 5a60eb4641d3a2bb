/*
 * Drives the two straws from pointer input: the pointer position picks a left or right side, aims
 * that side's straw and nudges the parallax camera. On the left, a click pushes the bubble
 * returned by leftStraw.GetClosestBubble onto a stack held by the left straw. On the right, a
 * click pops the top bubble and fires it from the right straw. Switching sides moves the camera to
 * that side's x, lays the stacked bubbles out again on the new straw and shows only that straw's
 * parent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class StrawManager : GenericSingleTon<StrawManager>, IPointerMoveHandler, IPointerDownHandler
{
    public LeftStraw leftStraw;
    public RightStraw rightStraw;
    public float moveToLeftX = 100;
    public int maxBubbleCount = 6;
    
    private ParallaxCamera parallaxCamera;
    private bool setLastMousePos = false;
    private Vector2 lastMousePos;
    private Stack<Bubble> myBubbles = new();
    
    
    public BubbleSpawner bubbleSpawner;
    void Start()
    {
        this.parallaxCamera = FindFirstObjectByType<ParallaxCamera>();
        this.bubbleSpawner = FindFirstObjectByType<BubbleSpawner>();
        // Shows only the straw for the starting section, which defaults to Right.
        leftStraw.transform.parent.gameObject.SetActive(section == MouseSection.Left);
        rightStraw.transform.parent.gameObject.SetActive(section == MouseSection.Right);
    }
    public void OnPointerMove(PointerEventData eventData)
    {
        // Only the outer moveToLeftX pixels at each edge switch sides; between them the current
        // side is kept.
        if (eventData.position.x < moveToLeftX) 
        {
            SetSection(MouseSection.Left);
        }
        else if (eventData.position.x > Screen.width - moveToLeftX)
        {
            SetSection(MouseSection.Right);
        }
        
        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(eventData.position);
        mousePosition.z = 0f;
        
        switch (section)
        {
            case (MouseSection.Left):
                Vector3 leftStrawPos = mousePosition - leftStraw.transform.position;
                // Clamping both axes keeps the aim in the lower-left quadrant: straight left gives
                // 270, straight down gives 0, and a pointer up and to the right collapses to (0,0)
                // and gives 90.
                if(leftStrawPos.x > 0) leftStrawPos.x = 0;
                if(leftStrawPos.y > 0) leftStrawPos.y = 0;
                float rotationAngle = Mathf.Atan2(leftStrawPos.y, leftStrawPos.x) * 180 / Mathf.PI + 90;
                leftStraw.Rotate(rotationAngle);
                
                float magnitude = leftStrawPos.magnitude;
                leftStraw.SetSize(magnitude);
                break;
            case (MouseSection.Right):
                Vector3 rightStrawPos = mousePosition - rightStraw.transform.position;
                float targetRotationAngle = Mathf.Atan2(rightStrawPos.y, rightStrawPos.x) * 180 / Mathf.PI + 90;
                // Pointing right gives 90 and straight up gives 180; anything past that, such as
                // straight left at 270, is held at 180.
                targetRotationAngle = Mathf.Clamp(targetRotationAngle, 0, 180);
                rightStraw.Rotate(targetRotationAngle);
                break;
        }

        MoveParallaxCamera(eventData.position);
    }

    private void MoveParallaxCamera(Vector2 mousePos)
    {
        if (setLastMousePos)
        {
            // Shifts the camera against the pointer's horizontal motion, so 100 px to the right in
            // a 0.016 s frame moves it 0.16 units left; the first call only records the position.
            Vector2 direction = mousePos - lastMousePos;
            Vector3 delta = new Vector3(-direction.x * 0.1f * Time.deltaTime, 0, 0);
            parallaxCamera.transform.Translate(delta, Space.World);
        }
        lastMousePos = mousePos;
        setLastMousePos = true;
    }

    private enum MouseSection
    {
        Left,
        Right,
    }

    private MouseSection section = MouseSection.Right;
    private void SetSection(MouseSection section)
    {
        // Re-entering the current side does nothing, so the camera move and layout run once per
        // switch.
        if(this.section == section) return;
        this.section = section;
        Vector3 targetPos = parallaxCamera.transform.position;
        targetPos.x = section == MouseSection.Left ? GameManager.Instance.leftCamX : GameManager.Instance.rightCamX;
        parallaxCamera.MoveCameraTo(targetPos);
        RefreshBubblePos();
        leftStraw.transform.parent.gameObject.SetActive(section == MouseSection.Left);
        rightStraw.transform.parent.gameObject.SetActive(section == MouseSection.Right);
    }

    private void RefreshBubblePos()
    {
        Straw straw = section switch
        {
            MouseSection.Left => leftStraw,
            _ => rightStraw,
        };
        // Stack enumeration starts at the top, so the newest bubble gets the highest index, the
        // same index it was pushed with. The index drops only for bubbles still alive, while the
        // count passed on includes destroyed ones.
        int index = myBubbles.Count - 1;
        foreach (Bubble bubble in myBubbles)
        {
            if (bubble)
            {
                bubble.transform.SetParent(straw.transform, true);
                Vector2 localPos = straw.GetBubbleLocalPos(index, myBubbles.Count);
                bubble.MoveImmediately(localPos);
                index--;
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {   
        if (section == MouseSection.Left)
        {
            Bubble closestBubble = leftStraw.GetClosestBubble();
            if(closestBubble != null) PushBubble(closestBubble);
        }
        else
            PopBubble();
    }

    
    public void PushBubble(Bubble bubble)
    {
        if(myBubbles.Count >= maxBubbleCount) return;
        if(bubble != null)
        {
            // if the Bubble has a Rigidbody2D component
            Rigidbody2D bubbleRb = bubble.GetComponent<Rigidbody2D>();
            if (bubbleRb)
            {
                // Kinematic with zero velocity keeps physics from moving the bubble while the
                // straw carries it.
                bubbleRb.bodyType = RigidbodyType2D.Kinematic;
                bubbleRb.mass = 1f;
                bubbleRb.gravityScale = 1;
                bubbleRb.linearVelocity = Vector2.zero;
                bubbleRb.angularVelocity = 0f;
            }
            
            bubble.transform.SetParent(leftStraw.transform);
            bubble.transform.localPosition = new Vector3(0, bubble.transform.localPosition.y, bubble.transform.localPosition.z);
            bubble.GetComponent<SpriteRenderer>().sortingLayerName = "Bubble";
            // The count taken before the push is the new bubble's slot, so the fourth bubble takes
            // index 3.
            Vector2 localPos = leftStraw.GetBubbleLocalPos(myBubbles.Count);
            bubble.Move(localPos);
            bubble.envState = Bubble.EnvState.Straw;
            bubble.GetComponent<CircleCollider2D>().enabled = false;
            AudioManager.Inst.PlayRandomSFX("Pop", 4);
            myBubbles.Push(bubble);
            bubbleSpawner.totalBubbles--;
        }
    }
    
    public Bubble PopBubble()
    {
        if(myBubbles.Count == 0) return null;
        // Checking the cooldown before popping keeps a bubble from leaving the stack while Fire
        // would ignore it.
        if (rightStraw.IsFireCoolTime()) return null;
        Bubble bubble = myBubbles.Pop();
        if (bubble != null)
        {
            bubble.transform.SetParent(null);
            bubble.envState = Bubble.EnvState.Air;
            bubble.GetComponent<CircleCollider2D>().enabled = true;
            rightStraw.Fire(bubble);
            AudioManager.Inst.PlayRandomSFX("Spit", 3);
        }
        // Lays the rest out again with the smaller count, so on the right straw each bubble moves
        // one slot toward bubbleFirst.
        RefreshBubblePos();
        return bubble;
    }
}
