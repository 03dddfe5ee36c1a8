/*
 * Base for toy scenes: Configure moves the main camera to the serialized camera pose, and
 * InteractionComplete hands control back to the manager, which loads Home.
 */
using TorvaRa;
using UnityEngine;

public abstract class ToyInteraction : MonoBehaviour
{
    protected bool configured;
    [SerializeField] private Transform cameraPos;

    public virtual void Configure(CustomKittyAttributes attributes)
    {
        Camera.main.transform.position = cameraPos.transform.position;
        Camera.main.transform.rotation = cameraPos.transform.rotation;
    }

    protected void InteractionComplete()
    {
        ToyInteractionManager.Instance.CompleteToyInteraction();
    }
}
