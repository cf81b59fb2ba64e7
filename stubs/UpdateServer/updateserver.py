#!/usr/bin/env python3
"""Stand-in for the software update server (part 004's SoftwareUpdater, checked monthly at start).

A small HTTP server on 127.0.0.1 that answers version-info requests
(version-info.php?myversion=..&locale=..&os=..&mode=..&id=..) from versions.json beside it: the
newest release listed for the requesting OS family (Win32NT, Unix, ...; a release without "os"
is for all) is returned as the program's XML,
<CurrentVersion Version=".." URLInfo=".." URLInstall=".." Required=".."/>, where Required is true
when a release newer than the caller's myversion is marked required. The program compares the
version with its own and prompts when it is newer; release-notes?version=.. shows a release's notes. The program's ApplicationVersionInfoUrl
setting (app.config.xml beside SportTracks.exe) points here by default (http://127.0.0.1:8088/).

    python3 updateserver.py [--port 8088] [--versions versions.json]
"""
import argparse, json, os
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs
from xml.sax.saxutils import escape, quoteattr

NAMESPACE = "urn:uuid:D0EB2ED5-49B6-44e3-B13C-CF15BE7DD7DD"


def version_key(text):
    return tuple(int(part) for part in text.split("."))


def answer(releases, query):
    mine = query.get("myversion", ["0"])[0] or "0"
    family = query.get("os", [""])[0].split("-")[0]
    usable = [r for r in releases if r.get("os", family) == family]
    if not usable:
        return '<?xml version="1.0" encoding="utf-8"?>\n<VersionInfo xmlns="%s"/>' % NAMESPACE
    newest = max(usable, key=lambda r: version_key(r["version"]))
    required = any(r.get("required") and version_key(r["version"]) > version_key(mine) for r in usable)
    return ('<?xml version="1.0" encoding="utf-8"?>\n<VersionInfo xmlns="%s"><CurrentVersion Version=%s URLInfo=%s '
            'URLInstall=%s Required="%s"/></VersionInfo>'
            % (NAMESPACE, quoteattr(newest["version"]), quoteattr(newest.get("info", "")),
               quoteattr(newest.get("install", "")), "true" if required else "false"))


def handler(versions_file):
    class Handler(BaseHTTPRequestHandler):
        def do_GET(self):
            url = urlparse(self.path)
            query = parse_qs(url.query)
            with open(versions_file, encoding="utf-8") as f:
                releases = json.load(f)["releases"]
            if url.path.endswith("version-info.php"):
                return self.reply(200, "text/xml; charset=utf-8", answer(releases, query))
            if url.path.endswith("release-notes"):
                for r in releases:
                    if r["version"] == query.get("version", [""])[0]:
                        return self.reply(200, "text/html; charset=utf-8", "<html><body><h1>%s</h1><p>%s</p></body></html>"
                                          % (escape(r["version"]), escape(r.get("notes", ""))))
            self.reply(404, "text/plain", "not found")

        def reply(self, status, kind, text):
            body = text.encode("utf-8")
            self.send_response(status)
            self.send_header("Content-Type", kind)
            self.send_header("Content-Length", str(len(body)))
            self.end_headers()
            self.wfile.write(body)

        def log_message(self, *args):
            pass
    return Handler


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8088)
    parser.add_argument("--versions", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "versions.json"))
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), handler(args.versions))
    print("serving on http://127.0.0.1:%d/version-info.php" % server.server_port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
