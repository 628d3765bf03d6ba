/*
 * Shows each message it receives by setting the text and firing the animator's "Show" trigger.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class UIMessageNotify : MonoBehaviour {
    public TextMeshProUGUI content;

    private Animator animator;

    private void Awake() {
        animator = GetComponent<Animator>();
    }

    public void OnMessageNotify(string message) {
        content.text = message;
        animator.SetTrigger("Show");
    }
}
