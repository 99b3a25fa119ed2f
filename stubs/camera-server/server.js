// Stand-in for the robot's camera, on 127.0.0.1 only: the MJPEG stream WebStream reads. Any GET
// gets a multipart/x-mixed-replace stream of small JPEG frames, 20 a second; frame n of a
// connection is n pixels wide and 120 high, so a reader can tell which frame it shows. Each frame
// goes out in pieces split inside its start and end markers, as a camera's packets need not line
// up with its frames. Usage: node server.js [port] (or PORT; default 8080; 0 takes a free port);
// it prints "listening <port>".
const http = require("http");

const port = Number(process.argv[2] || process.env.PORT || 8080);

// Start of image, a baseline frame header with the size, end of image.
function jpeg(width, height) {
  return Buffer.from([0xff, 0xd8, 0xff, 0xc0, 0, 11, 8, height >> 8, height & 255,
    width >> 8, width & 255, 1, 1, 0x11, 0, 0xff, 0xd9]);
}

const server = http.createServer((req, res) => {
  res.writeHead(200, { "Content-Type": "multipart/x-mixed-replace; boundary=frame", "Cache-Control": "no-cache" });
  let n = 0;
  let open = true;
  const timer = setInterval(() => {
    const image = jpeg(++n & 0xffff, 120);
    const head = Buffer.from("--frame\r\nContent-Type: image/jpeg\r\nContent-Length: " + image.length + "\r\n\r\n");
    const pieces = [Buffer.concat([head, image.subarray(0, 1)]), image.subarray(1, image.length - 1),
      Buffer.concat([image.subarray(image.length - 1), Buffer.from("\r\n")])];
    pieces.forEach((piece, i) => setTimeout(() => open && res.write(piece), i * 5));
  }, 50);
  res.on("close", () => {
    open = false;
    clearInterval(timer);
  });
});

server.listen(port, "127.0.0.1", () => {
  console.log("listening " + server.address().port);
});
