using System;
using System.Collections;
using UnityEngine;

// Base of every screen under the PanelManager. Show activates the object and plays the "Show"
// trigger; Hide plays "Hide", and HideComplete deactivates the object once the hide has played
// (PanelHideListener calls it from the animator).
public class Panel : MonoBehaviour
{
    public enum PanelShowType
    {
        Default,
        Normal,
        Modal
    }

    // A modal panel is drawn on top of every other panel when it shows.
    [SerializeField]
    protected PanelShowType panelShowType;

    protected Animator panelAnimator;

    private bool hiding;
    private Action hideAction;

    protected virtual void Awake()
    {
        panelAnimator = GetComponent<Animator>();
    }

    public void Show()
    {
        hiding = false;
        gameObject.SetActive(true);

        if (panelShowType == PanelShowType.Modal)
        {
            transform.SetAsLastSibling();
        }

        if (panelAnimator != null)
        {
            panelAnimator.SetTrigger("Show");
        }

        // Registered before OnShow, so an OnShow that hides straight away leaves no active panel.
        PanelManager manager = PanelManager.Instance;
        if (manager != null)
        {
            manager.PanelShown(this);
        }

        OnShow();
    }

    public virtual void Hide()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        hiding = true;

        PanelManager manager = PanelManager.Instance;
        if (manager != null)
        {
            manager.PanelHidden(this);
        }

        if (panelAnimator != null)
        {
            panelAnimator.SetTrigger("Hide");
        }

        // The hide animation has no length here, so the hide completes on the next frame, once
        // its caller is done. A Show before then, or an OnHide that shows the panel again,
        // cancels it.
        StartCoroutine(CompleteHide());
    }

    private IEnumerator CompleteHide()
    {
        yield return null;
        if (hiding)
        {
            OnHide();
            HideComplete();
        }
    }

    public virtual void HideComplete()
    {
        if (!hiding || this == null)
        {
            return;
        }

        hiding = false;
        gameObject.SetActive(false);

        if (hideAction != null)
        {
            Action action = hideAction;
            hideAction = null;
            action();
        }
    }

    public void HideThenDo(Action action)
    {
        if (!gameObject.activeSelf)
        {
            action();
            return;
        }

        hideAction = action;
        Hide();
    }

    public virtual void OnBackPressed()
    {
        Hide();
    }

    protected virtual void OnShow()
    {
    }

    protected virtual void OnHide()
    {
    }
}
