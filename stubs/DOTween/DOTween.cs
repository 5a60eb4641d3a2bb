// Small working replacement of DOTween (DG.Tweening): tweens really move transform values over scaled time; written from how src/ calls it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InOutSine, OutCubic, InBack, OutBack }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal Ease ease = Ease.OutQuad; internal LoopType loopType; internal int loops = 1;
        internal TweenCallback onComplete; internal Tween parent;
        internal bool active = true, paused, started, completed;
        internal float elapsed, lastT = -1;

        internal abstract float Dur { get; }
        // Infinite loops count as one loop (only used inside sequences).
        internal float Full => Dur * (loops < 0 ? 1 : loops);
        internal virtual bool Dead => target is not null && target == null;
        internal virtual void Startup() { }
        internal abstract void Render(int loop, bool back, float p);
        internal virtual void Deactivate() => active = false;

        public bool IsActive() => active;
        public void Pause() => paused = true;
        public void Play() => paused = false;
        public void Kill() { if (active) Deactivate(); }

        internal void Update(float dt)
        {
            if (!active || paused || parent != null) return;
            if (Dead) { Deactivate(); return; }
            elapsed += dt;
            bool done = Dur <= 0 || loops >= 0 && elapsed >= Full;
            Goto(done ? Full : elapsed);
            if (done && active) { Deactivate(); Finish(); }
        }

        void Finish() { if (!completed) { completed = true; onComplete?.Invoke(); } }

        // Puts the tween at time t (0..all loops), capturing start values on first call.
        internal void Goto(float t)
        {
            if (!active || Dead || t == lastT) return;
            lastT = t;
            if (!started) { started = true; Startup(); }
            float d = Dur; int loop = 0; float lt = 1;
            if ((loops >= 0 || parent != null) && t >= Full) loop = Math.Max(loops - 1, 0);
            else if (d > 0) { float q = t / d; loop = (int)q; lt = q - loop; }
            bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
            Render(loop, back, Ev(ease, back ? 1 - lt : lt));
            if (parent != null && t >= Full) Finish();
        }

        internal static float Ev(Ease e, float p)
        {
            if (p <= 0 || p >= 1) return p <= 0 ? 0 : 1;
            const float c1 = 1.70158f, c3 = c1 + 1;
            float q = p - 1;
            return e switch
            {
                Ease.InQuad => p * p,
                Ease.OutQuad => 1 - q * q,
                Ease.InOutQuad => p < 0.5f ? 2 * p * p : 1 - 2 * q * q,
                Ease.InOutSine => -(Mathf.Cos(Mathf.PI * p) - 1) / 2,
                Ease.OutCubic => 1 + q * q * q,
                Ease.InBack => c3 * p * p * p - c1 * p * p,
                Ease.OutBack => 1 + c3 * q * q * q + c1 * q * q,
                _ => p,
            };
        }
    }

    public class Tweener : Tween
    {
        readonly float dur; readonly Action start; readonly Action<float> apply;

        internal Tweener(UnityEngine.Object tg, float d, Action s, Action<float> a) { target = tg; dur = d; start = s; apply = a; DOTween.Add(this); }

        internal override float Dur => dur;
        internal override void Startup() => start?.Invoke();
        internal override void Render(int loop, bool back, float p) => apply?.Invoke(p);
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween t, TweenCallback cb)> items = new();
        float tail, lastStart, pos; int prevLoop; bool prevBack;

        internal Sequence() { ease = Ease.Linear; DOTween.Add(this); }

        internal override float Dur { get { float d = tail; foreach (var i in items) d = Math.Max(d, i.at + (i.t?.Full ?? 0)); return d; } }

        // A sequence whose tweens all lost their targets stops too.
        internal override bool Dead { get { foreach (var i in items) if (i.t == null || !i.t.Dead) return false; return items.Count > 0; } }

        Sequence Add(float at, Tween t) { if (t != null) { t.parent = this; lastStart = at; items.Add((at, t, null)); } return this; }

        public Sequence Append(Tween t) => Add(Dur, t);
        public Sequence Join(Tween t) => Add(lastStart, t);
        public Sequence AppendInterval(float interval) { tail = Dur + interval; return this; }
        public Sequence InsertCallback(float atTime, TweenCallback callback) { items.Add((atTime, null, callback)); return this; }

        internal override void Deactivate() { base.Deactivate(); foreach (var i in items) i.t?.Deactivate(); }

        internal override void Render(int loop, bool back, float p)
        {
            float d = Dur;
            if (loop != prevLoop)
            {
                // Finish the old loop at its end (or its start when a parent yoyo runs time backward).
                bool fwd = loop > prevLoop;
                Move(pos, fwd != prevBack ? d : 0);
                pos = fwd == back ? d : 0; prevLoop = loop; prevBack = back;
            }
            Move(pos, p * d);
            pos = p * d;
        }

        // Moves the timeline from a to b: renders children overlapping that span, fires crossed callbacks.
        void Move(float a, float b)
        {
            float lo = Math.Min(a, b), hi = Math.Max(a, b);
            var arr = items.ToArray();
            if (b < a) Array.Reverse(arr); // backward: undo later items first
            foreach (var i in arr)
            {
                if (!active) return;
                if (i.cb != null) { if (a < b ? (i.at > a || i.at == 0 && a == 0) && i.at <= b : a > b && i.at >= b && i.at < a) i.cb(); }
                else if (i.at <= hi && i.at + i.t.Full >= lo) i.t.Goto(Math.Clamp(b - i.at, 0, i.t.Full));
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> all = new();

        internal static void Add(Tween t) => all.Add(t);

        public static Sequence Sequence() => new DG.Tweening.Sequence();

        public static int KillAll() { int n = Kill(null, true); all.Clear(); return n; }

        internal static int Kill(UnityEngine.Object target, bool any = false)
        {
            int n = 0;
            foreach (var t in all.ToArray()) if (t.active && t.parent == null && (any || ReferenceEquals(t.target, target))) { t.Kill(); n++; }
            return n;
        }

        // Called by the engine stand-in once per frame after all Updates, with scaled deltaTime.
        internal static void Step(float dt)
        {
            foreach (var t in all.ToArray()) t.Update(dt);
            all.RemoveAll(t => !t.active || t.parent != null);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback) => new Tweener(null, delay, null, null) { onComplete = callback };
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        // The tween dies with the linked GameObject.
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween { t.target = gameObject; return t; }
    }

    public static class ShortcutExtensions
    {
        // Property k: 0 position, 1 localPosition, 2 localScale, 3 local euler rotation.
        static Vector3 Get(Transform t, int k) => k == 0 ? t.position : k == 1 ? t.localPosition : k == 2 ? t.localScale : t.localEulerAngles;
        static void Set(Transform t, int k, Vector3 v) { if (k == 0) t.position = v; else if (k == 1) t.localPosition = v; else if (k == 2) t.localScale = v; else t.localRotation = Quaternion.Euler(v); }

        // Lerps the masked axes (1=x, 2=y, 4=z), leaving the other axes as they are now.
        static Tweener V(Transform t, float d, int k, Vector3 end, int mask = 7)
        {
            Vector3 s = default;
            return new Tweener(t, d, () => s = Get(t, k), p =>
            {
                Vector3 v = Vector3.LerpUnclamped(s, end, p), c = Get(t, k);
                Set(t, k, new Vector3((mask & 1) != 0 ? v.x : c.x, (mask & 2) != 0 ? v.y : c.y, (mask & 4) != 0 ? v.z : c.z));
            });
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) => V(t, duration, 0, endValue);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) => V(t, duration, 1, endValue);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) => V(t, duration, 1, new Vector3(endValue, 0, 0), 1);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) => V(t, duration, 1, new Vector3(0, endValue, 0), 2);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => V(t, duration, 2, endValue);
        public static Tweener DOScaleY(this Transform t, float endValue, float duration) => V(t, duration, 2, new Vector3(0, endValue, 0), 2);
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) => Rot(t, duration, false, endValue, RotateMode.Fast);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => Rot(t, duration, true, endValue, mode);

        static float Wrap(float a) { a %= 360f; return a > 180 ? a - 360 : a <= -180 ? a + 360 : a; }

        // Fast: shortest way per axis. FastBeyond360: straight from the (wrapped) start angles to the given ones.
        static Tweener Rot(Transform t, float d, bool local, Vector3 to, RotateMode mode)
        {
            Vector3 s = default, e = default;
            return new Tweener(t, d, () =>
            {
                s = local ? t.localEulerAngles : t.eulerAngles;
                s = new Vector3(Wrap(s.x), Wrap(s.y), Wrap(s.z));
                e = mode == RotateMode.FastBeyond360 ? to : s + new Vector3(Wrap(to.x - s.x), Wrap(to.y - s.y), Wrap(to.z - s.z));
            }, p =>
            {
                var q = Quaternion.Euler(Vector3.LerpUnclamped(s, e, p));
                if (local) t.localRotation = q; else t.rotation = q;
            });
        }

        static float Rnd(float a) => UnityEngine.Random.Range(-a, a);

        // Random offsets (vibrato per second), decaying if fadeOut; ends at the start. randomness, snapping unused.
        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector3 s = default; Vector3[] o = null;
            return new Tweener(t, duration, () =>
            {
                s = t.localPosition;
                o = new Vector3[Math.Max(2, (int)(vibrato * duration)) + 1];
                for (int i = 1; i < o.Length - 1; i++) o[i] = new Vector3(Rnd(strength.x), Rnd(strength.y), Rnd(strength.z));
            }, p =>
            {
                float f = p * (o.Length - 1);
                int i = Math.Min((int)f, o.Length - 2);
                t.localPosition = s + Vector3.LerpUnclamped(o[i], o[i + 1], f - i) * (fadeOut ? 1 - p : 1);
            }) { ease = Ease.Linear };
        }

        // Decaying sine: vibrato full swings, the backward half scaled by elasticity; ends at the start.
        static Tweener Punch(Transform t, float d, int k, Vector3 punch, int vibrato, float elasticity)
        {
            Vector3 s = default;
            return new Tweener(t, d, () => s = Get(t, k), p =>
            {
                float w = p >= 1 ? 0 : Mathf.Sin(p * Mathf.PI * 2 * Math.Max(vibrato, 1));
                Set(t, k, s + punch * ((w < 0 ? w * elasticity : w) * (1 - p)));
            }) { ease = Ease.Linear };
        }

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) => Punch(t, duration, 2, punch, vibrato, elasticity);
        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) => Punch(t, duration, 3, punch, vibrato, elasticity);

        public static int DOKill(this Transform t) => DOTween.Kill(t);
    }
}
