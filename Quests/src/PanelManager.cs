using System;
using System.Collections.Generic;
using UnityEngine;

// Holds the scene's panels as its children, shown or not, and tracks the ones showing; the last
// one shown is the active panel, which gets the back key.
public class PanelManager : Singleton<PanelManager>
{
    public event Action<Panel> onPanelShown;

    private readonly Dictionary<Type, Panel> panels = new Dictionary<Type, Panel>();
    private readonly List<Panel> shownPanels = new List<Panel>();

    // Copies of panels (messages, rewards) are made under this transform, beside the panels.
    public Transform ScalarParent
    {
        get
        {
            return transform;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Panel activePanel = GetActivePanel();
            if (activePanel != null)
            {
                activePanel.OnBackPressed();
            }
            else
            {
                ShowPanel(typeof(CloseAppPanel));
            }
        }
    }

    public T GetPanel<T>() where T : Panel
    {
        return (T)GetPanel(typeof(T));
    }

    // The first child of exactly that type is the registered panel; copies made later come after
    // it, and the first answer is kept.
    public Panel GetPanel(Type type)
    {
        Panel panel;
        if (!panels.TryGetValue(type, out panel) || panel == null)
        {
            panel = null;
            foreach (Panel child in GetComponentsInChildren<Panel>(true))
            {
                if (child.GetType() == type)
                {
                    panel = child;
                    break;
                }
            }
            panels[type] = panel;
        }
        return panel;
    }

    public bool IsPanelActive<T>() where T : Panel
    {
        T panel = GetPanel<T>();
        return panel != null && panel.gameObject.activeSelf;
    }

    public Panel GetActivePanel()
    {
        // Panels destroyed or switched off without Hide no longer count.
        shownPanels.RemoveAll(p => p == null || !p.gameObject.activeSelf);
        return shownPanels.Count > 0 ? shownPanels[shownPanels.Count - 1] : null;
    }

    public void ShowPanel(Type type, bool hidePrevious = true)
    {
        Panel panel = GetPanel(type);
        Panel previous = GetActivePanel();

        // The active panel is not shown again (the map's OnShow asks the HUD to show the map).
        if (panel != null && panel == previous)
        {
            return;
        }

        if (hidePrevious && previous != null && previous != panel)
        {
            previous.Hide();
        }

        if (panel != null)
        {
            panel.Show();
        }
    }

    public void ShowPanel<T>() where T : Panel
    {
        ShowPanel(typeof(T));
    }

    public void HidePanel(Type type)
    {
        Panel panel = GetPanel(type);
        if (panel != null)
        {
            panel.Hide();
        }
    }

    internal void PanelShown(Panel panel)
    {
        shownPanels.Remove(panel);
        shownPanels.Add(panel);

        if (onPanelShown != null)
        {
            onPanelShown(panel);
        }
    }

    internal void PanelHidden(Panel panel)
    {
        shownPanels.Remove(panel);
    }
}
