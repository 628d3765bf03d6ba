using UnityEngine;

/// <summary>
/// Event listener Wrapper
/// </summary>
public class PointsInfoListener : MonoBehaviour {

	[Tooltip("Event to register with.")]
	public PointsInfoEvent Event;	
	[Tooltip("Response to invoke when Event is raised.")]
	public UnityPointsInfo Response;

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

	public void OnEventRaised(PointsInfo value) {
		Response.Invoke(value);		
	}
}
