/*
 * Displays a message by setting its text and firing the animator's "show" trigger; the text starts
 * empty, so nothing shows before the first message.
 */
using UnityEngine;
using TMPro;
[RequireComponent(typeof(Animator))]
public class Notification : MonoBehaviour
{
    public TextMeshProUGUI notificationText;
    Animator animator;
    private void Awake() {
        notificationText.text = string.Empty;
        animator = GetComponent<Animator>();
    }

    public void ShowNotification(string content)
    {
        notificationText.text = content;
        animator.SetTrigger("show");
    }
}
