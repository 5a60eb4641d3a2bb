/*
 * Fires bubbles out from its fire point with a cooldown, and lays out held bubbles stacked upward.
 */
using UnityEngine;

public class RightStraw : Straw
{
    public Transform firePoint;    
    public float fireForce = 8000f;     
    public float fireCooldown = 0.5f;   

    /// <summary>
    /// Starting at -1 leaves the cooldown clear at launch, since Time.time + 1 already exceeds 0.5.
    /// </summary>
    private float lastFireTime = -1f;  

    public bool IsFireCoolTime()
    {
        return Time.time - lastFireTime < fireCooldown;
    }

    public void Fire(Bubble bubble)
    {
        if(bubble == null) return;
        if(IsFireCoolTime()) return;
        Vector3 forceDirection = firePoint.right * fireForce;
        bubble.transform.position = firePoint.position;
        bubble.AddForce(forceDirection);
        lastFireTime = Time.time;
    }

    public override Vector2 GetBubbleLocalPos(int index, int totalCount = -1)
    {
        Vector3 bubblePos = this.bubbleFirst.localPosition;
        Bubble bubble = FindFirstObjectByType<Bubble>();
        // Reverses the base order: with 3 bubbles, index 2 sits at bubbleFirst and index 0 sits
        // two bubbleOffset steps above it.
        if (bubble)
            bubblePos.y += bubbleOffset * (totalCount - index - 1);
        return bubblePos;
    }
}
