#!/usr/bin/env python3
"""Stand-in for the activation service, the maker's licence server, which cannot be had here.

It is not the service: it listens on 127.0.0.1:8733 (or the port given as the first argument)
and answers every SOAP call with a SOAP fault that refuses it, naming the operation from the
SOAPAction header, whatever the key. It never grants anything. Each request line, SOAPAction
and body is printed to stderr, so a run shows what the tool sent.
"""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from xml.sax.saxutils import escape

FAULT = ('<s:Envelope xmlns:s="http://schemas.xmlsoap.org/soap/envelope/"><s:Body><s:Fault>'
         '<faultcode>s:Client</faultcode><faultstring xml:lang="en-US">{0}</faultstring>'
         '</s:Fault></s:Body></s:Envelope>')


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        action = self.headers.get('SOAPAction', '').strip('"')
        operation = action.rsplit('/', 1)[-1] or 'request'
        sys.stderr.write('%s\nSOAPAction: %s\n%s\n' % (self.requestline, action, body.decode('utf-8', 'replace')))
        sys.stderr.flush()
        answer = FAULT.format(escape('The activation service refused %s.' % operation)).encode('utf-8')
        self.send_response(500)
        self.send_header('Content-Type', 'text/xml; charset=utf-8')
        self.send_header('Content-Length', str(len(answer)))
        self.end_headers()
        self.wfile.write(answer)

    def log_message(self, format, *args):
        pass


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8733
    HTTPServer(('127.0.0.1', port), Handler).serve_forever()
