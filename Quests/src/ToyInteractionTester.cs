/*
 * Starts a toy interaction directly for testing: loads the player's cats, then after one second of
 * scaled time starts testType in roomNumber with the second cat in the collection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ToyInteractionTester : MonoBehaviour
{
    [SerializeField] private KittyItem testKittyItem;
    [SerializeField] private ToyInteractionManager.ToyInteractionTypes testType;
    [SerializeField] private string roomNumber;

    private void Start()
    {
        PlayerKitties.Instance.LoadCats();
        StartCoroutine(WaitIE());
    }

    //load the kitty async so the collection is populated
    private IEnumerator WaitIE()
    {
        yield return new WaitForSeconds(1f);
        ToyInteractionManager.Instance.StartToyInteraction(testType, roomNumber, PlayerKitties.Instance.CatCollection[1]);
    }
}
