// Stand-in for LeanTween: a small tween engine. Tweens are kept in a list and advanced by Time.deltaTime each frame
// by a LeanTween component on a "~LeanTween" GameObject made on first use (kept across scene loads); each step sets
// its target (local position, CanvasGroup alpha) and the last one calls the tween's complete callback.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeanTween : MonoBehaviour
{
    static LeanTween driver;
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LTDescr Add(GameObject gameObject, UnityEngine.Object target, float time, Func<Action<float>> begin)
    {
        if (driver == null)
        {
            tweens.Clear();   // tweens of an engine that was reset
            var go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            driver = go.AddComponent<LeanTween>();
        }
        var tween = new LTDescr(gameObject, target, time, begin);
        tweens.Add(tween);
        return tween;
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, gameObject, time, () =>
        {
            Transform t = gameObject.transform;
            Vector3 from = t.localPosition;
            return r => t.localPosition = from + (to - from) * r;
        });

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time) =>
        Add(canvasGroup.gameObject, canvasGroup, time, () =>
        {
            float from = canvasGroup.alpha;
            return r => canvasGroup.alpha = from + (to - from) * r;
        });

    // Removes every tween on the object without completing it.
    public static void cancel(GameObject gameObject) => tweens.RemoveAll(t => t.gameObject == gameObject);

    void Update()
    {
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (!tweens.Contains(tween)) continue;   // cancelled by an earlier callback this frame
            if (tween.target == null) { tweens.Remove(tween); continue; }
            if (!tween.Step(Time.deltaTime)) continue;
            tweens.Remove(tween);
            tween.onComplete?.Invoke();
        }
    }
}

public class LTDescr
{
    internal readonly GameObject gameObject;
    internal readonly UnityEngine.Object target;
    readonly float time;
    readonly Func<Action<float>> begin;
    Action<float> apply;
    float passed;
    Func<float, float> ease = r => r;
    internal Action onComplete;

    internal LTDescr(GameObject gameObject, UnityEngine.Object target, float time, Func<Action<float>> begin)
    {
        this.gameObject = gameObject;
        this.target = target;
        this.time = time;
        this.begin = begin;
    }

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    public LTDescr setEaseOutBounce() { ease = EaseOutBounce; return this; }

    // The start value is read on the first step; returns true once the tween has reached its end.
    internal bool Step(float dt)
    {
        apply ??= begin();
        passed += dt;
        float ratio = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
        apply(ratio >= 1f ? 1f : ease(ratio));
        return ratio >= 1f;
    }

    static float EaseOutBounce(float r)
    {
        const float k = 7.5625f, d = 2.75f;
        if (r < 1f / d) return k * r * r;
        if (r < 2f / d) { r -= 1.5f / d; return k * r * r + 0.75f; }
        if (r < 2.5f / d) { r -= 2.25f / d; return k * r * r + 0.9375f; }
        r -= 2.625f / d;
        return k * r * r + 0.984375f;
    }
}
