/*
 * Spawns copies of a UI prefab inside a container at random intervals, each placed at this
 * object's screen position with a random horizontal jitter. Start caches the RectTransform and
 * draws the first interval. Update adds frame time, spawns once the interval is reached, then
 * resets the timer and draws a new interval.
 */
using UnityEngine;

public class LogoSpawner : MonoBehaviour
{
    [SerializeField]
    private GameObject bubblePrefab;
    [SerializeField]
    private RectTransform bubbleContainer;
    
    [SerializeField]
    private float minSpawnInterval = 0.5f;
    [SerializeField]
    private float maxSpawnInterval = 1f;
    [SerializeField]
    private float xOffset = 50f; 
    
    private float currentInterval; 
    /// <summary>
    /// Starts at 1, so with the default 0.5 to 1 range the first bubble spawns on the first Update.
    /// </summary>
    private float timer = 1f; 
    private RectTransform rectTransform; 

    void Start()
    {
        if (bubbleContainer == null)
        {
            Debug.LogError("Bubble Container not assigned to LogoSpawner!");
        }
        
        rectTransform = GetComponent<RectTransform>();
        SetNewInterval();
    }

    void Update()
    {
        timer += Time.deltaTime;
        
        if (timer >= currentInterval)
        {
            GameObject newBubble = Instantiate(bubblePrefab, bubbleContainer);
            RectTransform bubbleRect = newBubble.GetComponent<RectTransform>();
            
            bubbleRect.anchorMin = new Vector2(0.5f, 0.5f);
            bubbleRect.anchorMax = new Vector2(0.5f, 0.5f);
            bubbleRect.pivot = new Vector2(0.5f, 0.5f);
            
            // The world position is copied first so anchoredPosition can then be read in the
            // container's space, and the jitter shifts it in UI units; with xOffset 50 that is up
            // to 50 to either side.
            Vector3 worldPos = rectTransform.position;
            bubbleRect.position = worldPos;
            
            Vector2 anchoredPos = bubbleRect.anchoredPosition;
            anchoredPos.x += Random.Range(-xOffset, xOffset);
            bubbleRect.anchoredPosition = anchoredPos;
            
            timer = 0f;
            SetNewInterval();
        }
    }

    private void SetNewInterval()
    {
        currentInterval = Random.Range(minSpawnInterval, maxSpawnInterval);
    }
}
