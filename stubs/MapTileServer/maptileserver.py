#!/usr/bin/env python3
"""Stand-in for the street/satellite map tile service and the elevation shading tile service.

A small HTTP server on 127.0.0.1 that draws the requested 256 x 256 Web-Mercator tile as a PNG:
  /vt?lyrs=L&x=X&y=Y&z=Z     L = m (street), s (satellite), p (terrain); Z = 0 is the whole world
  /hill/Z/X/Y.png            elevation shading, grey with an alpha that grows with latitude (up to 60 of 255)
The tile shows a ground colour per layer and the latitude/longitude lines that cross its extent
(10 degrees apart at small zooms, finer as it zooms in), so neighbouring tiles join into one map.
Tiles outside the world (row or column out of range) answer 404. The program's settings
GoogleMaps_TileUrl and ElevationShading_TileUrl point here by default (port 8089).

    python3 maptileserver.py [--port 8089]
"""
import argparse, math, re, struct, zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs

TILE = 256
GROUND = {"m": (236, 232, 222, 255), "s": (70, 96, 64, 255), "p": (214, 226, 196, 255)}
LINE = {"m": (170, 160, 150, 255), "s": (200, 200, 170, 255), "p": (140, 150, 120, 255)}


def png(width, height, pixels):
    """pixels: rows of (r, g, b, a) tuples."""
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data) & 0xFFFFFFFF)
    raw = b"".join(b"\0" + bytes(c for px in row for c in px) for row in pixels)
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 6, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(raw)) + chunk(b"IEND", b""))


def lon_of(px, world):
    return px / world * 360.0 - 180.0


def lat_of(py, world):
    return math.degrees(math.atan(math.sinh(math.pi * (1 - 2 * py / world))))


def grid_lines(x, y, z):
    """Pixel columns and rows of the tile where a graticule line passes."""
    world = TILE * 2 ** z
    spacing = 10.0 / 2 ** max(0, z - 2)
    x0, y0 = x * TILE, y * TILE
    columns, rows = set(), set()
    for px in range(TILE + 1):
        a, b = lon_of(x0 + px - 1, world), lon_of(x0 + px, world)
        if math.floor(a / spacing) != math.floor(b / spacing):
            columns.add(px)
    for py in range(TILE + 1):
        a, b = lat_of(y0 + py - 1, world), lat_of(y0 + py, world)
        if math.floor(a / spacing) != math.floor(b / spacing):
            rows.add(py)
    return columns, rows, world, y0


def draw_tile(layer, x, y, z):
    columns, rows, _, _ = grid_lines(x, y, z)
    ground, line = GROUND[layer], LINE[layer]
    return png(TILE, TILE, [[line if (px in columns or py in rows) else ground for px in range(TILE)] for py in range(TILE)])


def draw_shading(x, y, z):
    _, _, world, y0 = grid_lines(x, y, z)
    pixels = []
    for py in range(TILE):
        alpha = int(min(1.0, abs(lat_of(y0 + py, world)) / 85.0) * 60)
        pixels.append([(60, 60, 60, alpha)] * TILE)
    return png(TILE, TILE, pixels)


def in_world(x, y, z):
    return z >= 0 and 0 <= x < 2 ** z and 0 <= y < 2 ** z


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_GET(self):
        url = urlparse(self.path)
        try:
            if url.path == "/vt":
                q = parse_qs(url.query)
                layer, x, y, z = q["lyrs"][0], int(q["x"][0]), int(q["y"][0]), int(q["z"][0])
                if layer not in GROUND:
                    return self.reply(400, b"unknown layer", "text/plain")
                if not in_world(x, y, z):
                    return self.reply(404, b"no such tile", "text/plain")
                return self.reply(200, draw_tile(layer, x, y, z), "image/png")
            m = re.match(r"^/hill/(-?\d+)/(-?\d+)/(-?\d+)\.png$", url.path)
            if m:
                z, x, y = (int(v) for v in m.groups())
                if not in_world(x, y, z):
                    return self.reply(404, b"no such tile", "text/plain")
                return self.reply(200, draw_shading(x, y, z), "image/png")
        except (KeyError, ValueError):
            return self.reply(400, b"bad tile request", "text/plain")
        self.reply(404, b"not found", "text/plain")

    def reply(self, status, data, kind):
        self.send_response(status)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, *args):
        pass


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8089)
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("serving on http://127.0.0.1:%d/" % server.server_port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
