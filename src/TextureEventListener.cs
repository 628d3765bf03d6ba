using UnityEngine;

/// <summary>
/// Event listener Wrapper
/// </summary>
public class TextureEventListener : MonoBehaviour {

	[Tooltip("Event to register with.")]
	public TextureEvent Event;	
	[Tooltip("Response to invoke when Event is raised.")]
	public UnityTextureEvent Response;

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

	public void OnEventRaised(Texture2D value) {
		Response.Invoke(value);		
	}
}
