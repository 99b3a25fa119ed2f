using UnityEngine;
using BestHTTP;
using BestHTTP.SocketIO;
using XLua;
using BestHTTP.SocketIO.Events;

/// <summary>
/// Wraps one socket.io manager; Init must run before any event or send method, which use _mgr
/// directly.
/// </summary>
public class WebSocketMgr : SingletonMono<WebSocketMgr>
{
    SocketManager _mgr;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 连接
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public SocketManager Init(string url)
    {
        // Only the first URL is used; later calls return the existing manager whatever URL is
        // passed.
        if (_mgr == null)
        {
            _mgr = new SocketManager(new System.Uri(url));
        }
        return _mgr;
    }

    /// <summary>
    /// 创建响应
    /// </summary>
    /// <param name="eventName"></param>
    /// <param name="callback"></param>
    public void AddOnceEvent(string eventName, System.Action<Socket, Packet, object[]> callback)
    {
        // Once handlers are dropped after their first call; On handlers stay registered.
        _mgr.Socket.Once(eventName, new SocketIOCallback((socket, packet, objs) => callback(socket, packet, objs)));
    }

    public void AddOnEvent(string eventName, System.Action<Socket, Packet, object[]> callback)
    {
        _mgr.Socket.On(eventName, new SocketIOCallback((socket, packet, objs) => callback(socket, packet, objs)));
    }

    /// <summary>
    /// 请求
    /// </summary>
    /// <param name="eventName"></param>
    /// <param name="objs"></param>
    public void Send(string eventName, params object[] objs)
    {
        _mgr.Socket.Emit(eventName, objs);
    }

    public void XluaSend(string eventName, LuaTable table)
    {
        // The Lua table is converted to a dictionary so it is emitted as one object.
        _mgr.Socket.Emit(eventName, Util.LuatableToDic(table));
    }

    /// <summary>
    /// 关闭链接
    /// </summary>
    public void Close()
    {
        if (_mgr != null)
        {
            _mgr.Close();
        }
    }

    /// <summary>
    /// 退出游戏时关闭链接
    /// </summary>
    private void OnApplicationQuit()
    {
        // Runs on quit so the connection does not outlive play.
        Close();
    }
}
