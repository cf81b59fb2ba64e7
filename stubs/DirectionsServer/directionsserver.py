#!/usr/bin/env python3
"""Stand-in for the directions web service used by the route editor's auto-route
(004 Services/Google/DirectionService: GET .../maps/api/directions/xml?origin=LAT,LNG&destination=LAT,LNG&mode=M).

A small HTTP server on 127.0.0.1 that computes a route along a square street grid (streets every
0.002 degrees): from the origin to the nearest crossing, along its east-west street to the
destination's column, along that north-south street to the destination's nearest crossing, then to
the destination. It answers the XML the program reads: status, one route with one leg whose steps
are the straight pieces, and the overview polyline in the service's encoded form. Modes driving,
walking and bicycling are served; any other mode, or a missing or malformed location, answers
INVALID_REQUEST. The program's GoogleDirections_Url setting points here by default (port 8090).

    python3 directionsserver.py [--port 8090]
"""
import argparse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs

GRID = 0.002
MODES = ("driving", "walking", "bicycling")


def parse_location(text):
    lat, lng = (float(v) for v in text.split(","))
    if not (-90 <= lat <= 90 and -180 <= lng <= 180):
        raise ValueError(text)
    return lat, lng


def route(origin, destination):
    snap = lambda v: round(v / GRID) * GRID
    a = (snap(origin[0]), snap(origin[1]))
    b = (snap(destination[0]), snap(destination[1]))
    points = [origin, a, (a[0], b[1]), b, destination]
    path = [points[0]]
    for p in points[1:]:
        if (round(p[0], 6), round(p[1], 6)) != (round(path[-1][0], 6), round(path[-1][1], 6)):
            path.append(p)
    return path


def encode(path):
    """The service's polyline encoding: 1e-5 degree deltas in 5-bit groups offset by 63."""
    out, last = [], (0, 0)
    for lat, lng in path:
        cur = (int(round(lat * 1e5)), int(round(lng * 1e5)))
        for delta in (cur[0] - last[0], cur[1] - last[1]):
            v = ~(delta << 1) if delta < 0 else delta << 1
            while v >= 0x20:
                out.append(chr((0x20 | (v & 0x1f)) + 63))
                v >>= 5
            out.append(chr(v + 63))
        last = cur
    return "".join(out)


def location(tag, p):
    return "<%s><lat>%.6f</lat><lng>%.6f</lng></%s>" % (tag, p[0], p[1], tag)


def respond(query):
    q = parse_qs(query)
    try:
        origin, destination = parse_location(q["origin"][0]), parse_location(q["destination"][0])
        mode = q.get("mode", ["driving"])[0]
    except (KeyError, ValueError):
        return "<DirectionsResponse><status>INVALID_REQUEST</status></DirectionsResponse>"
    if mode not in MODES:
        return "<DirectionsResponse><status>INVALID_REQUEST</status></DirectionsResponse>"
    path = route(origin, destination)
    steps = "".join("<step><travel_mode>%s</travel_mode>%s%s</step>" % (mode.upper(), location("start_location", s), location("end_location", e))
                    for s, e in zip(path, path[1:]))
    return ("<DirectionsResponse><status>OK</status><route><summary>grid</summary><leg>%s</leg>"
            "<overview_polyline><points>%s</points></overview_polyline></route></DirectionsResponse>"
            % (steps, encode(path).replace("&", "&amp;").replace("<", "&lt;").replace(">", "&gt;")))


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_GET(self):
        url = urlparse(self.path)
        if url.path != "/maps/api/directions/xml":
            return self.reply(404, "not found", "text/plain")
        self.reply(200, '<?xml version="1.0" encoding="UTF-8"?>' + respond(url.query), "text/xml; charset=UTF-8")

    def reply(self, status, text, kind):
        data = text.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, *args):
        pass


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8090)
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("serving on http://127.0.0.1:%d/maps/api/directions/xml" % server.server_port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
