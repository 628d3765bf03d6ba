using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// HapticFeedback utility.
/// </summary>
public class HapticFeedback {
    /// <param name="type">Type.</param>
    public static void Generate(UIFeedbackType type) {
    }
}
