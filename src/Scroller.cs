/*
 * Scrolls a RawImage's texture by (_x, _y) UV units per real second, even when Time.timeScale is
 * 0.
 */
using UnityEngine;
using UnityEngine.UI;


public class Scroller: MonoBehaviour
{
    [SerializeField] RawImage _img;
    [SerializeField] float _x, _y;
    void Update()
    {
        _img.uvRect = new Rect(_img.uvRect.position + new Vector2(_x, _y) * Time.unscaledDeltaTime, _img.uvRect.size);
    }
}
