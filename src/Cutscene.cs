/*
 * Shows a slideshow of sprites, each slowly panning in a random direction and zooming in, and then
 * hands off to GameManager.StartGame. A skip ball follows the mouse and fills while the left
 * button is held. A full hold skips the rest. Both the skip and the normal end go through
 * LoadNextScene, which kills all tweens before the game scene starts.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Cutscene : MonoBehaviour
{
    [Header("Cutscene Images")]
    [SerializeField] private List<Sprite> cutsceneSprites;
    [SerializeField] private Image displayImage;
    [SerializeField] private float displayDuration = 2f;
    [SerializeField] private float panAmount = 50f;
    [SerializeField] private float zoomAmount = 1.2f;

    [Header("Skip Ball")]
    [SerializeField] private Image skipBall;
    [SerializeField] private float fillDuration = 2f;
    /// <summary>
    /// Rises from 0 toward 1 while the button is held. With fillDuration 2 a continuous two-second
    /// hold reaches 1. Releasing resets it to 0.
    /// </summary>
    private float currentFillAmount = 0;
    private bool isHolding = false;
    private RectTransform skipBallRect;

    void Start()
    {
        skipBallRect = skipBall.GetComponent<RectTransform>();
        skipBall.fillAmount = 0;
        StartCoroutine(PlayCutscene());

        AudioManager.Inst.PlayBGM("CutsceneBGM");
    }

    private void Update() 
    {
        Vector2 localPoint;
        // A null camera is what Unity expects for a screen-space overlay canvas. The mouse point
        // is expressed in the parent's local space so it can be used directly as anchoredPosition.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            transform.parent.GetComponent<RectTransform>(),
            Input.mousePosition, 
            null,
            out localPoint
        );
        
        skipBallRect.anchoredPosition = localPoint;
        
        if (Input.GetMouseButton(0))
        {
            isHolding = true;

            currentFillAmount += Time.deltaTime / fillDuration;
            skipBall.fillAmount = currentFillAmount;
            
            if (currentFillAmount >= 1f)
            { 
                LoadNextScene();
            }
        }
        else
        {
            isHolding = false;
            currentFillAmount = 0;
            skipBall.fillAmount = 0;
        }
    }

    IEnumerator PlayCutscene()
    {
        foreach (Sprite sprite in cutsceneSprites)
        {
            displayImage.sprite = sprite;
            // Position and scale are reset for each slide, so every tween starts from the center
            // at scale 1 instead of where the previous slide ended.
            displayImage.transform.localPosition = Vector3.zero;
            displayImage.transform.localScale = Vector3.one;
            Sequence displaySequence = DOTween.Sequence();
            // A normalized unit-circle point gives a random direction. With panAmount 50 the image
            // drifts to a point 50 units from center.
            Vector2 randomDirection = Random.insideUnitCircle.normalized * panAmount;

            displaySequence
                .Join(displayImage.transform.DOLocalMove(new Vector3(randomDirection.x, randomDirection.y, 0), displayDuration).SetEase(Ease.OutCubic))
                .Join(displayImage.transform.DOScale(Vector3.one * zoomAmount, displayDuration).SetEase(Ease.OutCubic));
            
            // The wait matches the tween length, so the next slide starts as the current motion
            // finishes.
            yield return new WaitForSeconds(displayDuration);
        }
        LoadNextScene();
    }
    
    private void LoadNextScene()
    {
        // KillAll stops every tween, not only this scene's.
        DOTween.KillAll();
        GameManager.Instance.StartGame();
    }

    private void OnDestroy()
    {
        DOTween.KillAll(); // 씬이 종료될 때 트윈 정리
    }
}
