/*
 * On enable, counts down from ExtraSeconds once a second, firing "Tick" at each step, and raises
 * ResultEvent with true after passing zero. Any touch resets the count.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;



[RequireComponent(typeof(Animator))]
public class Ticker : MonoBehaviour
{

	public BoolEvent ResultEvent;

	TextMeshProUGUI Timer;

	private Animator animator;

	private Coroutine mainCoroutine;

	private int currentTicker;

	private void Awake()
	{
		animator = GetComponent<Animator>();
		Timer = GetComponent<TextMeshProUGUI>();
	}

	private void OnEnable()
	{
		currentTicker = GameSettings.ExtraSeconds;

		mainCoroutine = StartCoroutine(AutoCountDown());
	}

	private void OnDisable()
	{
		StopCoroutine(mainCoroutine);
	}

    public void OnCountDownHaptic(){
        HapticFeedback.Generate(UIFeedbackType.ImpactLight);
    }

	private IEnumerator AutoCountDown()
	{
		var wait1Second = new WaitForSeconds(1f);
		// Zero is included, so ExtraSeconds 3 shows 3, 2, 1 and 0, and raises about four seconds
		// later if the screen is not touched.
		while (currentTicker >= 0)
		{
			if (Timer != null)
			{
				Timer.text = currentTicker.ToString();
			}

			animator.SetTrigger("Tick");
			yield return wait1Second;
			currentTicker--;
		}
		ResultEvent.Raise(true);
	}

	private void Update()
	{
		// A held touch resets the count every frame, so time runs out only while the screen is
		// untouched.
		if(InputWrapper.IsTouchOnScreen(0))
		{
			currentTicker = GameSettings.ExtraSeconds;
		}
	}
}
