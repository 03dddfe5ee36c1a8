/*
 * Drives an animated reminder label. Setting text shows it. Changing the text while it is shown
 * animates the old text out and the new text in. Empty text plays an exit and clears the quest
 * popup's reminder flag. The swap coroutine runs on HouseController, not on this component, so it
 * is kept in swapRoutine and stopped through StopSwap; StopAllCoroutines here does not reach it.
 * Showing, currentText and swapText are shared between the public calls and that coroutine.
 */
using TorvaRa;
using System.Collections;
using TMPro;
using UnityEngine;

public class StoryMomentReminder : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI reminderText;
    [SerializeField] private GameObject tick;
    [SerializeField] private Animator animator;
    private bool showing = false;
    private Coroutine swapRoutine;
    private string swapText;
    private string currentText = string.Empty; 

    public bool Showing
    {
        get
        {
            return showing;
        }
        set
        {
            MKLog.Log("StoryMomentReminder::Showing = " + value, "cyan");
            showing = value;
        }
    }

    public void SetReminderText(string text, bool showNow = true)
    {
        // Pending swaps and queued triggers are cleared first, so a stale Exit or Enter cannot
        // fire after the new state is set.
        StopAllCoroutines();
        StopSwap();
        ResetAllTriggers();

        if (string.IsNullOrEmpty(text))
        {
            // Exit is triggered only when some text was showing; from a blank state IdleOff is set
            // instead.
            bool hadText = !string.IsNullOrEmpty(currentText);
            currentText = string.Empty;

            if (hadText)
            {
                animator.SetTrigger("Exit"); 
            }
            else
            {
                animator.SetTrigger("IdleOff");
            }
            this.Showing = false;

            // When the text is blank, the goal has been fulfilled
            QuestPopupPanel panel = Singleton<PanelManager>.Instance.GetPanel<QuestPopupPanel>();
            if (panel != null)
            {
                panel.ClearReminderFlag();
            }
        }
        else if (Showing && text != currentText)
        {
            // The swap runs on the house controller, so it is tracked and cancelled through StopSwap.
            swapText = text;
            swapRoutine = HouseController.Instance.StartCoroutine(SwapText(text));
        }
        else
        {
            // Reached when the label is hidden or when the same text is set again. The tick is
            // cleared, and Enter plays only if showNow is true.
            reminderText.text = text;
            currentText = text;
            SetTick(false);

            if (showNow)
            {
                Show();
            }
        }
    }

    private void StopSwap()
    {
        if (swapRoutine != null && HouseController.Instance != null)
        {
            HouseController.Instance.StopCoroutine(swapRoutine);
        }
        // Cleared even when HouseController is gone, so the field never points at a routine that
        // can no longer be stopped.
        swapRoutine = null;
    }

    private void ResetAllTriggers()
    {
        animator.ResetTrigger("Exit");
        animator.ResetTrigger("Enter");
        animator.ResetTrigger("IdleOff");
    }

    public void SetTick(bool ticked)
    {
        tick.SetActive(ticked);
    }

    private IEnumerator SwapText(string newText)
    {
        Showing = false;
        animator.SetTrigger("Exit");
        // Gives the exit 0.3 seconds before the text is replaced and Enter is triggered.
        yield return new WaitForSeconds(0.3f);

        SetTick(false);
        reminderText.text = newText;
        currentText = newText;

        animator.ResetTrigger("Exit");
        animator.SetTrigger("Enter");
        Showing = true;
        // Cleared on completion, so a later Hide does not treat this swap as cut short.
        swapRoutine = null;
    }

    public void Hide()
    {
        // A swap cut short here still leaves its text for the next Show.
        if (swapRoutine != null)
        {
            SetTick(false);
            reminderText.text = currentText = swapText;
        }
        StopSwap();
        ResetAllTriggers();
        animator.SetTrigger("Exit");
        Showing = false;
    }

    public void Show()
    {
        StopAllCoroutines();
        ResetAllTriggers();
        animator.SetTrigger("Enter");
        Showing = true;
    }
}
