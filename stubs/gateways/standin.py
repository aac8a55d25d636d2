# Shared part of the payment and carrier stand-ins: an HTTP server on 127.0.0.1 whose requests go to an answer
# function, and the control request "POST /control/approve-next[?key=...]" with which a test sets the next payment
# answer approved, or the next one for a key such as an order number (a payment stand-in answers unpaid otherwise).
import http.server
import socketserver
import threading
import re
import urllib.parse
from decimal import Decimal


class Approvals:
    """Whether the next payment answer (for a key) is approved; only the control request sets it, and one answer uses it."""

    def __init__(self):
        self.lock = threading.Lock()
        self.next = False
        self.keys = set()

    def approve_next(self, key=None):
        with self.lock:
            if key:
                self.keys.add(key)
            else:
                self.next = True

    def take(self, key=None):
        with self.lock:
            if key in self.keys:
                self.keys.discard(key)
                return True
            approved, self.next = self.next, False
            return approved


approvals = Approvals()


def serve(port, answer):
    """Serves HTTP on 127.0.0.1:port; answer(method, path, query, body, headers) gives (status, content type, text), where the
    text of a 302 is the address redirected to."""

    class Handler(http.server.BaseHTTPRequestHandler):
        def respond(self, method):
            url = urllib.parse.urlsplit(self.path)
            body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
            if method == "POST" and url.path == "/control/approve-next":
                approvals.approve_next(form(url.query).get("key"))
                status, content_type, text = 200, "text/plain", "OK"
            else:
                status, content_type, text = answer(method, url.path, url.query, body, self.headers)
            if status == 302:
                self.send_response(status)
                self.send_header("Location", text)
                text = ""
            else:
                self.send_response(status)
            data = text.encode("utf-8")
            self.send_header("Content-Type", content_type)
            self.send_header("Content-Length", str(len(data)))
            self.end_headers()
            self.wfile.write(data)

        def do_GET(self):
            self.respond("GET")

        def do_POST(self):
            self.respond("POST")

        def log_message(self, fmt, *args):
            print(fmt % args, flush=True)

    class Server(socketserver.ThreadingMixIn, http.server.HTTPServer):
        daemon_threads = True
        allow_reuse_address = True

    Server(("127.0.0.1", port), Handler).serve_forever()


def form(data):
    """The fields of a form post or query string, one value each."""
    if isinstance(data, bytes):
        data = data.decode("latin-1")
    return {k: v[0] for k, v in urllib.parse.parse_qs(data, keep_blank_values=True).items()}


# Rating shared by the carrier stand-ins: a zone from the distance between two US zip codes, or from the country.
COUNTRY_ZONES = {"CA": 1, "MX": 1, "GB": 2, "IE": 2, "DE": 2, "FR": 2, "AU": 3, "JP": 3}
COUNTRY_NAMES = {"Canada": "CA", "Mexico": "MX", "United Kingdom": "GB", "Great Britain": "GB", "Ireland": "IE",
                 "Germany": "DE", "France": "FR", "Australia": "AU", "Japan": "JP"}


def us_zip(code):
    """Whether a US zip code is valid: five digits (ZIP+4 allowed), not 00000."""
    return bool(re.fullmatch(r"\d{5}(-\d{4})?", code or "")) and code[:5] != "00000"


def zone(from_zip, to_zip):
    """The US zone, 1 to 8, from the distance between the zip codes' first three digits."""
    return 1 + min(7, abs(int(from_zip[:3]) - int(to_zip[:3])) // 100)


def charge(base, per_pound, pounds, zone_number):
    """A rate: the base price plus the price per pound times the weight and the zone."""
    return (Decimal(base) + Decimal(per_pound) * Decimal(pounds) * zone_number).quantize(Decimal("0.01"))
