using UnityEngine;

/// <summary>
/// Gives the selected card to the selected cat when the card panel's Animate state is left: one
/// copy is spent for one XP, which the level bar adds to the cat's XP and level. While assigning
/// all, the next owned card follows.
/// </summary>
public class KittyCardAssignBehaviour : StateMachineBehaviour
{
    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        InventoryCatCollectionPanel panel = animator.GetComponentInParent<InventoryCatCollectionPanel>();
        KittyCard card = panel.SelectedKittyCard.Value;
        if (!KittyCard.Owned(card))
        {
            EndAssigning(panel);
            return;
        }

        panel.LevelProgress.Animate(panel.SelectedKitty.levelXP, 1, delegate
        {
            // Assigning all goes on unless a level-up has opened its panel over the cat: the next
            // owned card is selected while this one still counts, then this one is spent.
            bool next = panel.AssigningAll && !Singleton<PanelManager>.Instance.IsPanelActive<CatLevelUpPanel>();
            if (next)
            {
                panel.OnAssignCard();
            }
            Singleton<KittyCardManager>.Instance.UseCard(card);

            if (next && Singleton<KittyCardManager>.Instance.PlayerHasCards)
            {
                animator.SetTrigger("Animate");
            }
            else
            {
                EndAssigning(panel);
            }
        });
    }

    private static void EndAssigning(InventoryCatCollectionPanel panel)
    {
        panel.AssigningAll = false;
        panel.AssignAllButton.gameObject.SetActive(true);
    }
}
