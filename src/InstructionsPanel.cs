/*
 * Runs the in-game tutorial as an ordered list of InstructionStep panels shown one at a time.
 * ShowTasks resets every step and passes CompleteCurrentTask as each step's callback, so finishing
 * or timing out a step advances to the next one. After the last step it hides that step, sets
 * tutorialFinished and calls the stored completion action. The flag is cleared again on every
 * scene load.
 */
using System;
using System.Collections.Generic;
using VeldeFen.GolfClubWasteland;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InstructionsPanel : FadePanel
{
    public bool tutorialFinished;
    [SerializeField]
    private CanvasGroup ingameContent;
    [SerializeField]
    private List<InstructionStep> ingameSteps;
    private int currentTask;
    private int numberOfTasks;
    private Action onTasksCompleted;
    private bool isController;

    private void Start()
    {
        // Counted once here; later changes to the list are not reflected in the bounds checks.
        numberOfTasks = ingameSteps.Count;
        SceneManager.sceneLoaded += OnSceneLoaded;
        ingameContent.alpha = 0;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        tutorialFinished = false;
    }

    public void ShowTasks(Action onTasksCompleted, bool isController)
    {
        this.isController = isController;
        this.onTasksCompleted = onTasksCompleted;
        this.gameObject.SetActive(true);
        currentTask = 0;
        ingameSteps.ForEach(t =>
        {
            t.SetAlphaInstant(0);
            t.ResetTimers();
        }
        );
        ingameSteps[currentTask].ShowTask(isController, CompleteCurrentTask);

        StartCoroutine(FadeInElement(ingameContent, 0, 1, 0.5f));
    }

    public void HideTasks()
    {
        ingameSteps.ForEach(t =>
        {
            t.SetAlphaInstant(0);
        }
        );
        ingameContent.alpha = 0;
    }

    public void CompleteCurrentTask()
    {
        if (currentTask < numberOfTasks - 1)
        {
            ShowNextTask();
        }
        else
        {
            ingameSteps[currentTask].HideTask();
            tutorialFinished = true;
            // At -1, ShowNextTask's guard rejects any further advance until ShowTasks resets the
            // index to 0.
            currentTask = -1;
            onTasksCompleted?.Invoke();
        }
    }
    public void ResetCurrentTask()
    {
        // Steps the index back by one and hides the current step without showing the earlier one;
        // at index 0 or -1 it does nothing.
        if(currentTask>0)
        {
            ingameSteps[currentTask].HideTask();
            currentTask--;
        }
    }
    public GuideController.InstructionStep GetCurrentTaskID()
    {
        return ingameSteps[currentTask].GetStepID();
    }

    /// <summary>
    /// Zeroes every step's alpha and the content group before the panel's own fade, so no step
    /// stays visible through it.
    /// </summary>
    public override void FadeOutContent(Action callback)
    {
        HideTasks();

        base.FadeOutContent(callback);
    }

    private void ShowNextTask()
    {
        if (currentTask < numberOfTasks - 1 && currentTask >= 0)
        {
            ingameSteps[currentTask].HideTask();
            currentTask++;
            ingameSteps[currentTask].ShowTask(isController, CompleteCurrentTask);
        }
    }

    public void Close()
    {
        MainMenu.instance.FadeInMain();
    }
}
