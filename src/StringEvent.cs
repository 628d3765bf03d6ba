using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Basic wrapper to use <see cref="StringEvent"/> and method <see cref="CreateAssetMenuAttribute"/> in Unity without the need to extend <see cref="ScriptableObject"/> on every new event created.
/// </summary>
[CreateAssetMenu(fileName = "StringEvent", menuName = "Cyrevex/Events/StringEvent")]
public class StringEvent : ScriptableObject {

	private readonly List<StringEventListener> eventListeners = new List<StringEventListener>();	

	public void Raise(string value) {
		// Uses the same reverse, self-removal-tolerant loop as BasicEvent.Raise.
		for(int i = eventListeners.Count - 1; i >= 0; i--)
			eventListeners[i].OnEventRaised(value);
	}

	public void RegisterListener(StringEventListener listener) {
		if (!eventListeners.Contains(listener))			
			eventListeners.Add(listener);
	}

	public void UnregisterListener(StringEventListener listener) {
		if (eventListeners.Contains(listener))			
			eventListeners.Remove(listener);
	}
}
