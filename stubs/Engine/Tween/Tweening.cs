// Stand-in for the tween library (DG.Tweening): tweens run on the engine's frames; written from the calls in src/.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, Linear, InQuad, OutQuad, InOutQuad
    }

    public enum RotateMode
    {
        Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd
    }

    /// <summary>
    /// A running animation. Top-level tweens are advanced every frame by Time.deltaTime; a tween appended
    /// to a Sequence is advanced by the sequence instead. Once finished (or killed) it is dead.
    /// </summary>
    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal object target;
        internal float delay;
        internal float waited;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal bool started;
        internal bool killed;
        internal bool nested;
        internal bool paused;

        protected Tween()
        {
            TweenRunner.Add(this);
        }

        /// <summary>
        /// DOTween's Kill also takes an optional flag that first sends the tween to its end. This
        /// stub has no such flag: it only marks the tween dead, no onComplete runs, and the runner
        /// drops the tween on its next pass.
        /// </summary>
        public void Kill()
        {
            killed = true;
        }

        public void Pause()
        {
            paused = true;
        }

        public void Play()
        {
            paused = false;
        }

        /// <summary>Jumps to the end and runs onComplete (not for endless loops).</summary>
        public void Complete()
        {
            if (killed || loops < 0)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            JumpToEnd();
            Finish();
        }

        /// <summary>Advances by dt; returns the time left over once finished, or -1 while running.</summary>
        internal float Advance(float dt)
        {
            if (!started)
            {
                waited += dt;
                if (waited < delay)
                {
                    return -1;
                }
                dt = waited - delay;
                started = true;
                Begin();
            }
            float left = Step(dt);
            if (left >= 0)
            {
                Finish();
            }
            return left;
        }

        internal bool TargetGone()
        {
            return target is UnityEngine.Object o && o == null;
        }

        private void Finish()
        {
            killed = true;
            onComplete?.Invoke();
        }

        internal abstract void Begin();

        internal abstract float Step(float dt);

        internal abstract void JumpToEnd();
    }

    /// <summary>Moves one value from its start (read when the tween starts) to its end over the duration.</summary>
    public class Tweener : Tween
    {
        internal float duration;
        internal float elapsed;
        internal int loopsDone;
        internal Action begin;
        internal Action<float> apply;

        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            Tweener t = new Tweener { target = target, duration = duration };
            t.begin = () => start = get();
            t.apply = p => set(lerp(start, end, p));
            return t;
        }

        internal override void Begin()
        {
            begin();
        }

        internal override float Step(float dt)
        {
            elapsed += dt;
            while (true)
            {
                if (elapsed < duration)
                {
                    apply(Eval(elapsed / duration));
                    return -1;
                }
                apply(1);
                loopsDone++;
                if (loops >= 0 && loopsDone >= loops)
                {
                    return elapsed - duration;
                }
                if (duration <= 0)
                {
                    return -1;
                }
                elapsed -= duration;
            }
        }

        internal override void JumpToEnd()
        {
            apply(1);
        }

        private float Eval(float p)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return p;
                case Ease.InQuad:
                    return p * p;
                case Ease.InOutQuad:
                    return p < 0.5f ? 2 * p * p : 1 - 2 * (1 - p) * (1 - p);
                default:
                    return 1 - (1 - p) * (1 - p);
            }
        }
    }

    /// <summary>Plays its steps (tweens and intervals) one after another.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<object> steps = new List<object>();
        private int index;
        private float intervalElapsed;

        public Sequence Append(Tween t)
        {
            t.nested = true;
            steps.Add(t);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            steps.Add(interval);
            return this;
        }

        internal override void Begin()
        {
        }

        /// <summary>
        /// Loops and ease set on a Sequence have no effect here. Its steps run once, one after
        /// another, each with its own timing. DOTween instead loops a Sequence as a whole and
        /// applies its ease to the whole timeline.
        /// </summary>
        internal override float Step(float dt)
        {
            for (; index < steps.Count; index++)
            {
                if (steps[index] is Tween t)
                {
                    if (t.killed || t.TargetGone())
                    {
                        continue;
                    }
                    dt = t.Advance(dt);
                    if (dt < 0)
                    {
                        return -1;
                    }
                }
                else
                {
                    intervalElapsed += dt;
                    if (intervalElapsed < (float)steps[index])
                    {
                        return -1;
                    }
                    dt = intervalElapsed - (float)steps[index];
                    intervalElapsed = 0;
                }
            }
            return dt;
        }

        internal override void JumpToEnd()
        {
            for (; index < steps.Count; index++)
            {
                if (steps[index] is Tween t && !t.TargetGone())
                {
                    t.Complete();
                }
            }
        }
    }

    /// <summary>Advances every live top-level tween once a frame, on the engine's Ticked event.</summary>
    internal static class TweenRunner
    {
        private static readonly List<Tween> live = new List<Tween>();

        internal static void Add(Tween t)
        {
            // Hooked again on every add, so an engine reset that drops the event's handlers does not stop tweens.
            EngineLoop.Ticked -= Tick;
            EngineLoop.Ticked += Tick;
            live.Add(t);
        }

        internal static List<Tween> Live()
        {
            live.RemoveAll(t => t.killed || t.nested);
            return live;
        }

        private static void Tick()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in Live().ToArray())
            {
                if (t.killed || t.nested || t.paused)
                {
                    continue;
                }
                if (t.TargetGone())
                {
                    t.killed = true;
                    continue;
                }
                try
                {
                    t.Advance(dt);
                }
                catch (Exception e)
                {
                    t.killed = true;
                    Debug.LogException(e);
                }
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Tweener.Make(null, () => getter(), v => setter(v), endValue, duration, Lerp.Color);
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Make(null, () => getter(), v => setter(v), endValue, duration, Lerp.Float);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>-1 repeats without end (restarting from the start value).</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            // Only restart looping exists here. DOTween's SetLoops also takes an optional loop
            // type (such as Yoyo or Incremental), which this stub does not accept.
            t.loops = loops;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }
    }

    internal static class Lerp
    {
        internal static float Float(float a, float b, float p)
        {
            return a + (b - a) * p;
        }

        internal static Color Color(Color a, Color b, float p)
        {
            return new Color(Float(a.r, b.r, p), Float(a.g, b.g, p), Float(a.b, b.b, p), Float(a.a, b.a, p));
        }

        internal static Vector3 Vector3(Vector3 a, Vector3 b, float p)
        {
            return new Vector3(Float(a.x, b.x, p), Float(a.y, b.y, p), Float(a.z, b.z, p));
        }

        internal static Vector2 Vector2(Vector2 a, Vector2 b, float p)
        {
            return new Vector2(Float(a.x, b.x, p), Float(a.y, b.y, p));
        }

        /// <summary>Euler angles along the shorter way round on each axis.</summary>
        internal static Vector3 Angles(Vector3 a, Vector3 b, float p)
        {
            return new Vector3(a.x + Delta(a.x, b.x) * p, a.y + Delta(a.y, b.y) * p, a.z + Delta(a.z, b.z) * p);
        }

        private static float Delta(float from, float to)
        {
            float d = (to - from) % 360;
            if (d > 180)
            {
                d -= 360;
            }
            else if (d < -180)
            {
                d += 360;
            }
            return d;
        }

        /// <summary>Adds numJumps arcs of height power on y over the way.</summary>
        internal static Func<Vector3, Vector3, float, Vector3> Jump(float power, int numJumps, bool snapping)
        {
            return (a, b, p) =>
            {
                Vector3 v = Vector3(a, b, p);
                v.y += power * (float)Math.Abs(Math.Sin(Math.PI * numJumps * p));
                return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
            };
        }
    }

    /// <summary>The DO… shortcuts src/ calls; each tween's target is the object it was called on.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweener.Make(target, () => target.alpha, v => target.alpha = v, endValue, duration, Lerp.Float);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Tweener.Make(target, () => target.color.a, v => target.color = WithAlpha(target.color, v), endValue, duration, Lerp.Float);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Tweener.Make(target, () => target.color.a, v => target.color = WithAlpha(target.color, v), endValue, duration, Lerp.Float);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Tweener.Make(target, () => target.color, v => target.color = v, endValue, duration, Lerp.Color);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return Tweener.Make(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration, Lerp.Float);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Make(target, () => target.position, v => target.position = v, endValue, duration, Lerp.Vector3);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Tweener.Make(target, () => target.position.x, v => target.position = new Vector3(v, target.position.y, target.position.z), endValue, duration, Lerp.Float);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Tweener.Make(target, () => target.localPosition.y, v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, duration, Lerp.Float);
        }

        /// <summary>
        /// The mode argument is ignored. Each axis always takes the shorter way round, as DOTween's
        /// Fast mode does. DOTween's FastBeyond360 and axis-add modes would turn past 360° or add
        /// to the current rotation; here an end of (0,0,720) from (0,0,0) gives no turn at all.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tweener.Make(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, Lerp.Angles);
        }

        /// <summary>
        /// The mode argument is ignored here as well. Every mode behaves as DOTween's Fast does.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tweener.Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, Lerp.Angles);
        }

        /// <summary>
        /// DOTween returns a Sequence for this call; here it is a single Tweener. Its y rises by
        /// jumpPower times the absolute sine of pi times numJumps times progress above the straight
        /// path. For example, with numJumps 2 at progress 0.25 the sine is 1, so the full power is
        /// added.
        /// </summary>
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return Tweener.Make(target, () => target.position, v => target.position = v, endValue, duration, Lerp.Jump(jumpPower, numJumps, snapping));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Tweener.Make(target, () => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), endValue, duration, Lerp.Float);
        }

        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration)
        {
            return Tweener.Make(target, () => target.anchoredPosition3D, v => target.anchoredPosition3D = v, endValue, duration, Lerp.Vector3);
        }

        /// <summary>
        /// DOTween also returns a Sequence for this call; here it is a single Tweener. The jump is
        /// computed on a Vector3 whose z stays 0 and is dropped when the position is written back.
        /// </summary>
        public static Tweener DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 end = new Vector3(endValue.x, endValue.y, 0);
            return Tweener.Make(target, () => new Vector3(target.anchoredPosition.x, target.anchoredPosition.y, 0), v => target.anchoredPosition = new Vector2(v.x, v.y), end, duration, Lerp.Jump(jumpPower, numJumps, snapping));
        }

        /// <summary>Completes every live tween whose target is this object (runs their callbacks).</summary>
        public static int DOComplete(this Component target)
        {
            int n = 0;
            foreach (Tween t in TweenRunner.Live().ToArray())
            {
                if (ReferenceEquals(t.target, target) && !t.killed)
                {
                    t.Complete();
                    n++;
                }
            }
            return n;
        }

        /// <summary>Kills every live tween whose target is this object.</summary>
        public static int DOKill(this Component target)
        {
            // DOTween's DOKill takes an optional flag that completes the tweens first. This one
            // only kills them, so their onComplete callbacks never run.
            int n = 0;
            foreach (Tween t in TweenRunner.Live())
            {
                if (ReferenceEquals(t.target, target))
                {
                    t.Kill();
                    n++;
                }
            }
            return n;
        }

        private static Color WithAlpha(Color c, float a)
        {
            return new Color(c.r, c.g, c.b, a);
        }
    }
}
