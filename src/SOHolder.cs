/*
 * Holds one shared RoundInfo and several event assets as fields of a single component, so other
 * scripts can raise or read them from one place.
 */
using UnityEngine;
using UnityEngine.UI;
using CyreVex;
using CyreVex.Utilities;

public class SOHolder : SingletonPersistent<SOHolder> {

	public RoundInfo roundInfo = default;
	public MenuTypeEvent MenuFocus = default;
	public StringEvent CinematicEvent = default;
	public BasicEvent SwitchCamera = default;
	public BasicEvent SkipCinematic = default;	
	public BasicEvent EndAnimationSequencesEvent = default;
	public BasicEvent EndEntranceAnimationEvent = default;
}
