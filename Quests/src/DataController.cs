/*
 * Keeps one persisted value per setting, each made from its own "DataController_" key and a
 * default. Dates default to DateTime.MinValue, which the code reads as "never set". The
 * constructor publishes itself as Instance before building the values, then starts the
 * daily-reward clock on first launch. The offer checks combine a shown flag with a countdown
 * target date.
 */
using System;

// The saved dates and flags of the daily rewards, offers, lucky spin, tree rewards and ads.
// HouseController builds it in Awake; each value is a preference of its own.
public class DataController
{
    /// <summary>
    /// Set by the constructor, so it points at the most recently built controller and stays null
    /// until one is built.
    /// </summary>
    public static DataController Instance { get; private set; }

    /// <summary>
    /// A fresh install starts at day 0.
    /// </summary>
    public ObservablePrefInt DailyRewardCurrentDay { get; private set; }
    public ObservablePrefDateTime DailyRewardLastCheckDate { get; private set; }
    // The cat reveal opened by the daily rewards, so other screens can close it.
    public UnlockSpecialPanel DailyRewardsCatUnlockSpecialPanel { get; set; }

    /// <summary>
    /// These dates start at DateTime.MinValue, meaning no check or countdown has happened yet.
    /// </summary>
    public ObservablePrefDateTime SpecialOfferPanelLastCheckDate { get; private set; }
    public ObservablePrefDateTime SpecialEventOfferPanelLastCheckDate { get; private set; }
    public ObservablePrefDateTime SpecialDealOfferTargetDate { get; private set; }
    public ObservablePrefDateTime SpecialCatTippleOfferTargetDate { get; private set; }
    public ObservablePrefBool HasShownSpecialCatTippleOffer { get; private set; }
    public ObservablePrefDateTime SpecialCatKolaOfferTargetDate { get; private set; }
    public ObservablePrefBool HasShownSpecialCatKolaOffer { get; private set; }
    /// <summary>
    /// The level at which the Kola offer was last seen; 0 until it has been seen.
    /// </summary>
    public ObservablePrefInt LastLevelSpecialCatKolaOfferSeen { get; private set; }

    public ObservablePrefDateTime LuckySpinLastCheckDate { get; private set; }

    /// <summary>
    /// Public fields rather than properties, so callers can replace them, though each is built here
    /// with its own key.
    /// </summary>
    public ObservablePrefDateTime lastTreeTrewardsCollectedDate;
    public ObservablePrefDateTime lastWatchAdHudDate;
    public ObservablePrefDateTime lastWatchAdMapDate;
    public ObservablePrefDateTime lastWatchSlidingDrawerAdDate;
    public ObservablePrefDateTime lastWatchTreatsPanelAdDate;

    /// <summary>
    /// Built from a key prefix rather than a full key, with false as the default for its entries.
    /// </summary>
    public ObservablePrefDictionary<ObservablePrefBool, bool> locationsVisited;

    public DataController()
    {
        // Assigned before the values below are made, so Instance already points at this object
        // while they are built.
        Instance = this;

        DailyRewardCurrentDay = new ObservablePrefInt("DataController_DailyRewardCurrentDay", 0);
        // The first launch reads MinValue here, and the check below replaces it with now.
        DailyRewardLastCheckDate = new ObservablePrefDateTime("DataController_DailyRewardLastCheckDate", DateTime.MinValue);
        // The first launch starts the daily-reward clock, so the first reward comes a day later.
        if (DailyRewardLastCheckDate.Value == DateTime.MinValue)
        {
            DailyRewardLastCheckDate.Value = DateTime.Now;
        }

        SpecialOfferPanelLastCheckDate = new ObservablePrefDateTime("DataController_SpecialOfferPanelLastCheckDate", DateTime.MinValue);
        SpecialEventOfferPanelLastCheckDate = new ObservablePrefDateTime("DataController_SpecialEventOfferPanelLastCheckDate", DateTime.MinValue);
        SpecialDealOfferTargetDate = new ObservablePrefDateTime("DataController_SpecialDealOfferTargetDate", DateTime.MinValue);
        SpecialCatTippleOfferTargetDate = new ObservablePrefDateTime("DataController_SpecialCatTippleOfferTargetDate", DateTime.MinValue);
        HasShownSpecialCatTippleOffer = new ObservablePrefBool("DataController_HasShownSpecialCatTippleOffer", false);
        SpecialCatKolaOfferTargetDate = new ObservablePrefDateTime("DataController_SpecialCatKolaOfferTargetDate", DateTime.MinValue);
        HasShownSpecialCatKolaOffer = new ObservablePrefBool("DataController_HasShownSpecialCatKolaOffer", false);
        LastLevelSpecialCatKolaOfferSeen = new ObservablePrefInt("DataController_LastLevelSpecialCatKolaOfferSeen", 0);

        LuckySpinLastCheckDate = new ObservablePrefDateTime("DataController_LuckySpinLastCheckDate", DateTime.MinValue);

        lastTreeTrewardsCollectedDate = new ObservablePrefDateTime("DataController_LastTreeRewardsCollectedDate", DateTime.MinValue);
        lastWatchAdHudDate = new ObservablePrefDateTime("DataController_LastWatchAdHudDate", DateTime.MinValue);
        lastWatchAdMapDate = new ObservablePrefDateTime("DataController_LastWatchAdMapDate", DateTime.MinValue);
        lastWatchSlidingDrawerAdDate = new ObservablePrefDateTime("DataController_LastWatchSlidingDrawerAdDate", DateTime.MinValue);
        lastWatchTreatsPanelAdDate = new ObservablePrefDateTime("DataController_LastWatchTreatsPanelAdDate", DateTime.MinValue);

        locationsVisited = new ObservablePrefDictionary<ObservablePrefBool, bool>("DataController_LocationVisited_", false);
    }

    // An offer can show until it has been marked shown or its countdown has run out; an offer
    // whose countdown has not started yet can show.
    public bool CanShowTippleOffer()
    {
        // Tipple and Kola each pair their own flag with their own target date.
        return CanShowOffer(HasShownSpecialCatTippleOffer.Value, SpecialCatTippleOfferTargetDate.Value);
    }

    public bool CanShowKolaOffer()
    {
        return CanShowOffer(HasShownSpecialCatKolaOffer.Value, SpecialCatKolaOfferTargetDate.Value);
    }

    private static bool CanShowOffer(bool shown, DateTime targetDate)
    {
        // Shown true gives false whatever the date. With shown false, a MinValue target (countdown
        // not started) or one an hour from now gives true, and a target already passed gives
        // false.
        return !shown && (targetDate == DateTime.MinValue || targetDate > DateTime.Now);
    }
}
