#!/usr/bin/env python3
"""Stand-in for the web search engines that MultiSearch asks.

Not a real search engine: a small HTTP server on 127.0.0.1 that searches the made-up
documents of corpus.txt, beside this file. A document matches when every term of q occurs
in its title or text, ignoring case; matches come in corpus order, 10 a page from offset
start.

  GET or POST /search?q=...&start=N   HTML page: <a href="URL">TITLE</a> a match, and a
                                      relative link to the next page while more remain;
                                      with wrap=1 each href is /url?u=<encoded URL>
  GET /api?q=...&start=N              script text: addResult('URL'); a match, with "\\/"
                                      for "/" and no title

Usage: python3 search_engine.py [port]   (port 8765 by default)
"""
import html
import os
import sys
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

PAGE_SIZE = 10
CORPUS = os.path.join(os.path.dirname(os.path.abspath(__file__)), "corpus.txt")


def load_corpus():
    documents = []
    with open(CORPUS, encoding="utf-8") as corpus:
        for line in corpus:
            if line.strip() and not line.startswith("#"):
                url, title, text = line.rstrip("\n").split("\t")
                documents.append((url, title, text))
    return documents


def search(documents, query):
    terms = query.lower().split()
    return [d for d in documents if all(t in (d[1] + " " + d[2]).lower() for t in terms)]


class Handler(BaseHTTPRequestHandler):
    documents = []

    def do_GET(self):
        self.answer(urllib.parse.urlsplit(self.path).query)

    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(length).decode("utf-8")
        query = urllib.parse.urlsplit(self.path).query
        self.answer(query + "&" + body if query else body)

    def answer(self, query):
        sys.stderr.write("%s %s %s\n" % (self.command, self.path, self.headers.get("User-Agent")))
        path = urllib.parse.urlsplit(self.path).path
        params = urllib.parse.parse_qs(query)
        terms = params.get("q", [""])[0]
        start = int(params.get("start", ["0"])[0])
        wrap = params.get("wrap", ["0"])[0] == "1"
        found = search(self.documents, terms)
        page = found[start:start + PAGE_SIZE]

        if path == "/search":
            rows = []
            for url, title, _ in page:
                href = "/url?u=" + urllib.parse.quote(url, safe="") if wrap else url
                rows.append('<li><a href="%s">%s</a></li>' % (html.escape(href), html.escape(title)))
            if start + PAGE_SIZE < len(found):
                next_page = {"q": terms, "start": start + PAGE_SIZE}
                if wrap:
                    next_page["wrap"] = 1
                rows.append('<li><a href="/search?%s">Next</a></li>'
                            % html.escape(urllib.parse.urlencode(next_page)))
            content = "<html><body><ul>\n%s\n</ul></body></html>\n" % "\n".join(rows)
        elif path == "/api":
            rows = ["addResult('%s');" % url.replace("/", "\\/") for url, _, _ in page]
            content = "<html><body><script>\n%s\n</script></body></html>\n" % "\n".join(rows)
        else:
            self.send_error(404)
            return

        data = content.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/html; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, format, *args):
        pass


def main():
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    Handler.documents = load_corpus()
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
