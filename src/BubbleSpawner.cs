using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the cup filled: spawns bubbles at random points of its area while totalBubbles is under
/// maxBubbles. StrawManager lowers totalBubbles on each pick.
/// </summary>
public class BubbleSpawner : MonoBehaviour
{
    [SerializeField] private Bubble bubblePrefab;
    [SerializeField] private Vector2 areaSize = new Vector2(4f, 2f);
    [SerializeField] private int maxBubbles = 20;
    /// <summary>
    /// One sprite per Bubble.Color, in its order.
    /// </summary>
    [SerializeField] private List<Sprite> bubbleSprites;
    public int totalBubbles;

    private void Update()
    {
        while (totalBubbles < maxBubbles)
        {
            SpawnBubble();
        }
    }

    private void SpawnBubble()
    {
        Vector3 pos = transform.position + new Vector3(
            Random.Range(-areaSize.x / 2, areaSize.x / 2),
            Random.Range(-areaSize.y / 2, areaSize.y / 2), 0);
        Bubble bubble = Instantiate(bubblePrefab, pos, Quaternion.identity);

        // The stone rate is a percent, as badCustomerRate is.
        float stoneRate = GameManager.Instance.dataLoader.gameData.GetspawnRateBubbleToStone();
        bubble.color = Random.Range(0f, 100f) < stoneRate
            ? (Bubble.Color)Random.Range((int)Bubble.Color.Black, (int)Bubble.Color.White + 1)
            : (Bubble.Color)Random.Range(0, (int)Bubble.Color.Black);
        bubble.GetComponent<SpriteRenderer>().sprite = bubbleSprites[(int)bubble.color];
        totalBubbles++;
    }
}
