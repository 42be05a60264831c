#!/usr/bin/python3
# STAND-IN for the outside sensor API (its production address is in the README), which can't be
# reached from here. It answers the one call the site makes:
#   GET /api/v2/sensors/timeseries/room-{room}/{metric}/raw/historic?startTime=...&endTime=...
# with {"historic": {"values": [{"time", "duration", "value"}]}} built from the readings in
# leituras.csv of that room key (NUMERO or NUMERO-ZONA) and metric whose time lies between
# startTime and endTime (both inclusive; a trailing Z is ignored). Unknown room or metric: 404.
# Usage: sensor_api.py [port]   (default 8090, on 127.0.0.1)
import csv
import json
import os
import re
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlparse

with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "leituras.csv")) as arquivo:
    LEITURAS = list(csv.DictReader(arquivo))

CAMINHO = re.compile(r"^/api/v2/sensors/timeseries/room-([^/]+)/([^/]+)/raw/historic$")


def instante(texto):
    # "2021-01-01T10:00:00Z", "2021-01-01T10:00:00" and "2021-01-01T10:00:00.000Z" compare alike.
    return texto.rstrip("Z")[:19]


class Api(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        partes = CAMINHO.match(url.path)
        sala, metrica = (unquote(partes.group(1)), unquote(partes.group(2))) if partes else (None, None)
        leituras = [l for l in LEITURAS if l["room"] == sala and l["metric"] == metrica]
        if not leituras:
            return self.responder(404, {"error": "No such room or metric"})
        consulta = parse_qs(url.query)
        inicio = instante(consulta.get("startTime", [""])[0])
        fim = instante(consulta.get("endTime", ["9999"])[0])
        valores = [{"time": l["time"], "duration": float(l["duration"]), "value": float(l["value"])}
                   for l in leituras if inicio <= instante(l["time"]) <= fim]
        self.responder(200, {"historic": {"startTime": inicio, "endTime": fim, "limited": False, "values": valores}})

    def responder(self, status, corpo):
        dados = json.dumps(corpo).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(dados)))
        self.end_headers()
        self.wfile.write(dados)


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8090), Api).serve_forever()
