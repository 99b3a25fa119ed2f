// Stand-in socket.io peer for WebSocketMgr, on 127.0.0.1 only.
// Every event a client sends comes back to that client as "echo" with {event, args};
// "broadcast-twice" also sends "ping" twice. Usage: node server.js [port] (or PORT; default 3000).
const http = require("http");
const { Server } = require("socket.io");

const port = Number(process.argv[2] || process.env.PORT || 3000);
const httpServer = http.createServer();
const io = new Server(httpServer, { cors: { origin: "*" } });

io.on("connection", (socket) => {
  socket.onAny((event, ...args) => {
    socket.emit("echo", { event, args });
    if (event === "broadcast-twice") {
      socket.emit("ping", 1);
      socket.emit("ping", 2);
    }
  });
});

httpServer.listen(port, "127.0.0.1", () => {
  console.log("listening " + httpServer.address().port);
});
