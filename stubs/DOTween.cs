// Stand-in for DOTween (DG.Tweening): tweens advance every frame from a hidden "[DOTween]" object,
// as the real library does. Only the shortcuts the scripts call: DOMoveX/Y, DOKill, Text.DOFade,
// DOVirtual.Float, SetEase, OnComplete, DOTween.Init and KillAll.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, OutQuad }

    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal Action<float> apply;
        internal TweenCallback onComplete;
        internal bool killed;

        internal void Advance(float dt)
        {
            elapsed += dt;
            float t = duration <= 0f ? 1f : Math.Min(elapsed / duration, 1f);
            apply(ease == Ease.Linear ? t : t * (2f - t));
            if (t >= 1f) Complete();
        }

        internal void Complete()
        {
            if (killed) return;
            apply(1f);
            killed = true;
            DOTween.tweens.Remove(this);
            if (onComplete != null) onComplete();
        }

        internal void Kill() { killed = true; DOTween.tweens.Remove(this); }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static GameObject runner;

        public static void Init()
        {
            if (runner != null) return;
            runner = new GameObject("[DOTween]");
            runner.AddComponent<DOTweenComponent>();
            UnityEngine.Object.DontDestroyOnLoad(runner);
        }

        public static int KillAll(bool complete = false)
        {
            List<Tween> all = tweens.ToList();
            foreach (Tween t in all) { if (complete) t.Complete(); else t.Kill(); }
            return all.Count;
        }

        internal static Tweener Add(object target, float duration, Action<float> apply)
        {
            Init();
            Tweener t = new Tweener { target = target, duration = duration, apply = apply };
            tweens.Add(t);
            return t;
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in tweens.ToList())
            {
                if (t.killed) continue;
                // Safe mode: a tween whose target was destroyed is killed.
                if (t.target is UnityEngine.Object o && o == null) { t.Kill(); continue; }
                t.Advance(dt);
            }
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Update(Time.deltaTime); }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return DOTween.Add(null, duration, t => onVirtualUpdate(from + (to - from) * t));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            // The start x is read here, when the tween is made, while DOTween reads it when the
            // tween starts, on its first update, so a move made in between is tweened from this
            // older value; DOMoveY and DOFade below do the same.
            float start = target.position.x;
            return DOTween.Add(target, duration, t => target.position = new Vector3(start + (endValue - start) * t, target.position.y, target.position.z));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            float start = target.position.y;
            return DOTween.Add(target, duration, t => target.position = new Vector3(target.position.x, start + (endValue - start) * t, target.position.z));
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            float start = target.color.a;
            return DOTween.Add(target, duration, t => { Color c = target.color; c.a = start + (endValue - start) * t; target.color = c; });
        }

        /// <summary>Kills the tweens of this target; with complete they first jump to their end.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            List<Tween> own = DOTween.tweens.Where(t => t.target == (object)target).ToList();
            foreach (Tween t in own) { if (complete) t.Complete(); else t.Kill(); }
            return own.Count;
        }
    }
}
