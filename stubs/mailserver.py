#!/usr/bin/env python3
"""Stand-in for the mail service and GAlert's download site, on 127.0.0.1:8025 (settings.xml).

Usage: python3 stubs/mailserver.py USER PASSWORD [INBOX]
INBOX (default stubs/inbox.txt) holds one unread message's subject a line; it is read again on
every request. Paths: /mail/feed/atom (Atom 0.3 feed, HTTP Basic authentication), /feed/atom
(an older feed path: 301 to the feed), /galert/version.xml (stubs/version.xml as it is on disk)
and /mail/ (the web inbox).
"""
import base64, html, os, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
PORT = 8025
FEED, OLD_FEED, VERSION, WEB = "/mail/feed/atom", "/feed/atom", "/galert/version.xml", "/mail/"
USER, PASSWORD = sys.argv[1], sys.argv[2]
INBOX = sys.argv[3] if len(sys.argv) > 3 else os.path.join(HERE, "inbox.txt")


def unread():
	with open(INBOX, encoding="utf-8") as f:
		return [line.strip() for line in f if line.strip()]


class Handler(BaseHTTPRequestHandler):
	def send(self, status, body=b"", kind="text/xml", headers=()):
		self.send_response(status)
		for name, value in headers:
			self.send_header(name, value)
		self.send_header("Content-Type", kind)
		self.send_header("Content-Length", str(len(body)))
		self.end_headers()
		self.wfile.write(body)

	def do_GET(self):
		path = self.path.split("?")[0]
		if path == FEED:
			expected = "Basic " + base64.b64encode(f"{USER}:{PASSWORD}".encode()).decode()
			if self.headers.get("Authorization") != expected:
				return self.send(401, headers=[("WWW-Authenticate", 'Basic realm="Mail"')])
			entries = "".join(f"<entry><title>{html.escape(s)}</title></entry>" for s in unread())
			feed = f'<?xml version="1.0" encoding="utf-8"?><feed version="0.3" xmlns="http://purl.org/atom/ns#"><title>Inbox for {html.escape(USER)}</title>{entries}</feed>'
			self.send(200, feed.encode())
		elif path == OLD_FEED:
			self.send(301, headers=[("Location", f"http://{self.headers['Host']}{FEED}")])
		elif path == VERSION:
			with open(os.path.join(HERE, "version.xml"), "rb") as f:
				self.send(200, f.read())
		elif path == WEB:
			items = "".join(f"<li>{html.escape(s)}</li>" for s in unread())
			self.send(200, f"<html><body><h1>Inbox</h1><ul>{items}</ul></body></html>".encode(), "text/html")
		else:
			self.send(404, kind="text/plain")


ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
