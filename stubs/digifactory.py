#!/usr/bin/env python3
"""Stand-in for the 5asec services / Digital Factory HTTP API, which can't be had here.

A small HTTP server on loopback that answers only the paths API5net calls, from digifactory.json beside it
(or the file named by its second argument), and 404 for what the data lacks:
  GET /v1/factory/orders/{orderid}/tags/{code}                             the tag of an order
  GET /v1/factory/orders/tag-by-code?orderId=..&code=..                    the tag by code, with its owner
  GET /v1/factory/covers/{housse}/order                                    the order that a cover belongs to
  GET /v1/services/service-provider/articles/{a}/services/{s}/weight       the service provider
Error codes: tag by code 1 = unknown tag, 2 = tag not on that order; cover 1 = no order.
Usage: python3 stubs/digifactory.py [port] [data.json]   (port 8089 by default)
"""
import json
import os
import re
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit

DATA = {}
TAG_FIELDS = ("id", "customer_id", "order_id", "article_id", "brand_id", "color_id", "size_id", "comment")


def find_tag(code):
    return next((t for t in DATA["tags"] if t["code"] == code), None)


def order_tag(orderid, code):
    tag = find_tag(code)
    if tag is None or tag.get("order_id") != orderid:
        return 404, None
    return 200, {k: tag.get(k) for k in TAG_FIELDS}


def tag_by_code(query):
    tag = find_tag(query.get("code", [""])[0])
    if tag is None:
        return 404, {"errorCode": 1, "error": "tag not found"}
    if tag.get("order_id") != query.get("orderId", [""])[0]:
        return 404, {"errorCode": 2, "error": "tag not on this order"}
    return 200, {"tag": {k: v for k, v in tag.items() if k != "owner"}, "tagOwner": tag.get("owner"), "errorCode": 0}


def cover_order(housse):
    if housse not in DATA["covers"]:
        return 404, {"error": 1, "errorMessage": "no order for cover " + housse}
    return 200, {"error": 0, "orderId": DATA["covers"][housse]}


def provider(article, service):
    found = next((p for p in DATA["providers"] if str(p["id_article"]) == article and str(p["id_service"]) == service), None)
    return (200, found) if found else (404, None)


ROUTES = [
    (re.compile(r"^/v1/factory/orders/tag-by-code$"), lambda m, q: tag_by_code(q)),
    (re.compile(r"^/v1/factory/orders/([^/]+)/tags/([^/]+)$"), lambda m, q: order_tag(*m.groups())),
    (re.compile(r"^/v1/factory/covers/([^/]+)/order$"), lambda m, q: cover_order(m.group(1))),
    (re.compile(r"^/v1/services/service-provider/articles/([^/]+)/services/([^/]+)/weight$"), lambda m, q: provider(*m.groups())),
]


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        path = unquote(url.path)
        status, body = 404, None
        for pattern, route in ROUTES:
            m = pattern.match(path)
            if m:
                status, body = route(m, parse_qs(url.query))
                break
        payload = json.dumps(body).encode() if body is not None else b""
        self.send_response(status)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(payload)))
        self.end_headers()
        self.wfile.write(payload)

    def log_message(self, fmt, *args):
        pass


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8089
    data_file = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "digifactory.json")
    with open(data_file, encoding="utf-8") as f:
        DATA = json.load(f)
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
