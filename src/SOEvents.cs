using System.Collections.Generic;
using CyreVex;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Basic wrapper to use <see cref="BasicEvent"/> and method <see cref="CreateAssetMenuAttribute"/> in Unity without the need to extend <see cref="ScriptableObject"/> on every new event created.
/// </summary>
[CreateAssetMenu(fileName = "BasicEvent", menuName = "Cyrevex/Events/BasicEvent")]
public class BasicEvent : ScriptableObject {

	/// <summary>
	/// Each listener appears once, and Raise calls them in reverse order of registration.
	/// </summary>
	private readonly List<BasicEventListener> eventListeners = new List<BasicEventListener>();	

	public void Raise() {
		// Iterating backwards lets a listener unregister itself during its response without
		// skipping the others. Listeners added during a raise are first called on the next one.
		for(int i = eventListeners.Count - 1; i >= 0; i--)
			eventListeners[i].OnEventRaised();
	}

	public void RegisterListener(BasicEventListener listener) {
		// Duplicates are ignored, so enabling a listener twice still gives one call per Raise.
		if (!eventListeners.Contains(listener))			
			eventListeners.Add(listener);
	}

	public void UnregisterListener(BasicEventListener listener) {
		// Removing a listener that isn't registered does nothing.
		if (eventListeners.Contains(listener))			
			eventListeners.Remove(listener);
	}
}

// Unity-Specific

/// <summary>
/// Event listener Wrapper
/// </summary>
public class BasicEventListener : MonoBehaviour {

	[Tooltip("Event to register with.")]
	public BasicEvent Event;	
	[Tooltip("Response to invoke when Event is raised.")]
	public UnityEvent Response;

	/// <summary>
	/// Registration follows the enabled state, so a disabled listener gets no calls, and a null
	/// Event leaves it unregistered.
	/// </summary>
	private void OnEnable() {
		if (Event != null)
			Event.RegisterListener(this);
	}

	private void OnDisable() {
		if (Event != null)
			Event.UnregisterListener(this);
	}

	public void OnEventRaised() {
		Response.Invoke();		
	}
}


/// <summary>
/// Basic wrapper to use <see cref="BoolEvent"/> and method <see cref="CreateAssetMenuAttribute"/> in Unity without the need to extend <see cref="ScriptableObject"/> on every new event created.
/// </summary>
[CreateAssetMenu(fileName = "BoolEvent", menuName = "Cyrevex/Events/BoolEvent")]
public class BoolEvent : ScriptableObject {

    private readonly List<BoolEventListener> eventListeners = new List<BoolEventListener>();	

    public void Raise(bool value) {
        // Uses the same reverse, self-removal-tolerant loop as BasicEvent.Raise.
        for(int i = eventListeners.Count - 1; i >= 0; i--)
            eventListeners[i].OnEventRaised(value);
    }

    public void RegisterListener(BoolEventListener listener) {
        if (!eventListeners.Contains(listener))			
            eventListeners.Add(listener);
    }

    public void UnregisterListener(BoolEventListener listener) {
        if (eventListeners.Contains(listener))			
            eventListeners.Remove(listener);
    }
}

// Unity-Specific

/// <summary>
/// Event listener Wrapper
/// </summary>
public class BoolEventDispatcher : MonoBehaviour {
    /// <summary>
    /// If this is left null, OnTriggerEvent does nothing.
    /// </summary>
    public BoolEvent RaiseEvent;

    public void OnTriggerEvent(bool value) {
        if (RaiseEvent != null)
            RaiseEvent.Raise(value);
    }

}

/// <summary>
/// A concrete subclass, since Unity serializes and shows only non-generic UnityEvent types in the
/// inspector.
/// </summary>
[System.Serializable]
public class UnityBoolEvent : UnityEvent<bool> { }


/// <summary>
/// Basic wrapper to use <see cref="MenuTypeEvent"/> and method <see cref="CreateAssetMenuAttribute"/> in Unity without the need to extend <see cref="ScriptableObject"/> on every new event created.
/// </summary>
[CreateAssetMenu(fileName = "MenuTypeEvent", menuName = "Cyrevex/Events/MenuTypeEvent")]
public class MenuTypeEvent : ScriptableObject {

	private readonly List<MenuTypeEventListener> eventListeners = new List<MenuTypeEventListener>();	

	public void Raise(MenuType value) {
		for(int i = eventListeners.Count - 1; i >= 0; i--)
			eventListeners[i].OnEventRaised(value);
	}

	public void RegisterListener(MenuTypeEventListener listener) {
		if (!eventListeners.Contains(listener))			
			eventListeners.Add(listener);
	}

	public void UnregisterListener(MenuTypeEventListener listener) {
		if (eventListeners.Contains(listener))			
			eventListeners.Remove(listener);
	}
}

[System.Serializable]
public class UnityMenuTypeEvent : UnityEvent<MenuType> { }

/// <summary>
/// Event listener Wrapper
/// </summary>
public class MenuTypeEventListener : MonoBehaviour {

	[Tooltip("Event to register with.")]
	public MenuTypeEvent Event;	
	[Tooltip("Response to invoke when Event is raised.")]
	public UnityMenuTypeEvent Response;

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

	public void OnEventRaised(MenuType value) {
		Response.Invoke(value);		
	}
}

/// <summary>
/// Basic wrapper to use <see cref="PointsInfoEvent"/> and method <see cref="CreateAssetMenuAttribute"/> in Unity without the need to extend <see cref="ScriptableObject"/> on every new event created.
/// </summary>
[CreateAssetMenu(fileName = "PointsInfoEvent", menuName = "Cyrevex/Events/PointsInfoEvent")]
public class PointsInfoEvent : ScriptableObject {

    private readonly List<PointsInfoListener> eventListeners = new List<PointsInfoListener>();	

    public void Raise(PointsInfo value) {
        for(int i = eventListeners.Count - 1; i >= 0; i--)
            eventListeners[i].OnEventRaised(value);
    }

    public void RegisterListener(PointsInfoListener listener) {
        if (!eventListeners.Contains(listener))			
            eventListeners.Add(listener);
    }

    public void UnregisterListener(PointsInfoListener listener) {
        if (eventListeners.Contains(listener))			
            eventListeners.Remove(listener);
    }
}

[System.Serializable]
public class UnityPointsInfo : UnityEvent<PointsInfo> { }


/// <summary>
/// Basic wrapper to use <see cref="RectEvent"/> and method <see cref="CreateAssetMenuAttribute"/> in Unity without the need to extend <see cref="ScriptableObject"/> on every new event created.
/// </summary>
[CreateAssetMenu(fileName = "RectEvent", menuName = "Cyrevex/Events/RectEvent")]
public class RectEvent : ScriptableObject {

    private readonly List<RectEventListener> eventListeners = new List<RectEventListener>();	

    public void Raise(Rect value) {
        for(int i = eventListeners.Count - 1; i >= 0; i--)
            eventListeners[i].OnEventRaised(value);
    }

    public void RegisterListener(RectEventListener listener) {
        if (!eventListeners.Contains(listener))			
            eventListeners.Add(listener);
    }

    public void UnregisterListener(RectEventListener listener) {
        if (eventListeners.Contains(listener))			
            eventListeners.Remove(listener);
    }
}

[System.Serializable]
public class UnityRectEvent : UnityEvent<Rect> { }
/// <summary>
/// Basic wrapper to use <see cref="StringArrayEvent"/> and method <see cref="CreateAssetMenuAttribute"/> in Unity without the need to extend <see cref="ScriptableObject"/> on every new event created.
/// </summary>
[CreateAssetMenu(fileName = "StringArrayEvent", menuName = "Cyrevex/Events/StringArrayEvent")]
public class StringArrayEvent : ScriptableObject {

    private readonly List<StringArrayEventListener> eventListeners = new List<StringArrayEventListener>();	

    public void Raise(string[] value) {
        // The same array instance goes to every listener, so a change one listener makes to it is
        // seen by the ones called after it.
        for(int i = eventListeners.Count - 1; i >= 0; i--)
            eventListeners[i].OnEventRaised(value);
    }

    public void RegisterListener(StringArrayEventListener listener) {
        if (!eventListeners.Contains(listener))			
            eventListeners.Add(listener);
    }

    public void UnregisterListener(StringArrayEventListener listener) {
        if (eventListeners.Contains(listener))			
            eventListeners.Remove(listener);
    }
}

[System.Serializable]
public class UnityStringArrayEvent : UnityEvent<string[]> { }

[System.Serializable]
public class UnityStringEvent : UnityEvent<string> { }

/// <summary>
/// Event listener Wrapper
/// </summary>
public class StringEventListener : MonoBehaviour {

	[Tooltip("Event to register with.")]
	public StringEvent Event;	
	[Tooltip("Response to invoke when Event is raised.")]
	public UnityStringEvent Response;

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

	public void OnEventRaised(string value) {
		Response.Invoke(value);		
	}
}


/// <summary>
/// Basic wrapper to use <see cref="TextureEvent"/> and method <see cref="CreateAssetMenuAttribute"/> in Unity without the need to extend <see cref="ScriptableObject"/> on every new event created.
/// </summary>
[CreateAssetMenu(fileName = "TextureEvent", menuName = "Cyrevex/Events/TextureEvent")]
public class TextureEvent : ScriptableObject {

    private readonly List<TextureEventListener> eventListeners = new List<TextureEventListener>();	

    public void Raise(Texture2D value) {
        // Every listener receives the same texture object.
        for(int i = eventListeners.Count - 1; i >= 0; i--)
            eventListeners[i].OnEventRaised(value);
    }

    public void RegisterListener(TextureEventListener listener) {
        if (!eventListeners.Contains(listener))			
            eventListeners.Add(listener);
    }

    public void UnregisterListener(TextureEventListener listener) {
        if (eventListeners.Contains(listener))			
            eventListeners.Remove(listener);
    }
}

[System.Serializable]
public class UnityTextureEvent : UnityEvent<Texture2D> { }
