using UnityEngine;

/// <summary>
/// Easing curves that go from start to end as value goes from 0 to 1.
/// </summary>
public static class EasingFunction
{
    /// <summary>
    /// Fast at first and slowing into end. value is clamped to 0..1, so a timer that overshoots
    /// its duration still stops exactly at end.
    /// </summary>
    public static float EaseOutCubic(float start, float end, float value)
    {
        value = Mathf.Clamp01(value) - 1f;
        end -= start;
        return end * (value * value * value + 1f) + start;
    }
}
