/*
 * Base state driven by StateMachine: enter and resume show the guiMain object, suspend and exit
 * hide it, and subclasses override these hooks to add their own behavior.
 */
using UnityEngine;
namespace CyreVex
{
    [System.Serializable]
    public class IState : MonoBehaviour
    {
        public GameObject guiMain;
        public virtual void onSuspend()
        {
            guiMain.SetActive(false);
        }
        public virtual void onResume()
        {
            guiMain.SetActive(true);
        }
        public virtual void onEnter()
        {
            guiMain.SetActive(true);
        }
        public virtual void onExit()
        {
            guiMain.SetActive(false);
        }

    }
}
