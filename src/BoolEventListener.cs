using UnityEngine;

/// <summary>
/// Event listener Wrapper
/// </summary>
public class BoolEventListener : MonoBehaviour {

	[Tooltip("Event to register with.")]
	public BoolEvent Event;	
	[Tooltip("Response to invoke when Event is raised.")]
	public UnityBoolEvent Response;

	/// <summary>
	/// Uses the same enable-based registration as BasicEventListener.
	/// </summary>
	private void OnEnable() {
		if (Event != null)
			Event.RegisterListener(this);
	}

	private void OnDisable() {
		if (Event != null)
			Event.UnregisterListener(this);
	}

	public void OnEventRaised(bool value) {
		Response.Invoke(value);		
	}
}
