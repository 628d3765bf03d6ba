/*
 * Runs a two-step first-level tutorial. StartAt positions the step counter, and OnStartNextStep,
 * which is called for example when the draw menu gains focus, advances it by spawning that step's
 * prefab under this object and running its action. Reaching step 1 stores BASIC_TUTORIAL, and
 * Awake disables the tutorial whenever that key exists.
 */
using CyreVex;
using CyreVex.SDK;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
    public RoundInfo roundInfo;
    public GameObject[] TutorialPrefabs;
    public BasicEvent[] StartTutorialEvent;
    public bool disableTutorial = true;
    public static Tutorial Instance;
    private readonly System.Action[] TutorialActions = new System.Action[2]
    {
        () => { },
        () => { OfflineData.SetBool(SaveString.BASIC_TUTORIAL, true); }
    };

    public const int BASIC_STEP = -1;
    public const int RIDDLE_STEP = 6;

    private const int MAX_STEPS = 2;
    private int currentStep = 0;

    public void Awake()
    {
        Instance = this;
        disableTutorial = OfflineData.ContainsKey(SaveString.BASIC_TUTORIAL);
    }

    public void StartAt(int step)
    {
        if (disableTutorial)
        {
            currentStep = MAX_STEPS;
            return;
        }

        if (roundInfo.CurrentLevel == 0)
        {
            // Starting at -1 means the next OnStartNextStep lands on step 0.
            currentStep = BASIC_STEP;
        }
        else
        {
            // MAX_STEPS marks the tutorial as finished, so later advances do nothing.
            currentStep = MAX_STEPS;
        }
    }

    public void MoveBackward()
    {
        // Stepping back lets the next advance replay the current step.
        currentStep--;
    }

    public void OnStartNextStep()
    {
        if (++currentStep >= MAX_STEPS) return;
        if (TutorialPrefabs[currentStep] != null)
        {
            var obj = GameObject.Instantiate(TutorialPrefabs[currentStep]);
            obj.transform.SetParent(transform, false);
        }

        TutorialActions[currentStep].Invoke();
    }

    public void OnMenuFocus(MenuType type)
    {
        if (type == MenuType.MENU_DRAW)
        {
            OnStartNextStep();
        }
    }
}
