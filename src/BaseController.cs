using UnityEngine;

/// <summary>
/// Joins one screen's model and view. UIManager registers one per UIID, and records in ABName and
/// AssetName the bundle path and asset name the view was loaded from.
/// </summary>
public class BaseController
{
    public string ABName;
    public string AssetName;

    protected BaseModle m_Model;
    protected BaseView m_View;

    /// <summary>
    /// Runs each time the screen opens, before the model and view are registered. The base has
    /// nothing to set up; a screen's own controller overrides this.
    /// </summary>
    public virtual void Init()
    {
    }

    public void RegisterModel(BaseModle model)
    {
        m_Model = model;
    }

    public void RegisterView(BaseView view)
    {
        m_View = view;
    }

    /// <summary>
    /// Destroys the view, so the next open loads a fresh one from the bundle. The bundle itself
    /// stays loaded in ResourcesManager.
    /// </summary>
    public virtual void UnLoad()
    {
        if (m_View != null)
        {
            Object.Destroy(m_View.gameObject);
        }
        m_View = null;
    }
}
