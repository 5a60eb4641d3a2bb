/*
 * Runs one customer character: it animates the entrance and idle motion, counts down a patience
 * timer, takes bubbles that touch it, and removes itself with a happy, angry or spinning exit.
 * Start plays the entrance tween. After entranceAnimationDuration it starts the idle tweens and
 * the lip countdown. Update ticks timeLeft only while lip movement is active. SetRequest,
 * ServeBubble and Update all go through UpdateState. UpdateState spawns the speech balloon once
 * per request, reports success or failure to GameManager, and sets isPendingDestroy so each
 * outcome is acted on once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

public class Customer : MonoBehaviour
{
    [Header("Animation Settings")]
    [SerializeField] private float entranceAnimationDuration = 1f;
    /// <summary>
    /// The entrance starts this far from the Awake position on world Y. The default of -10 makes
    /// the customer rise from below.
    /// </summary>
    [SerializeField] private float entranceOffsetY = -10f;
    [SerializeField] private float hairScaleAmount = 1.03f;
    [SerializeField] private float armScaleAmount = 1.015f;
    [SerializeField] private float armRotationAmount = 2f;
    [SerializeField] private float hairDuration = 1.2f;
    [SerializeField] private float armDuration = 1.7f;
    [SerializeField] private float headMovementAmount = 0.02f;
    [SerializeField] private float headMovementDuration = 2f;

    [Header("Bad Customer Animation")]
    [SerializeField] private float badCustomerBounceAmount = 1f;
    [SerializeField] private float badCustomerBounceDuration = 1.2f;

    /// <summary>
    /// requestBubbleNum is how many bubbles the balloon asks for. leftBubbleCount counts down from
    /// it, and reaching 0 is the success condition in UpdateState.
    /// </summary>
    [SerializeField] private int requestBubbleNum;
    [SerializeField] private int leftBubbleCount;
    /// <summary>
    /// Decremented every frame in Update once lips move. ServeBubble also forces it to 0 on a wrong
    /// bubble, which makes UpdateState take the failure path.
    /// </summary>
    [SerializeField] public float timeLeft;
    /// <summary>
    /// Filled by SetRequest from the per-slot score list at transformOffsetIndex.
    /// </summary>
    [SerializeField] public int score;
    /// <summary>
    /// Set by CustomerSpawner to the index of the slot this customer occupies.
    /// </summary>
    public int transformOffsetIndex;
    public bool isMale { get; private set; }

    [Header("SpeechBalloon")]
    private bool isSpeechballoonSpawned = false;

    [Header("Components")]
    [SerializeField] private CustomerSpriteSelector spriteSelector;
    public SpeechBalloonManager speechBalloonManager;
    public GameObject speechBalloonPosition;
    public bool isBad = false;

    [Header("Body Parts")]
    [SerializeField] private SpriteRenderer bodySprite;
    [SerializeField] private SpriteRenderer headSprite;
    [SerializeField] private SpriteRenderer hairSprite;
    [SerializeField] private SpriteRenderer eyeSprite;
    [SerializeField] private SpriteRenderer lipsLeftSprite;
    [SerializeField] private SpriteRenderer lipsRightSprite;
    [SerializeField] private SpriteRenderer armSprite;

    [Header("Lips Movement")]
    [SerializeField] private Transform lipsParent;
    /// <summary>
    /// Serves both as the final x distance of each lip from centre and as a 0.2 s tween duration in
    /// the bounce animations.
    /// </summary>
    private const float LIPS_FINAL_OFFSET = 0.2f;
    /// <summary>
    /// The full-time baseline captured by StartLipsMovement. Update divides by it to get progress
    /// and percent.
    /// </summary>
    private float _initialTimeLeft;
    private Vector3 _lipsLeftInitialPos;
    private Vector3 _lipsRightInitialPos;
    private Vector3 _lipsLeftInitialRot;
    private Vector3 _lipsRightInitialRot;
    /// <summary>
    /// Gates all of Update, so timeLeft does not tick until StartLipsMovement runs.
    /// </summary>
    private bool _isLipsMoving;

    /// <summary>
    /// World position captured in Awake, before the entrance tween moves the object. The entrance
    /// returns here, and StopIdleAnimation restores it.
    /// </summary>
    private Vector3 _initialPosition;
    private Vector3 _originalPosition;
    private Sequence _idleSequence;
    private Sequence _badCustomerSequence;

    [Header("Eye Settings")]
    [SerializeField] private Sprite normalEyeSprite;
    [SerializeField] private Sprite happyEyeSprite;
    [SerializeField] private Sprite angryEyeSprite;

    [Header("Lips Settings")]
    [SerializeField] private Sprite largeLips;
    [SerializeField] private Sprite mediumLips;
    [SerializeField] private Sprite smallLips;

    private void Awake()
    {
        _initialPosition = transform.position;

        // Falls back to a CustomerSpriteSelector on the same GameObject and only logs an error if
        // there is none.
        if (spriteSelector == null)
        {
            spriteSelector = GetComponent<CustomerSpriteSelector>();
            if (spriteSelector == null)
            {
                Debug.LogError("CustomerSpriteSelector not found on " + gameObject.name);
            }
        }
    }

    private void Start()
    {
        spriteSelector.InitializeCustomer(this);
        PlayEntranceAnimation();
        // The delay equals the entrance tween length, so idle motion and the countdown begin once
        // the customer has arrived. SetLink kills the call if the GameObject is destroyed first.
        DOVirtual.DelayedCall(entranceAnimationDuration, () =>
        {
            StartIdleAnimation();
            // Re-captures the current timeLeft as the 100% baseline for lip progress.
            StartLipsMovement(timeLeft);
        }).SetLink(gameObject);
    }

    /// <summary>
    /// Set once success or failure is chosen. It stops further UpdateState work and the angry
    /// bounce in Update.
    /// </summary>
    private bool isPendingDestroy = false;

    /// <summary>
    /// Resetting the balloon flag makes the next UpdateState spawn a new balloon for this request.
    /// inscore must have an entry at transformOffsetIndex or the indexer throws.
    /// </summary>
    public void SetRequest(int bubbleNum, float time, List<int> inscore)
    {
        isSpeechballoonSpawned = false;

        requestBubbleNum = bubbleNum;
        leftBubbleCount = bubbleNum;
        timeLeft = time;
        score = inscore[transformOffsetIndex];
        // Spawns the balloon right away. A bubbleNum of 0 counts as immediate success.
        UpdateState();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Any trigger collider whose object has a Bubble is served; other colliders are ignored.
        Bubble bubble = other.gameObject.GetComponent<Bubble>();
        if (bubble)
            ServeBubble(bubble);
    }

    public bool HasBubble(Bubble bubble)
    {
        return true;
    }

    /// <summary>
    /// The balloon manager decides whether the bubble matches. A match uses up one requested
    /// bubble. A mismatch sets timeLeft to 0, so the UpdateState call below fails the customer at
    /// once. The bubble is destroyed in both cases.
    /// </summary>
    public void ServeBubble(Bubble bubble)
    {
        if (speechBalloonManager.ServeBubble(bubble))
        {
            leftBubbleCount -= 1;
            // Destroy is deferred to the end of the frame, so other code can still read isServed
            // this frame.
            bubble.isServed = true;
            Destroy(bubble.gameObject);
        }
        else
        {
            Destroy(bubble.gameObject);
            timeLeft = 0f;
        }

        UpdateState();
    }

    private void Update()
    {
        if (!_isLipsMoving)
            return;

        timeLeft -= Time.deltaTime;
        UpdateState();

        // Runs on the first frame timeLeft is at or below 7 s. Later frames skip it because the
        // eye sprite is then already angry. The hop is 4 yoyo loops of 0.2 s each, 0.8 s in total,
        // and an even loop count ends at the start height.
        if (timeLeft <= 7f && eyeSprite.sprite != angryEyeSprite && !isPendingDestroy)
        {
            SetEyeState("angry");

            transform.DOKill();
            transform.DOLocalMoveY(transform.localPosition.y + 0.3f, LIPS_FINAL_OFFSET)
                .SetLoops(4, LoopType.Yoyo)
                .SetEase(Ease.InOutQuad);
        }

        // 기존 입술 이동 로직
        float progress = 1f - (timeLeft / _initialTimeLeft);
        // Progress goes from 0 at the start to 1 at timeout. For example, 15 s left of 20 gives 1
        // - 0.75 = 0.25.
        progress = Mathf.Clamp01(progress);

        // Each lip slides on x from its captured start toward ±LIPS_FINAL_OFFSET; y and z stay
        // fixed.
        lipsLeftSprite.transform.localPosition = new Vector3(
            Mathf.Lerp(_lipsLeftInitialPos.x, -LIPS_FINAL_OFFSET, progress),
            _lipsLeftInitialPos.y,
            _lipsLeftInitialPos.z
        );

        lipsRightSprite.transform.localPosition = new Vector3(
            Mathf.Lerp(_lipsRightInitialPos.x, LIPS_FINAL_OFFSET, progress),
            _lipsRightInitialPos.y,
            _lipsRightInitialPos.z
        );

        float leftRotZ = Mathf.Lerp(_lipsLeftInitialRot.z, 0f, progress);
        // localEulerAngles reports 0–360. An angle of 350 becomes -10 here, so the lerp toward 0
        // takes the short way instead of sweeping through 180.
        float normalizedRightRotZ = _lipsRightInitialRot.z;
        while (normalizedRightRotZ > 180f) normalizedRightRotZ -= 360f;
        float rightRotZ = Mathf.Lerp(normalizedRightRotZ, 0f, progress);

        lipsLeftSprite.transform.localRotation = Quaternion.Euler(0, 0, leftRotZ);
        lipsRightSprite.transform.localRotation = Quaternion.Euler(0, 0, rightRotZ);

        // The sprite depends on the percent of time left: above 60 it is large, above 10 medium,
        // else small. For example, 6 s of 20 is 30%, which gives medium.
        float percent = (timeLeft / _initialTimeLeft) * 100;
        if (percent > 60)
        {
            lipsLeftSprite.sprite = largeLips;
            lipsRightSprite.sprite = largeLips;
        }
        else if (percent > 10)
        {
            lipsLeftSprite.sprite = mediumLips;
            lipsRightSprite.sprite = mediumLips;
        }
        else
        {
            lipsLeftSprite.sprite = smallLips;
            lipsRightSprite.sprite = smallLips;
        }
    }

    /// <summary>
    /// The balloon is spawned before the outcome checks. Success is tested before failure, so a
    /// final correct bubble wins even if time ran out in the same frame.
    /// </summary>
    private void UpdateState()
    {
        if (isPendingDestroy)
        {
            return;
        }

        if (!isSpeechballoonSpawned)
        {
            // isBad is copied to the manager before spawning so the balloon it builds reflects it.
            speechBalloonManager.isBad = isBad;
            speechBalloonManager.SpawnSpeechBalloon(requestBubbleNum, speechBalloonPosition.transform.position);
            if (isBad)
            {
                speechBalloonManager.SpawnBadCustomerSpeechBalloon();
            }

            isSpeechballoonSpawned = true;
        }

        if (leftBubbleCount == 0)
        {
            // GameManager is told of success before the exit animation starts.
            GameManager.Instance.SuccessServeBubble(this);
            if (isBad)
            {
                StartCoroutine(BadCustomerSpinDespawn());
            }
            else
            {
                SetEyeState("happy");
                speechBalloonManager.SpawnGoodSpeechBalloon();
                StartCoroutine(HappyDespawn());
            }

            // The coroutine has already run up to its first yield. This flag makes any later
            // UpdateState return early.
            isPendingDestroy = true;
        }
        else if (timeLeft <= 0f && !isPendingDestroy)
        {
            GameManager.Instance.FailServeBubble(this);
            // Bad customers keep their current eyes on failure.
            if (!isBad) SetEyeState("angry");
            speechBalloonManager.SpawnBadSpeechBalloon();
            StartCoroutine(AngryDespawn());

            isPendingDestroy = true;
        }
    }

    /// <summary>
    /// Stores the eye and lip variants that SetEyeState and Update switch between later. It then
    /// restarts lip movement using the current timeLeft and the lips' current pose.
    /// </summary>
    public void InitializeBodyParts(
        Sprite body,
        Sprite head,
        Sprite hair,
        Sprite normalEye,
        Sprite happyEye,
        Sprite angryEye,
        Sprite largeLipsSprite,
        Sprite mediumLipsSprite,
        Sprite smallLipsSprite,
        Sprite arm)
    {
        bodySprite.sprite = body;
        headSprite.sprite = head;
        hairSprite.sprite = hair;

        normalEyeSprite = normalEye;
        happyEyeSprite = happyEye;
        angryEyeSprite = angryEye;
        eyeSprite.sprite = normalEye;

        largeLips = largeLipsSprite;
        mediumLips = mediumLipsSprite;
        smallLips = smallLipsSprite;

        lipsLeftSprite.sprite = largeLipsSprite;
        lipsRightSprite.sprite = largeLipsSprite;

        armSprite.sprite = arm;

        StartLipsMovement(timeLeft);
    }

    public void PlayEntranceAnimation()
    {
        // Jumps to the offset start and eases back with OutBack, which overshoots slightly before
        // settling.
        transform.position = _initialPosition + Vector3.up * entranceOffsetY;

        transform.DOMove(_initialPosition, entranceAnimationDuration)
            .SetEase(Ease.OutBack);
    }

    public void StartIdleAnimation()
    {
        // Returns without building any tween if any animated part is unassigned.
        if (hairSprite == null || armSprite == null || headSprite == null)
        {
            Debug.LogError("Some sprite references are missing!");
            return;
        }

        // Killing the old sequence first stops repeated calls from stacking tweens on the same
        // parts.
        _idleSequence?.Kill();
        _idleSequence = DOTween.Sequence();
        _originalPosition = transform.localPosition;
        // Bad customers also bob the whole body up by badCustomerBounceAmount and back, half the
        // duration each way, forever. It is a separate sequence so the exit coroutines can kill
        // it.
        if (isBad)
        {
            _badCustomerSequence?.Kill();
            _badCustomerSequence = DOTween.Sequence();

            float originalY = transform.localPosition.y;
            _badCustomerSequence
                .Append(transform.DOLocalMoveY(originalY + badCustomerBounceAmount, badCustomerBounceDuration / 2)
                    .SetEase(Ease.InOutSine))
                .Append(transform.DOLocalMoveY(originalY, badCustomerBounceDuration / 2)
                    .SetEase(Ease.InOutSine))
                .SetLoops(-1);
        }

        // Random values for unique movements
        float randomHairScale = UnityEngine.Random.Range(hairScaleAmount * 0.9f, hairScaleAmount * 1.1f);
        // Hair scale varies by ±10% and duration by ±20% per customer, so customers on screen move
        // out of step. Each yoyo leg is half the duration, so a full cycle takes about
        // randomHairDuration.
        float randomHairDuration = UnityEngine.Random.Range(hairDuration * 0.8f, hairDuration * 1.2f);

        _idleSequence.Join(
            hairSprite.transform.DOScaleY(randomHairScale, randomHairDuration / 2)
                .SetEase(Ease.InOutQuad)
                .SetLoops(-1, LoopType.Yoyo)
        );

        // Different parameters for arm movement
        float randomArmScale = UnityEngine.Random.Range(armScaleAmount * 0.9f, armScaleAmount * 1.1f);
        float randomArmDuration = UnityEngine.Random.Range(armDuration * 0.8f, armDuration * 1.2f);
        float randomRotation = UnityEngine.Random.Range(armRotationAmount * 0.8f, armRotationAmount * 1.2f);

        Sequence armSequence = DOTween.Sequence();
        // The sequence's SetEase applies to the joined scale and rotation as a whole.
        armSequence
            .Join(armSprite.transform.DOScaleY(randomArmScale, randomArmDuration / 2))
            .Join(armSprite.transform.DORotate(new Vector3(0, 0, randomRotation), randomArmDuration / 2))
            .SetEase(Ease.InOutSine)
            .SetLoops(-1, LoopType.Yoyo);

        _idleSequence.Join(armSequence);

        // Different parameters for head movement
        float randomHeadMovement = UnityEngine.Random.Range(headMovementAmount * 0.9f, headMovementAmount * 1.1f);
        float randomHeadDuration = UnityEngine.Random.Range(headMovementDuration * 0.9f, headMovementDuration * 1.1f);
        Vector3 originalHeadPos = headSprite.transform.localPosition;
        // The head drifts to a random point within ±randomHeadMovement on x and y, then returns,
        // forever.
        Vector3 targetHeadPos = new Vector3(
            originalHeadPos.x + UnityEngine.Random.Range(-randomHeadMovement, randomHeadMovement),
            originalHeadPos.y + UnityEngine.Random.Range(-randomHeadMovement, randomHeadMovement),
            originalHeadPos.z
        );

        _idleSequence.Join(
            DOTween.Sequence()
                .Append(headSprite.transform.DOLocalMove(targetHeadPos, randomHeadDuration / 2))
                .Append(headSprite.transform.DOLocalMove(originalHeadPos, randomHeadDuration / 2))
                .SetLoops(-1)
                .SetEase(Ease.InOutQuad)
        );
    }

    public void StopIdleAnimation()
    {
        _idleSequence?.Kill();

        // Puts the root back at its Awake position and the parts at unit scale, no rotation, and
        // the head at its local origin.
        transform.position = _initialPosition;
        hairSprite.transform.localScale = Vector3.one;
        armSprite.transform.localScale = Vector3.one;
        armSprite.transform.rotation = Quaternion.identity;
        headSprite.transform.localPosition = Vector3.zero;
    }

    private void OnDestroy()
    {
        // Kills the sequences so they do not keep driving transforms of a destroyed object.
        _idleSequence?.Kill();
        _badCustomerSequence?.Kill();
    }

    private void StartLipsMovement(float initialTime)
    {
        // Captures the current lip pose as the lerp start. Update reads these fields only after
        // _isLipsMoving is set at the end.
        _initialTimeLeft = initialTime;
        _lipsLeftInitialPos = lipsLeftSprite.transform.localPosition;
        _lipsRightInitialPos = lipsRightSprite.transform.localPosition;
        _lipsLeftInitialRot = lipsLeftSprite.transform.localEulerAngles;
        _lipsRightInitialRot = lipsRightSprite.transform.localEulerAngles;
        _isLipsMoving = true;
    }

    public void ResetLips()
    {
        // The same flag gates timeLeft in Update, so this also freezes the countdown.
        _isLipsMoving = false;

        if (lipsLeftSprite && lipsRightSprite)
        {
            lipsLeftSprite.transform.localPosition = _lipsLeftInitialPos;
            lipsRightSprite.transform.localPosition = _lipsRightInitialPos;
            lipsLeftSprite.transform.localEulerAngles = _lipsLeftInitialRot;
            lipsRightSprite.transform.localEulerAngles = _lipsRightInitialRot;
        }
    }

    IEnumerator HappyDespawn()
    {
        transform.DOKill();
        _idleSequence?.Kill();

        // Hops 0.2 up and back over 0.4 s in total.
        transform.DOLocalMoveY(transform.localPosition.y + LIPS_FINAL_OFFSET, LIPS_FINAL_OFFSET)
                .SetLoops(2, LoopType.Yoyo)
                .SetEase(Ease.InOutQuad);

        yield return new WaitForSeconds(0.5f);

        // This is read after the 0.5 s wait, when the hop has ended, so the 10-unit drop starts
        // from the resting height.
        transform.DOLocalMoveY(transform.localPosition.y - 10f, 0.5f)
            .SetEase(Ease.InBack);

        speechBalloonManager.Despawn();

        PlayRandomSfx();
        // GameManager.Instance.deathCount is used as the delay in seconds before the object is
        // destroyed.
        yield return new WaitForSeconds(GameManager.Instance.deathCount);
        Destroy(this.gameObject);
    }

    IEnumerator AngryDespawn()
    {
        transform.DOKill();
        _idleSequence?.Kill();
        _badCustomerSequence?.Kill();

        // Shakes for 0.5 s with strength 0.2 on x and y, no snapping, and fading out.
        transform.DOShakePosition(0.5f, strength: new Vector3(0.2f, 0.2f, 0), vibrato: 10, randomness: 90, false, true);

        yield return new WaitForSeconds(0.5f);

        // Drops faster than the happy exit: 0.3 s instead of 0.5 s.
        transform.DOLocalMoveY(transform.localPosition.y - 10f, 0.3f)
            .SetEase(Ease.InBack);

        speechBalloonManager.Despawn();
        
        PlayRandomSfx();
        yield return new WaitForSeconds(GameManager.Instance.deathCount);
        Destroy(this.gameObject);
    }

    public void SetEyeState(string state)
    {
        // Matching is case-insensitive, and any unrecognised string falls back to the normal eyes.
        switch (state.ToLower())
        {
            case "happy":
                eyeSprite.sprite = happyEyeSprite;
                break;
            case "angry":
                eyeSprite.sprite = angryEyeSprite;
                break;
            default:
                eyeSprite.sprite = normalEyeSprite;
                break;
        }
    }

    /// <summary>
    /// Each part is coloured only if assigned. Body and arm share the clothes colour. The lips take
    /// the skin colour only when both halves exist.
    /// </summary>
    public void SetColors(Color hairColor, Color clothesColor, Color skinColor)
    {
        if (hairSprite != null)
        {
            hairSprite.color = hairColor;
        }

        if (bodySprite != null)
        {
            bodySprite.color = clothesColor;
        }
        
        if (armSprite != null)
        {
            armSprite.color = clothesColor;
        }

        if (headSprite != null)
        {
            headSprite.color = skinColor;
        }

        if (lipsLeftSprite != null && lipsRightSprite != null)
        {
            lipsLeftSprite.color = skinColor;
            lipsRightSprite.color = skinColor;
        }
    }

    IEnumerator BadCustomerSpinDespawn()
    {
        // 모든 애니메이션 중지
        transform.DOKill();
        _idleSequence?.Kill();
        _badCustomerSequence?.Kill();

        // 회전 및 스핀 애니메이션 시퀀스
        var sequence = DOTween.Sequence();

        // 위로 튀어오르면서 회전
        sequence.Append(transform.DOLocalMoveY(transform.localPosition.y + 0.5f, LIPS_FINAL_OFFSET)
                .SetEase(Ease.OutQuad))
        .Append(transform.DOLocalRotate(new Vector3(0, 0, -720), 1f, RotateMode.FastBeyond360)
                .SetEase(Ease.InOutQuad));

        // 화면 밖으로 날아가기
        sequence.Join(transform.DOLocalMove(
        new Vector3(transform.localPosition.x + 15f, transform.localPosition.y - 5f, transform.localPosition.z),
        1f).SetEase(Ease.InQuad));

        // Unlike the other exits, the balloon goes away at once, with no voice clip. The 1.2 s
        // wait equals the 0.2 s hop plus the 1 s spin.
        speechBalloonManager.Despawn();

        yield return new WaitForSeconds(1.2f);
        Destroy(this.gameObject);
    }

    public void SetRandomGender()
    {
        // Even odds of either value. PlayRandomSfx reads it to pick the voice group.
        isMale = UnityEngine.Random.value < 0.5f;
    }

    public void PlayRandomSfx()
    {
        if (isMale)
        {
            AudioManager.Inst.PlayRandomSFX("ManVoice", 8);
        }
        else
        {
            AudioManager.Inst.PlayRandomSFX("WomanVoice", 9);
        }
    }
}
