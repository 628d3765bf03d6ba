/*
 * On enable, shows the plain save button and hides the save-plus variant.
 */
using CyreVex.SDK;
using UnityEngine;

public class SaveButtonOffer: MonoBehaviour {
    public GameObject objSave;
	public GameObject objSavePlus;
    private void OnEnable()
    {
        objSavePlus.SetActive(false);
        objSave.SetActive(true);
    }
}
