using UnityEngine;

/// <summary>
/// Sits at the left straw's tip and finds the cup bubble that the straw would take.
/// </summary>
public class BubbleFinder : MonoBehaviour
{
    [SerializeField] private float radius = 1f;

    public Bubble GetClosestBubble()
    {
        Bubble closest = null;
        float closestDistance = radius;
        foreach (Bubble bubble in FindObjectsByType<Bubble>(FindObjectsSortMode.None))
        {
            float distance = Vector3.Distance(bubble.transform.position, transform.position);
            if (bubble.envState == Bubble.EnvState.Cup && distance <= closestDistance)
            {
                closest = bubble;
                closestDistance = distance;
            }
        }
        return closest;
    }
}
