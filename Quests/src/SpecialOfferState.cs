/*
 * On entry it asks the house to check up to three offers: the tipple offer, the current event
 * offer and the kola offer. Each check needs its panel flag set and no action being processed.
 * Execute then waits until no SpecialCatPanel is active and moves to ExplorationState.
 */
using UnityEngine;

public class SpecialOfferState : State
{
    public SpecialOfferState()
    {
    }

    /// <summary>
    /// The kola offer counts as active if it was shown before. Otherwise it needs a target date
    /// later than DateTime.MinValue and at least the configured number of hours passed since that
    /// date. Saving an active result lets later calls skip the time test.
    /// </summary>
    bool CanShowKola()
    {
        bool isActive = DataController.Instance.HasShownSpecialCatTippleOffer;
        System.TimeSpan timeSpan = System.DateTime.Now - DataController.Instance.SpecialCatTippleOfferTargetDate;
        if (!isActive)
        {
            isActive = timeSpan.TotalHours >= PlayerDataManager.Instance.IAP.SpecialTippleOfferDuration && DataController.Instance.SpecialCatTippleOfferTargetDate > System.DateTime.MinValue;
        }
        if (isActive)
        {
            DataController.Instance.HasShownSpecialCatTippleOffer.Value = true;
        }
        return house.ShowSpecialKolaDealPanel && isActive;
    }

    public override void Enter()
    {
        if (house.ShowSpecialDealPanel && !house.IsProcessingAction)
        {
            house.CheckSpecialCatTippleOffer();
        }
        if (house.ShowEventDealPanel)
        {
            SpecialEvent specialEvent = SpecialEventManager.Instance.GetCurrentEvent();
            // The event offer needs a current event that has started and whose offer item has not
            // been bought.
            if (specialEvent != null && specialEvent.IsStarted() && !TorvaRa.MKIAPManager.HasPurchasedItem(specialEvent.SpecialOfferIAP.friendlyID) && !house.IsProcessingAction)
            {
                house.CheckEventCatOffer();
            }
        }
        if (CanShowKola() && !house.IsProcessingAction)
        {
            house.CheckSpecialCatKolaOffer();
        }
    }

    public override void Execute()
    {
        // If no offer panel opened, this exits on the first tick.
        if (PanelManager.Instance.GetActivePanel() as SpecialCatPanel == null && house.StateMachine.IsState(typeof(SpecialOfferState)))
        {
            Exit();
        }
    }

    public override void Exit()
    {
        house.StateMachine.ChangeState(new ExplorationState());
    }
}
