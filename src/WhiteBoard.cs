/*
 * Shows the whiteboard when the draw menu is pushed and hides it when that menu is popped, using
 * animator triggers; other menu types are ignored.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class WhiteBoard: MonoBehaviour
{

	Animator animator;

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	public void OnPushMenu(MenuType type)
	{
		if(type == MenuType.MENU_DRAW)
		{
			animator.SetTrigger("Show");
		}
	}

    public void OnPopMenu(MenuType type)
    {
        if(type == MenuType.MENU_DRAW)
        {
            animator.SetTrigger("Hide");
        }
    }
}
