/*
 * Shows the local and remote saved-data summaries side by side and reports the player's pick
 * through a stored conflict callback. HandleConflict fills both summary cards, shows the panel and
 * moves it to the front. A tap on either card opens a confirmation message. Confirming Local calls
 * the callback and hides the panel. Confirming Remote hands the callback to RemoteDataReplace and
 * leaves the panel open.
 */
using TorvaRa.Networking.UserData;
using UnityEngine;

public class ConflictResolverPanel : Panel
{
    [SerializeField]
    private DataSummaryDisplay dataDisplay;

    private DataSummaryDisplay remoteDisplay;
    private MKUserData.ConflictResolutionCallback resolveCallback;

    public void HandleConflict(MKUserDataCollection localData, MKUserDataCollection remoteData, MKUserData.ConflictResolutionCallback callback)
    {
        // With no display assigned, nothing is shown and the callback is not stored.
        if (dataDisplay != null)
        {
            if (remoteDisplay == null)
            {
                // Cloned from the serialized card under the same parent on the first conflict
                // only, so later conflicts reuse the same remote card.
                remoteDisplay = Instantiate<DataSummaryDisplay>(dataDisplay, dataDisplay.transform.parent);
            }

            resolveCallback = callback;

            dataDisplay.Display(true, localData, () => {
                HandleResolution(ConflictResolutionType.Local);
            });
            remoteDisplay.Display(false, remoteData, () => {
                HandleResolution(ConflictResolutionType.Remote);
            });

            Show();

            transform.SetAsLastSibling();
        }
    }

    private void HandleResolution(ConflictResolutionType type)
    {
        MessagePanel panel = MessagePanel.ShowMessage(MessagePanel.MessageType.AreYouSure, type == ConflictResolutionType.Local ? "MKNet/UserData/ResolveLocal" : "MKNet/UserData/ResolveRemote");

        panel.SetMessageDelegate(() => {
            if (type == ConflictResolutionType.Local)
            {
                resolveCallback(ConflictResolutionType.Local);
                Hide();
            }
            else
            {
                RemoteDataReplace.ResolveWithRemoteData(resolveCallback);
            }
        }, null);
    }
}
