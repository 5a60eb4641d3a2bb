/*
 * Shows a customer's speech balloon with a row of randomly colored request bubbles, matches served
 * bubbles against those requests, and swaps the balloon sprite for a good, bad or bad-customer
 * reply. SpawnSpeechBalloon must run first, since the other methods use the balloon object it
 * stores. The request list is shared by ServeBubble and DespawnBallonObjects. When isBad is set,
 * no requests are laid out; instead Update cycles the bad-customer sprites with a punch animation
 * every 1.5 seconds.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Unity.Mathematics; 

public class SpeechBalloonManager : MonoBehaviour
{
    [Header("Speechballoon")]
    public SpeechBalloon speechballoonPrefab;
    public Sprite goodSpeechballoon;
    public Sprite badSpeechballoon;
    public List<Sprite> badCustomerSpeechballoon;
    private SpeechBalloon speechBalloonObject;

    [Header("Bubble")]
    public SpeechBalloonBubble speechBalloonBubblePrefab;
    public Sprite redBubble;
    public Sprite yellowBubble;
    public Sprite blueBubble;
    public Sprite greenBubble;
    public bool isBad = false;

    private List<SpeechBalloonBubble> speechBalloonBubles =
        new List<SpeechBalloonBubble>();
    
    private float badSpeechCycleTimer = 0f;
    private float badSpeechCycleInterval = 1.5f;
    private int currentBadSpeechIndex = 0;

    private void Update()
    {
        if(isBad && speechBalloonObject != null)
        {
            badSpeechCycleTimer += Time.deltaTime;
            if(badSpeechCycleTimer >= badSpeechCycleInterval)
            {
                badSpeechCycleTimer = 0f;
                CycleBadCustomerSpeech();
            }
        }
    }
    
    private void CycleBadCustomerSpeech()
    {
        if (badCustomerSpeechballoon == null || badCustomerSpeechballoon.Count == 0) return;
        
        SpriteRenderer speechRenderer = speechBalloonObject.GetComponent<SpriteRenderer>();
        if (speechRenderer)
        {
            // Wraps around the list, so with 3 sprites the index goes 1, 2, 0, 1.
            currentBadSpeechIndex = (currentBadSpeechIndex + 1) % badCustomerSpeechballoon.Count;
            speechRenderer.sprite = badCustomerSpeechballoon[currentBadSpeechIndex];
            
            // Joined tweens run together, so the scale and rotation punches play at the same time
            // for 0.3 s.
            Sequence punchSequence = DOTween.Sequence();
            punchSequence.Join(speechBalloonObject.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0f), 0.3f, 1, 0.5f));
            punchSequence.Join(speechBalloonObject.transform.DOPunchRotation(new Vector3(0f, 0f, 5f), 0.3f, 1, 0.5f));
        }
    }

    public void SpawnSpeechBalloon(int requestBubbleNum, Vector2 location)
    {
        speechBalloonObject = Instantiate(
            speechballoonPrefab, location,
            quaternion.identity);
        if (!speechBalloonObject)
        {
            Debug.LogError("SpeechBalloon is not spawn");
            return;
        }

        if (!speechBalloonObject.firstSpeechBalloonBubbleTransform ||
            !speechBalloonObject.endSpeechBalloonBubbleTransform)
        {
            Debug.LogError("SpeechBalloonBubbleTransform is not set");
            return;
        }

        // Bad customers get a balloon with no requests; ServeBubble then accepts black, gray and
        // white bubbles.
        if (isBad) return;

        float xPos = speechBalloonObject.firstSpeechBalloonBubbleTransform.transform.position.x;
        float endXPos = speechBalloonObject.endSpeechBalloonBubbleTransform.transform.position.x;
        float defaultXPos = xPos;
        // The marker span is divided by the count, so the last bubble stops one step short of the
        // end marker: markers at x 0 and 3 with 3 requests give 0, 1 and 2. With zero requests the
        // loop spawns nothing.
        float diff = (endXPos - xPos) / requestBubbleNum;
        
        for (int i = 0; i < requestBubbleNum; i++)
        {
            // Request bubbles are created without a parent, so destroying the balloon does not
            // remove them; DespawnBallonObjects does.
            var speechBalloonBubble = Instantiate(
                speechBalloonBubblePrefab, 
                new Vector2(
                    defaultXPos, 
                    speechBalloonObject.firstSpeechBalloonBubbleTransform.transform.position.y), 
                Quaternion.identity);
            defaultXPos += diff;

            var renderer = speechBalloonBubble.GetComponent<SpriteRenderer>();
            if (renderer)
            {
                int colorCount = 4;
                int randomIndex = Random.Range(0, colorCount);
                // Enum.GetValues lists values in order of their underlying numbers, so this picks
                // among the first four; only the Red, Blue, Green and Yellow cases below set a
                // sprite and color.
                Bubble.Color randomColor = (Bubble.Color)System.Enum.GetValues(typeof(Bubble.Color)).GetValue(randomIndex);

                switch (randomColor)
                {
                    case Bubble.Color.Red:
                        renderer.sprite = redBubble;
                        speechBalloonBubble.color = Bubble.Color.Red;
                        break;
                    case Bubble.Color.Blue:
                        renderer.sprite = blueBubble;
                        speechBalloonBubble.color = Bubble.Color.Blue;
                        break;
                    case Bubble.Color.Green:
                        renderer.sprite = greenBubble;
                        speechBalloonBubble.color = Bubble.Color.Green;
                        break;
                    case Bubble.Color.Yellow:
                        renderer.sprite = yellowBubble;
                        speechBalloonBubble.color = Bubble.Color.Yellow;
                        break;
                }
            }

            speechBalloonBubles.Add(speechBalloonBubble);
        }
    }
    /// <summary>
    /// Puts the good reply sprite on the balloon and destroys the remaining request bubbles;
    /// SpawnBadSpeechBalloon does the same with the bad sprite.
    /// </summary>
    public void SpawnGoodSpeechBalloon()
    {
        var renderer = speechBalloonObject.GetComponent<SpriteRenderer>();
        if (renderer)
        {
            renderer.sprite = goodSpeechballoon;
        }
        DespawnBallonObjects();
    }
    public void SpawnBadSpeechBalloon()
    {
        var renderer = speechBalloonObject.GetComponent<SpriteRenderer>();
        if (renderer)
        {
            renderer.sprite = badSpeechballoon;
        }
        DespawnBallonObjects();
    }
    
    public void SpawnBadCustomerSpeechBalloon()
    {
        var renderer = speechBalloonObject.GetComponent<SpriteRenderer>();
        // Resets to the first sprite, so Update's next cycle moves on to index 1.
        if (renderer && badCustomerSpeechballoon.Count > 0)
        {
            currentBadSpeechIndex = 0;
            renderer.sprite = badCustomerSpeechballoon[currentBadSpeechIndex];
            
            Sequence punchSequence = DOTween.Sequence();
            punchSequence.Join(speechBalloonObject.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0f), 0.3f, 1, 0.5f));
            punchSequence.Join(speechBalloonObject.transform.DOPunchRotation(new Vector3(0f, 0f, 5f), 0.3f, 1, 0.5f));
        }
    }

    public bool ServeBubble(Bubble bubble)
    {
        if (isBad)
        {
            // For a bad customer these colors always count as served, without using up any
            // request.
            if (bubble.color is Bubble.Color.Black or Bubble.Color.Gray 
                or Bubble.Color.White)
            {
                return true;
            }
        }
        
        foreach (SpeechBalloonBubble sBubble in speechBalloonBubles)
        {
            // Takes the first unserved request of the same color; removing it from the list inside
            // foreach works only because the method returns before the loop advances.
            if (sBubble.color == bubble.color && !sBubble.isServed)
            {
                sBubble.isServed = true;
                speechBalloonBubles.Remove(sBubble);
                Destroy(sBubble.gameObject);
                return true;
            }
        }

        return false;
    }

    public void DespawnBallonObjects()
    {
        foreach (SpeechBalloonBubble sBubble in speechBalloonBubles)
        {
            // Skips entries already destroyed, which Unity's null check reports as false.
            if (sBubble)
            {
                Destroy(sBubble.gameObject);
            }
        }
    }
    
    public void Despawn()
    {
        Destroy(speechBalloonObject.gameObject);
    }
}
