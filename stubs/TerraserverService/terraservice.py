#!/usr/bin/env python3
"""Stand-in for the Terraserver tile web service (part 003's TerraService client, SOAP GetTile).

A small HTTP server on 127.0.0.1 that answers GetTile requests: it reads the tile's theme, scale,
UTM zone (scene) and column/row from the SOAP request and draws that tile, 200 x 200 pixels, as a
PNG: a ground colour per theme and the UTM grid lines that cross the tile's extent, so
neighbouring tiles join into one map. The plug-in's TerraService_Url setting points here by
default (http://127.0.0.1:8086/TerraService.asmx).

    python3 terraservice.py [--port 8086]
"""
import argparse, base64, re, struct, zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

NAMESPACE = "http://terraserver-usa.com/terraserver/"
TILE = 200
# meters per pixel of the Scale enum, Scale1mm .. Scale16km
SCALES = ["Scale1mm", "Scale2mm", "Scale4mm", "Scale8mm", "Scale16mm", "Scale32mm", "Scale63mm",
          "Scale125mm", "Scale250mm", "Scale500mm", "Scale1m", "Scale2m", "Scale4m", "Scale8m",
          "Scale16m", "Scale32m", "Scale64m", "Scale128m", "Scale256m", "Scale512m", "Scale1km",
          "Scale2km", "Scale4km", "Scale8km", "Scale16km"]
METERS = [0.001 * 2 ** i for i in range(25)]
GROUND = {1: (96, 122, 78), 2: (238, 232, 200), 3: (200, 190, 170), 4: (150, 150, 150)}
LINE = {1: (230, 230, 230), 2: (120, 90, 60), 3: (90, 80, 70), 4: (40, 40, 40)}


def png(width, height, pixels):
    """pixels: rows of (r, g, b) tuples."""
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data) & 0xFFFFFFFF)
    raw = b"".join(b"\0" + bytes(c for px in row for c in px) for row in pixels)
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(raw)) + chunk(b"IEND", b""))


def draw_tile(theme, scale, x, y):
    mpp = METERS[scale]
    east0, north1 = x * TILE * mpp, (y + 1) * TILE * mpp
    # grid spacing: the smallest of 1, 2, 5 x 10^n meters that leaves at least 40 pixels between lines
    spacing = min(m * 10.0 ** e for e in range(-3, 8) for m in (1, 2, 5) if m * 10.0 ** e >= 40 * mpp)
    ground, line = GROUND.get(theme, (255, 255, 255)), LINE.get(theme, (0, 0, 0))
    columns = {int((k * spacing - east0) / mpp) for k in range(int(east0 // spacing), int((east0 + TILE * mpp) // spacing) + 2)}
    rows = {int((north1 - k * spacing) / mpp) for k in range(int((north1 - TILE * mpp) // spacing), int(north1 // spacing) + 2)}
    pixels = [[line if (px in columns or py in rows) else ground for px in range(TILE)] for py in range(TILE)]
    return png(TILE, TILE, pixels)


def field(body, name):
    m = re.search(r"<(?:\w+:)?%s>([^<]*)</" % name, body)
    return m.group(1).strip() if m else None


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        if "GetTile" not in self.headers.get("SOAPAction", "") and "<GetTile" not in body:
            return self.reply(500, fault("Only GetTile is served"))
        try:
            theme, scale = int(field(body, "Theme")), SCALES.index(field(body, "Scale"))
            x, y = int(field(body, "X")), int(field(body, "Y"))
        except (TypeError, ValueError):
            return self.reply(500, fault("Malformed TileId"))
        image = base64.b64encode(draw_tile(theme, scale, x, y)).decode("ascii")
        self.reply(200, envelope('<GetTileResponse xmlns="%s"><GetTileResult>%s</GetTileResult></GetTileResponse>' % (NAMESPACE, image)))

    def reply(self, status, text):
        data = text.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, *args):
        pass


def envelope(content):
    return ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/">'
            '<soap:Body>%s</soap:Body></soap:Envelope>' % content)


def fault(message):
    return envelope("<soap:Fault><faultcode>soap:Client</faultcode><faultstring>%s</faultstring></soap:Fault>" % message)


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8086)
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("serving on http://127.0.0.1:%d/TerraService.asmx" % server.server_port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
