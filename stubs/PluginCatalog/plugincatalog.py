#!/usr/bin/env python3
"""Stand-in for the plug-in catalog web site (part 004's Settings > Plug-ins page and its catalog view).

A small HTTP server on 127.0.0.1 that serves the plug-in packages found beside it: each folder under
packages/ is one package, described by its plugin.xml (<plugin id=".." name=".." version="..">).
  /                              the catalog page: one link per package (the program shows it in its
                                 browser view; a package link there installs the package)
  /plugin_info.php?guid=..       the detail query the plug-ins page makes for each installed plug-in:
                                 <plugins><plugin><guid/>..<versions><version>..</version></versions>
                                 </plugin></plugins> with the entries whose id matches (all without guid)
  /info/<guid>                   a plug-in's more-information page
  /packages/<folder>.st3plugin   the package: the folder zipped on request
The program's PluginCatalogUrl, PluginCatalogDetailQueryUrl and PluginCatalogMoreInfoUrl settings
(app.config.xml beside SportTracks.exe) point here by default (http://127.0.0.1:8091/).

    python3 plugincatalog.py [--port 8091] [--packages packages]
"""
import argparse, datetime, io, os, zipfile
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs, quote
from xml.sax.saxutils import escape


def read_packages(folder):
    packages = []
    for name in sorted(os.listdir(folder)):
        manifest = os.path.join(folder, name, "plugin.xml")
        if os.path.isfile(manifest):
            root = ET.parse(manifest).getroot()
            packages.append({"folder": name, "id": root.get("id", ""), "name": root.get("name", name),
                             "version": root.get("version", "1.0.0.0"), "author": root.get("author", ""),
                             "email": root.get("email", ""),
                             "date": datetime.datetime.fromtimestamp(os.path.getmtime(manifest), datetime.timezone.utc)})
    return packages


def package_zip(path):
    data = io.BytesIO()
    with zipfile.ZipFile(data, "w", zipfile.ZIP_DEFLATED) as z:
        for top, _, files in os.walk(path):
            for f in sorted(files):
                full = os.path.join(top, f)
                z.write(full, os.path.relpath(full, path))
    return data.getvalue()


def handler(folder):
    class Handler(BaseHTTPRequestHandler):
        def do_GET(self):
            url = urlparse(self.path)
            query = parse_qs(url.query)
            base = "http://%s:%d" % self.server.server_address[:2]
            packages = read_packages(folder)
            if url.path in ("", "/"):
                rows = "".join('<li><a href="%s/packages/%s.st3plugin">%s %s</a></li>'
                               % (base, quote(p["folder"]), escape(p["name"]), escape(p["version"])) for p in packages)
                return self.reply(200, "text/html; charset=utf-8", "<html><body><h1>Plug-ins</h1><ul>%s</ul></body></html>" % rows)
            if url.path.endswith("plugin_info.php"):
                guid = query.get("guid", [""])[0].lower()
                entries = ""
                for p in packages:
                    if guid and p["id"].lower() != guid:
                        continue
                    entries += ("<plugin><guid>%s</guid><name>%s</name><status>active</status><infourl>%s/info/%s</infourl>"
                                "<devteam><admin><name>%s</name><email>%s</email></admin></devteam>"
                                "<versions><version><versionnum>%s</versionnum><releasedate>%s</releasedate>"
                                "<current>true</current><downloadurl>%s/packages/%s.st3plugin</downloadurl></version></versions></plugin>"
                                % (escape(p["id"]), escape(p["name"]), base, escape(p["id"]), escape(p["author"]), escape(p["email"]),
                                   escape(p["version"]), p["date"].strftime("%Y-%m-%dT%H:%M:%S"), base, escape(quote(p["folder"]))))
                return self.reply(200, "text/xml; charset=utf-8", '<?xml version="1.0" encoding="utf-8"?>\n<plugins>%s</plugins>' % entries)
            if url.path.startswith("/info/"):
                for p in packages:
                    if p["id"].lower() == url.path[len("/info/"):].lower():
                        return self.reply(200, "text/html; charset=utf-8", "<html><body><h1>%s</h1><p>Version %s</p></body></html>"
                                          % (escape(p["name"]), escape(p["version"])))
            if url.path.startswith("/packages/") and url.path.endswith(".st3plugin"):
                name = url.path[len("/packages/"):-len(".st3plugin")]
                for p in packages:
                    if p["folder"] == name:
                        return self.reply(200, "application/octet-stream", package_zip(os.path.join(folder, name)))
            self.reply(404, "text/plain", "not found")

        def reply(self, status, kind, body):
            if isinstance(body, str):
                body = body.encode("utf-8")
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
    parser.add_argument("--port", type=int, default=8091)
    parser.add_argument("--packages", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "packages"))
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), handler(args.packages))
    print("serving on http://127.0.0.1:%d/" % server.server_port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
