/*
 * Makes a figure pace back and forth between two local x bounds with DOTween, bobbing while it
 * walks. Start records the ground height and begins after a random delay. Each StartWalking builds
 * a walk sequence that may pause partway; on completion it waits an idle time, flips direction and
 * calls StartWalking again. StartBouncing runs a looping up-down sequence only while isMoving is
 * set, and every stop kills it. SetLink ties the delayed calls to this object's lifetime.
 */
using UnityEngine;
using DG.Tweening;

public class ShadowMan : MonoBehaviour
{
    private float leftBound = -4f;
    private float rightBound = 6f;
    private float baseWalkDuration = 10f;
    private float baseIdleDuration = 2f;
    
    private float bounceHeight = 0.05f;
    private float bounceSpeed = 0.4f;
    
    private float walkSpeedVariation = 0.2f;
    private float idleTimeVariation = 1f;
    
    private float randomStopChance = 0.4f;
    private float randomStopDuration = 3f;
    
    private float partialWalkChance = 0.4f;
    
    private bool isWalkingRight;
    private bool isMoving;
    private Sequence walkSequence;
    private Sequence bounceSequence;
    private float groundY;

    void Start()
    {
        groundY = transform.localPosition.y;
        DOVirtual.DelayedCall(Random.Range(0f, 1f), () => {
            isWalkingRight = Random.value > 0.5f;
            StartWalking();
        }).SetLink(gameObject);
    }

    private void StartWalking()
    {
        walkSequence?.Kill();
        walkSequence = DOTween.Sequence();

        bool isPartialWalk = Random.value < partialWalkChance;
        
        float currentX = transform.localPosition.x;
        // Signed distance to the bound ahead: from x -1 this is 7 walking right and -3 walking
        // left.
        float directionLimit = isWalkingRight ? rightBound - currentX : leftBound - currentX;
        
        float targetX;
        if (isPartialWalk)
        {
            float partialDistance = directionLimit * Random.Range(0.3f, 0.7f);
            targetX = currentX + partialDistance;
        }
        else
        {
            targetX = isWalkingRight ? rightBound : leftBound;
        }

        // Scales the base duration by the share of that distance covered, so a half-way partial
        // walk takes 5 s before the ±20% speed variation.
        float duration = baseWalkDuration * (Mathf.Abs(targetX - currentX) / Mathf.Abs(directionLimit));
        duration *= Random.Range(1f - walkSpeedVariation, 1f + walkSpeedVariation);
        
        isMoving = true;
        StartBouncing();

        walkSequence.Append(
            transform.DOLocalMoveX(targetX, duration)
                .SetEase(Ease.Linear)
        );
        
        if (Random.value < randomStopChance)
        {
            // The inserted callback fires 30–70% of the way through the walk, pauses it and the
            // bobbing for 1–3 s, then resumes both.
            float stopPoint = Random.Range(0.3f, 0.7f);
            float randomStopTime = Random.Range(1f, randomStopDuration);
            walkSequence.InsertCallback(duration * stopPoint, () => {
                walkSequence.Pause();
                isMoving = false;
                bounceSequence?.Kill();
                DOVirtual.DelayedCall(randomStopTime, () => {
                    walkSequence.Play();
                    isMoving = true;
                    StartBouncing();
                }).SetLink(gameObject);
            });
        }

        // The idle pause before turning round ranges from 1 to 3 s.
        float currentIdleDuration = baseIdleDuration + Random.Range(-idleTimeVariation, idleTimeVariation);
        walkSequence.OnComplete(() => {
            isMoving = false;
            bounceSequence?.Kill();
            DOVirtual.DelayedCall(currentIdleDuration, () => {
                isWalkingRight = !isWalkingRight;
                StartWalking();
            }).SetLink(gameObject);
        });
    }

    private void StartBouncing()
    {
        if (!isMoving) return;

        bounceSequence?.Kill();
        bounceSequence = DOTween.Sequence();

        float variedBounceHeight = bounceHeight * Random.Range(0.8f, 1.2f);
        float variedBounceSpeed = bounceSpeed * Random.Range(0.85f, 1.15f);
        
        // A random lead-in before the first rise keeps the bob from starting in step with the
        // walk.
        float randomTimeOffset = Random.Range(0f, variedBounceSpeed);
        bounceSequence.AppendInterval(randomTimeOffset);
        
        bounceSequence
            .Append(transform.DOLocalMoveY(groundY + variedBounceHeight, variedBounceSpeed).SetEase(Ease.InOutQuad))
            .Append(transform.DOLocalMoveY(groundY, variedBounceSpeed).SetEase(Ease.InOutQuad))
            .SetLoops(-1);
    }

    void OnDestroy()
    {
        walkSequence?.Kill();
        bounceSequence?.Kill();
    }

    private void Update()
    {
    }
}
