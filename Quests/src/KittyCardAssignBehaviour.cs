using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives the selected card to the selected cat when the card panel's Animate state is left: one
/// copy is spent for one XP, which the level bar adds to the cat's XP and level. A card that is not
/// owned, or that the cat's trait does not fit, is not given and assigning ends. While assigning
/// all, the next owned card that fits the cat follows.
/// </summary>
public class KittyCardAssignBehaviour : StateMachineBehaviour
{
    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        InventoryCatCollectionPanel panel = animator.GetComponentInParent<InventoryCatCollectionPanel>();
        if (!Fits(panel))
        {
            EndAssigning(panel);
            return;
        }
        KittyCard card = panel.SelectedKittyCard.Value;

        panel.LevelProgress.Animate(panel.SelectedKitty.levelXP, 1, delegate
        {
            // Assigning all goes on unless a level-up has opened its panel over the cat: the next
            // owned card is selected while this one still counts, then this one is spent, then the
            // selection moves on, once round the owned cards at most, past those that do not fit.
            bool next = panel.AssigningAll && !Singleton<PanelManager>.Instance.IsPanelActive<CatLevelUpPanel>();
            if (next)
            {
                panel.OnAssignCard();
            }
            Singleton<KittyCardManager>.Instance.UseCard(card);

            if (next)
            {
                int left = Singleton<KittyCardManager>.Instance.GetCardList(KittyCardManager.KittyCardSort.None, KittyCard.Owned).Count;
                while (!Fits(panel) && left-- > 0)
                {
                    panel.OnAssignCard();
                }
            }

            if (next && Fits(panel))
            {
                animator.SetTrigger("Animate");
            }
            else
            {
                EndAssigning(panel);
            }
        });
    }

    // The selected card is owned and the selected cat is one that the card lists.
    private static bool Fits(InventoryCatCollectionPanel panel)
    {
        KittyCard? card = panel.SelectedKittyCard;
        return card != null && KittyCard.Owned(card.Value)
            && Singleton<KittyCardManager>.Instance.FilteredList(card.Value, new List<CustomKittyAttributes> { panel.SelectedKitty }).Count > 0;
    }

    private static void EndAssigning(InventoryCatCollectionPanel panel)
    {
        panel.AssigningAll = false;
        panel.AssignAllButton.gameObject.SetActive(true);
    }
}
