// The local notifications the game schedules; the value is the id the notification is scheduled
// and cancelled with, and the name picks its text (Notifications/<name>/Text).
public enum NotificationID
{
    KittyVisit,
    DayOne,
    DayTwo,
    DayThree,
    DayFour,
    DayFive,
    DaySix,
    DaySeven,
    DayEight,
    DayThirty
}
