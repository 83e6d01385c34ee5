#!/usr/bin/env python3
"""Stand-in for the world time API (worldtimeapi.org), reached as an HTTP proxy.

python3 stubs/worldtimeapi.py PORT serves on 127.0.0.1:PORT; a GET for /api/timezone/<zone>.txt is
answered with that zone's current time, in the lines of the real API that AvailabilityCheck reads."""
import re, sys
from datetime import datetime
from http.server import BaseHTTPRequestHandler, HTTPServer
from zoneinfo import ZoneInfo


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        zone = re.search(r"/api/timezone/(.+)\.txt", self.path)
        try:
            now = datetime.now(ZoneInfo(zone.group(1)))
        except Exception:
            self.send_error(404)
            return
        body = ("datetime: %s\nday_of_week: %d\nday_of_year: %d\n" % (
            now.isoformat(timespec="microseconds"), now.isoweekday() % 7,
            now.timetuple().tm_yday)).encode()
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
