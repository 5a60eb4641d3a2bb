// Plain stand-in of what Unity draws and plays: sprites, renderers, UI graphics, sliders, buttons,
// audio and pointer events. Nothing is drawn or heard: each holds its state, and audio prints what
// would sound and at which volume.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = new(1, 1);
        public string sortingLayerName = "Default";
    }

    public class Canvas : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public void Play() => Host.Out.WriteLine($"audio: {name} plays {clip?.name}{(loop ? " (loop)" : "")} at volume {volume:0.##}");
        public void PlayOneShot(AudioClip c) => Host.Out.WriteLine($"audio: {name} plays {c?.name} once at volume {volume:0.##}");
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> calls = new();
        public void AddListener(Action a) => calls.Add(a);
        public void Invoke() { foreach (var a in calls.ToArray()) a(); }
    }

    public class UnityEvent<T>
    {
        readonly List<Action<T>> calls = new();
        public void AddListener(Action<T> a) => calls.Add(a);
        public void Invoke(T v) { foreach (var a in calls.ToArray()) a(v); }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
        public bool raycastTarget = true;
    }

    public class RawImage : Behaviour
    {
        public Rect uvRect = new(0, 0, 1, 1);
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new();
    }

    public class Slider : Behaviour
    {
        public float minValue, maxValue = 1;
        float _value;
        public UnityEvent<float> onValueChanged = new();
        public float value
        {
            get => _value;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public Camera pressEventCamera;
    }

    public interface IPointerMoveHandler { void OnPointerMove(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}

// src/ names these two namespaces in using lines and uses nothing of them.
namespace UnityEngine.Rendering { internal class Empty { } }
namespace UnityEngine.Networking { internal class Empty { } }
