/*
 * Checks WebSocketMgr against a local socket.io node server that StandIn starts and kills. The
 * server echoes what is sent and can broadcast. Results are gathered by handlers and polled with
 * StandIn.Until, which also steps the engine.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using BestHTTP.SocketIO;
using XLua;
using Xunit;

public class SocketTests : SceneTest
{
    /// <summary>
    /// Records the first argument of each event the handler receives.
    /// </summary>
    static Action<Socket, Packet, object[]> Into(List<object> got) => (s, p, args) => got.Add(args[0]);

    [Fact]
    public void SendReachesTheServerAndItsAnswerReachesTheHandlerUntilQuitClosesTheLink()
    {
        using (var server = new StandIn("socketio-server"))
        {
            var echoes = new List<object>();
            // Init also accepts the address without the socket.io/ path, as the next test shows.
            WebSocketMgr.I.Init(server.Url + "socket.io/");
            WebSocketMgr.I.AddOnEvent("echo", Into(echoes));
            WebSocketMgr.I.Send("hello", "a", 1);
            Assert.True(StandIn.Until(() => echoes.Count == 1));
            var echo = (Dictionary<string, object>)echoes[0];
            Assert.Equal("hello", echo["event"]);
            // Integers come back from the JSON as long, so the expected list holds 1L.
            Assert.Equal(new List<object> { "a", 1L }, echo["args"]);

            // After Quit the link is closed. A later send gets no echo within half a second.
            Engine.Quit();
            WebSocketMgr.I.Send("after");
            StandIn.Until(() => false, 0.5);
            Assert.Single(echoes);
        }
    }

    [Fact]
    public void InitConnectsOnceAndOnceHandlersGetOnlyTheFirstEventOnHandlersEvery()
    {
        using (var server = new StandIn("socketio-server"))
        {
            var mgr = WebSocketMgr.I.Init(server.Url);
            // A second Init returns the same manager and does not connect to the new address.
            Assert.Same(mgr, WebSocketMgr.I.Init("http://127.0.0.1:1/"));
            var every = new List<object>();
            var first = new List<object>();
            WebSocketMgr.I.AddOnEvent("ping", Into(every));
            WebSocketMgr.I.AddOnceEvent("ping", Into(first));
            WebSocketMgr.I.Send("broadcast-twice");
            Assert.True(StandIn.Until(() => every.Count == 2));
            // The server emits "ping" with 1 and then 2. The every-time handler gets both, and the
            // once handler gets only 1.
            Assert.Equal(new object[] { 1L, 2L }, every);
            Assert.Equal(new object[] { 1L }, first);
            WebSocketMgr.I.Close();
        }
    }

    [Fact]
    public void XluaSendEmitsALuaTableAsOneObjectWithItsNestedTables()
    {
        using (var server = new StandIn("socketio-server"))
        {
            XLuaManager.I.Init();
            var table = (LuaTable)XLuaManager.I.LuaEnv.DoString("return { name = 'car', pos = { x = 1, y = 2.5 } }")[0];
            var echoes = new List<object>();
            WebSocketMgr.I.Init(server.Url);
            WebSocketMgr.I.AddOnEvent("echo", Into(echoes));
            WebSocketMgr.I.XluaSend("state", table);
            Assert.True(StandIn.Until(() => echoes.Count == 1));
            // The echo's args list holds exactly one element: the table converted to a dictionary,
            // with nested tables converted as well.
            var sent = (Dictionary<string, object>)((List<object>)((Dictionary<string, object>)echoes[0])["args"]).Single();
            Assert.Equal("car", sent["name"]);
            var pos = (Dictionary<string, object>)sent["pos"];
            Assert.Equal(1L, pos["x"]);
            // The Lua integer 1 arrives as long and 2.5 arrives as double.
            Assert.Equal(2.5, pos["y"]);
            WebSocketMgr.I.Close();
        }
    }
}

/// <summary>A node server stand-in from stubs/ on a free 127.0.0.1 port, killed on Dispose.</summary>
sealed class StandIn : IDisposable
{
    readonly Process m_Node;
    public readonly string Url;

    public StandIn(string name)
    {
        // The server folder is looked up four levels above the test binaries, under stubs/name.
        string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs", name);
        m_Node = Process.Start(new ProcessStartInfo("node", "server.js 0") { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true });
        // The port is taken from the second space-separated word of the server's first output
        // line. ReadLine blocks until that line is printed.
        Url = "http://127.0.0.1:" + m_Node.StandardOutput.ReadLine().Split(' ')[1] + "/";
    }

    public void Dispose()
    {
        m_Node.Kill();
        m_Node.Dispose();
    }

    /// <summary>Runs frames until done holds or the seconds have passed.</summary>
    public static bool Until(Func<bool> done, double seconds = 10)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < seconds)
        {
            // Stepping the engine lets queued network work run. The 10 ms sleep gives the server
            // time to answer.
            Engine.Step();
            Thread.Sleep(10);
        }
        // done is checked once more, so a condition met right at the deadline still counts as
        // success.
        return done();
    }
}
