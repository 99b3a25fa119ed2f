/*
 * Keeps one controller, model and view per UIID and switches the visible screen among them.
 * Controllers and models are registered in Awake. A view is loaded through ResourcesManager from a
 * path and asset name the first time it opens, instantiated under this object's transform and then
 * cached. Opening a screen can close the current one and push its id onto a stack, and BackView
 * pops that stack to restore earlier screens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UIManager : SingletonMono<UIManager>
{
    private Transform rootTr;

    private Dictionary<UIID, BaseController> controllerDic = new Dictionary<UIID, BaseController>();
    private Dictionary<UIID, BaseModle> modelDic = new Dictionary<UIID, BaseModle>();
    private Dictionary<UIID, BaseView> viewDic = new Dictionary<UIID, BaseView>();

    /// <summary>
    /// Id of the screen on display; it is reset to None when BackView finds the stack empty.
    /// </summary>
    private UIID curOpenViewID = UIID.None;

    /// <summary>
    /// Holds the ids of closed screens that CloseView pushed with isEnterStack set; BackView pops
    /// the most recent one first.
    /// </summary>
    private Stack<UIID> uiCloseStackIds = new Stack<UIID>();
    protected override void Awake()
    {
        base.Awake();
        // Registration runs in Awake, so the controller and model dictionaries are filled before
        // any open request.
        Init();
    }
    private void Start()
    {
        
    }

    public void Init()
    {
        rootTr = transform;
        RegisterController();
        RegisterModel();
    }

    public void LoadCommonUIAsync(string path,string name,Action<object> callBack)
    {
    }
    
    /// <summary>
    /// 异步加载UI
    /// </summary>
    /// <param name="id"></param>
    /// <param name="path"></param>
    /// <param name="callBack"></param>
    public void OpenViewAsync(UIID id,string path,string viewName, Action<BaseController>callBack, bool isCloseCurView = true)
    {
        // Reopening the same id keeps it on display. When curOpenViewID is None, CloseView finds
        // no view and returns.
        if (isCloseCurView && id != curOpenViewID)
        {
            CloseView(curOpenViewID,true);
        }
        
        BaseController controller = null;
        
        BaseModle model = null;
        // The controller and the model must both be registered. If either is missing, an error is
        // logged and nothing is loaded. Both get Init on every open.
        if (controllerDic.TryGetValue(id,out controller))
        {
            controller.Init();
        }
        else
        {
            Debug.LogError(id+"Controller 出错了，没有被找到，请确定是否被注册过");
            return;
        }
        
        if (modelDic.TryGetValue(id,out model))
        {
            model.Init();
        }
        else
        {
            Debug.LogError(id+"Model 出错了，没有被找到，请确定是否被注册过");
            return;
        }
        
        BaseView view = null;
        
        if (viewDic.TryGetValue(id,out view))
        {
            // A cached view is reused only when IsVaild passes. The callback runs before OpenView,
            // so the caller can set up the controller first.
            if (view.IsVaild()
                && controller!=null
                && model !=null)
            {
                  
                    controller.RegisterModel(model);
                    controller.RegisterView(view);
                    // 记录View的路径！！！
                    controller.ABName = path;
                    controller.AssetName = viewName;
                    callBack?.Invoke(controller);
                    curOpenViewID = id;
                    view.OpenView();
                
                
            }
        }
        else
        {
            // On a first open the asset is loaded and instantiated under rootTr. The order is:
            // wire up the model and view, run the callback, then Init and OpenView.
            ResourcesManager.I.Load(path, viewName, (obj) =>
            {
                GameObject assetGo = obj as GameObject;
                assetGo = Instantiate(assetGo, rootTr);
                view = assetGo.GetComponent<BaseView>();
                
                if (controller!=null
                    && model!=null)
                {
                    
                    controller.RegisterModel(model);
                    controller.RegisterView(view);
                    // 记录View的路径！！！
                    controller.ABName = path;
                    controller.AssetName = viewName;
                    callBack?.Invoke(controller);
                    
                        view.Init();
                        curOpenViewID = id;
                        view.OpenView();
                    
                    
                }
                
                
                
                // Caching the view means later opens of this id take the reuse branch instead of
                // loading again.
                viewDic[id] = view;
                
                assetGo.SetActive(true);
            },AssetType.GameObjct,true,false,false);
        }
    }

    /// <summary>
    /// 同步关闭View
    /// </summary>
    /// <param name="id"></param>
    /// <param name="isEnterStack"></param>
    /// <param name="isFalseActive"></param>
    public void CloseView(UIID id,bool isEnterStack = true,bool isFalseActive= false)
    {
        BaseView view = null;
        viewDic.TryGetValue(id, out view);
        
        if (view == null)
            return;

        // BackView passes false here so that the screen being left is not pushed back onto the
        // stack.
        if (isEnterStack)
        {
            uiCloseStackIds.Push(id);
        }
        
        view.CloseView(isFalseActive,true);
    }
    
    /// <summary>
    /// 返回上一个界面
    /// </summary>
    public void BackView()
    {
      CloseView(curOpenViewID,false);
      if (uiCloseStackIds.Count>0)
      {
          // Ids whose view is gone are skipped by recursing, until a live view is found or the
          // stack is empty.
          UIID viewid = uiCloseStackIds.Pop();

          BaseView view = null;
          if (viewDic.TryGetValue(viewid,out view))
          {
              if (view!= null)
              {
                  view.RecoverfromClose();
                  
                  curOpenViewID = viewid;
                  
              }
              else
              {
                  BackView();
              }
          }
          else
          {
              BackView();
          }
      }
      else
      {
          curOpenViewID = UIID.None;
      }
    }
    /// <summary>
    /// 包括移除MVC
    /// </summary>
    /// <param name="id"></param>
    public void UnloadView(UIID id)
    {
        // The view is removed before the controller lookup, so the next open reloads the asset
        // even if the controller is missing.
        viewDic.Remove(id);
        
        BaseController controller = null;
        controllerDic.TryGetValue(id,out controller);
        if (controller == null)
        {
            Debug.LogError( id + " 没有被发现！！！");
            return;
        }
        
        controller.UnLoad();
    }

    private void OnGUI()
    {
        
    }
    /// <summary>
    /// 使用Map映射，注册完就不用维护了！
    /// </summary>
    void RegisterController()
    {
        // EditorUI is the only id registered here; opening any other id logs an error and stops.
        controllerDic[UIID.EditorUI] = new BaseController();
    }
    void RegisterModel()
    {
        modelDic[UIID.EditorUI] = new BaseModle();
        
    }
    //使用前提条件，需要提前注册
    private void InitMVC()
    {
        // Calls Init on every registered controller and model.
        foreach (var item in controllerDic)
        {
            item.Value.Init();
        }

        foreach (var item in modelDic)
        {
            item.Value.Init();
        }
    }
}
