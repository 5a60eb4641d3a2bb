/*
 * A UI bubble with a random sprite that the pointer can drag around. During a drag its Rigidbody2D
 * velocity is zeroed so physics does not pull it away, and it removes itself once it falls below
 * world y -200.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class LogoBubble : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField] private List<Sprite> possibleSprites;
    
    private Image imageRenderer;
    private RectTransform rectTransform;
    private Canvas canvas;
    private Rigidbody2D rb;

    private void Start()
    {
        imageRenderer = GetComponent<Image>();
        rectTransform = GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
        rb = GetComponent<Rigidbody2D>();

        if (possibleSprites != null && possibleSprites.Count > 0)
        {
            // An empty or null list keeps the Image's existing sprite.
            imageRenderer.sprite = possibleSprites[Random.Range(0, possibleSprites.Count)];
        }
        
        // The Image must accept raycasts for the drag handlers to receive events.
        imageRenderer.raycastTarget = true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        rb.linearVelocity = Vector2.zero;
    }

    public void OnDrag(PointerEventData eventData)
    {
        RectTransform parentRect = transform.parent.GetComponent<RectTransform>();

        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            parentRect,
            eventData.position,
            eventData.pressEventCamera, 
            out localPoint
        );
        
        rectTransform.anchoredPosition = localPoint;
        // Velocity built up since the last drag event is cleared, so the bubble stays under the
        // pointer.
        rb.linearVelocity = Vector2.zero;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }
    
    private void Update()
    {
        if (transform.position.y < -200f)
        {
            Destroy(gameObject);
        }
    }
}
