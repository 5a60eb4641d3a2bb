using DG.Tweening;
using UnityEngine;

/// <summary>
/// A tea bubble or a stone in the cup. The straws move it along and fire it at customers.
/// </summary>
public class Bubble : MonoBehaviour
{
    /// <summary>
    /// The first four are the tea colours that customers ask for; the stones follow.
    /// </summary>
    public enum Color
    {
        Red,
        Yellow,
        Blue,
        Green,
        Black,
        Gray,
        White,
    }

    public enum EnvState
    {
        Cup,
        Straw,
        Air,
    }

    public Color color;
    public EnvState envState = EnvState.Cup;
    public bool isServed = false;
    [SerializeField] private float moveDuration = 0.2f;

    public void Move(Vector2 localPos)
    {
        transform.DOKill();
        transform.DOLocalMove(localPos, moveDuration);
    }

    public void MoveImmediately(Vector2 localPos)
    {
        transform.DOKill();
        transform.localPosition = localPos;
    }

    public void AddForce(Vector3 force)
    {
        transform.DOKill();
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        rb.bodyType = RigidbodyType2D.Dynamic;
        rb.AddForce(force);
    }
}
