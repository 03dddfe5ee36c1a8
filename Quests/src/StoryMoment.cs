using System;
using UnityEngine;

/// <summary>
/// One step of the story. In its group it waits for its trigger (an anytime moment for its anytime
/// trigger), then plays its dialogue and reports back when the player has read it.
/// </summary>
public class StoryMoment : MonoBehaviour
{
    [SerializeField]
    private string momentId;
    [SerializeField]
    private StoryMomentManager.MomentTriggers trigger;
    [SerializeField]
    private StoryMomentManager.AnytimeMomentTriggers anytimeTrigger;
    [SerializeField, Tooltip("The player plays freely while this moment waits for its trigger.")]
    private bool freePlay;
    [SerializeField, Tooltip("Shown over the quests while this moment waits for its trigger.")]
    private string reminderTerm;
    [SerializeField]
    private DialoguePanel.DialogueCharacters character;
    [SerializeField]
    private DialogueComponent[] dialogue;

    public string MomentId { get { return momentId; } }
    public StoryMomentManager.MomentTriggers Trigger { get { return trigger; } }
    public StoryMomentManager.AnytimeMomentTriggers AnytimeTrigger { get { return anytimeTrigger; } }
    public bool FreePlay { get { return freePlay; } }
    public string ReminderTerm { get { return reminderTerm; } }

    public virtual void Play(Action onComplete)
    {
        // With no dialogue the panel completes at once.
        PanelManager.Instance.GetPanel<DialoguePanel>().ShowDialogue(character, dialogue, () => onComplete());
    }
}
