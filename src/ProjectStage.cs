/*
 * Shows one construction phase as a collapsible header over a task list. Build sets up the header
 * button, replaces every task row with a new UIProjectStageTaskItem, and shows the phase name and
 * its completion ratio on the progress circle. Clicking the header flips the animator's expand
 * bool. For ten seconds afterwards, Update copies the animated fraction into the container's
 * preferred height.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ProjectStage : MonoBehaviour {

    [Header("Data")]
    public ConstructionPhase phase;
    public RectTransform taskItem;
    public UIPanel panel;
    public Plot plot;
    
    [Header("Fields")]
    public Animator animator;

    public Button headerButton;
    public Text stageNumber;
    public float stageProgress;
    public float stageDelay;
    public Text stageName;
    public GameObject headerTick;
    public UIProgressCircle progressCircle;

    public LayoutElement tasksContainer;
    public RectTransform tasksList;
    public float animationValue;
    bool _animate = false;
    public bool isClickable = true;
    public string expandedParam = "expand";

    private void OnEnable()
    {
        animator.SetBool(expandedParam, false);
    }

    public void Build()
    {
        // Old listeners are cleared first, so calling Build again does not stack extra ShowHide
        // handlers.
        headerButton.onClick.RemoveAllListeners();
        if(isClickable)
        {
            headerButton.onClick.AddListener(() => { ShowHide(); });
            headerTick.gameObject.SetActive(true);
            headerButton.interactable = true;
        }
        else
        {
            headerTick.gameObject.SetActive(false);
            headerButton.interactable = false;
        }

        int childCount = tasksList.childCount;
        // Rows are destroyed back to front. Destroy is deferred to the end of the frame, so the
        // old rows still sit in tasksList while the new ones are added.
        for (int i = childCount - 1; i >= 0; i--)
        {
            Destroy(tasksList.GetChild(i).gameObject);
        }

        int total = 0;
        int completed = 0;
        foreach(ConstructionTask task in phase.tasks)
        {
            RectTransform item = Instantiate(taskItem);
            item.SetParent(tasksList);
            item.GetComponent<RectTransform>().localScale = Vector3.one;
            UIProjectStageTaskItem script = item.GetComponent<UIProjectStageTaskItem>();
            script.task = task;
            script.panel = panel;
            script.plot = plot;
            script.Build();
            total++;
            if(task.IsCompleted)
                completed++;
        }

        stageName.text = phase.name;
        // Example: 3 of 4 tasks completed gives 0.75. A phase with no tasks gives 0, and the
        // circle is then not animated.
        stageProgress = total > 0 ? (float)completed / total : 0f;

        if(stageProgress > 0f)
        {
            progressCircle.Animate(stageProgress, stageDelay);
        }
    }

    void ShowHide()
    {
        _animate = true;
        // Restarting the coroutine means each click gets a full ten seconds of height tracking,
        // even if an earlier run was still going.
        StopCoroutine("StopAnimation");
        StartCoroutine("StopAnimation");

        if(animator.GetBool(expandedParam))
        {
            animator.SetBool(expandedParam, false);
        }
        else
        {
            animator.SetBool(expandedParam, true);
        }
    }

    void Update()
    {
        if(_animate)
        {
            // Example: animationValue 0.5 on a list 400 units tall gives a preferred height of
            // 200.
            tasksContainer.preferredHeight = animationValue * tasksList.rect.height;
        }
    }

    IEnumerator StopAnimation()
    {
        yield return new WaitForSeconds(10f);
        _animate = false;
    }
}
