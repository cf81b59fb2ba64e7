#!/usr/bin/env python3
"""Stand-in for the licence server that issues activation codes (part 004's license activation
wizard and its weekly revalidation, Util/Licensing.GetActivationCodeFromServer).

A small HTTP server on 127.0.0.1. It reads the activation request the program sends
(request-activation.php?locale=..&myversion=..&os=..&install=..&invoice=..) and always refuses:
it answers the program's XML with an <error> that says why, and never an activation <code>, since
no key to sign one exists here. /buy answers the order page the wizard opens with a short page
saying that no orders are taken. The program's ProductActivationUrl and ProductOrderUrl settings
(app.config.xml beside SportTracks.exe) point here by default (http://127.0.0.1:8087/).

    python3 licenseserver.py [--port 8087]
"""
import argparse, re
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs
from xml.sax.saxutils import escape

NAMESPACE = "urn:uuid:D0EB2ED5-49B6-44e3-B13C-CF15BE7DD7DD"
INSTALL_ID = re.compile(r"^[0-9a-fA-F]{32}$")


def refusal(query):
    """The reason a request gets no activation code."""
    invoice = query.get("invoice", [""])[0].strip()
    install = query.get("install", [""])[0].strip()
    if not invoice:
        return "No payment id was sent."
    if not INSTALL_ID.match(install):
        return "The installation id '%s' is not valid." % install
    return ("Payment id '%s' is not known to this licence server; no activation code is issued "
            "for installation %s." % (invoice, install))


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        if url.path.endswith("request-activation.php"):
            text = ('<?xml version="1.0" encoding="utf-8"?>\n<activation xmlns="%s"><error>%s</error></activation>'
                    % (NAMESPACE, escape(refusal(parse_qs(url.query)))))
            return self.reply(200, "text/xml; charset=utf-8", text)
        if url.path.rstrip("/").endswith("buy"):
            return self.reply(200, "text/html; charset=utf-8",
                              "<html><body><p>No orders are taken on this machine.</p></body></html>")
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


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8087)
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("serving on http://127.0.0.1:%d/" % server.server_port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
