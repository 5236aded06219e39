#!/usr/bin/env python3
"""Stand-in for the maker's update service, which can't be had here.

Answers GET <base>/GetReleaseNotes/{programm}/{version} and GET <base>/GetUpdate/{programm}/{version}
from the release folders <releases>/<programm>/<version>/: ReleaseNotes.txt, and files/ holding every
file of the update. The newest version of the program is given; Size is the byte count of its files.
The files themselves are served under /Files/<programm>/<version>/<path>.
Usage: update_service.py PORT [RELEASES]   (listens on 127.0.0.1)
"""
import json, os, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import quote, unquote

ROOT = os.path.abspath(sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(__file__), "releases"))


def release(programm):
    versions = os.listdir(os.path.join(ROOT, programm))
    version = max(versions, key=lambda v: tuple(int(x) for x in v.split(".")))
    return version, os.path.join(ROOT, programm, version)


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        parts = [unquote(p) for p in self.path.split("?")[0].split("/") if p]
        try:
            if "Files" in parts:
                rest = parts[parts.index("Files") + 1:]
                if ".." in rest:
                    raise OSError
                with open(os.path.join(ROOT, rest[0], rest[1], "files", *rest[2:]), "rb") as f:
                    return self.answer(f.read(), "application/octet-stream")
            function, programm = parts[-3], parts[-2]
            version, folder = release(programm)
            with open(os.path.join(folder, "ReleaseNotes.txt"), encoding="utf-8") as f:
                answer = {"Version": version, "ReleaseNotes": f.read()}
            files, size = [], 0
            for top, _, names in os.walk(os.path.join(folder, "files")):
                for name in names:
                    path = os.path.relpath(os.path.join(top, name), os.path.join(folder, "files"))
                    size += os.path.getsize(os.path.join(top, name))
                    files.append({"URL": f"http://{self.headers['Host']}/Files/{quote(programm)}/{version}/{quote(path)}",
                                  "Path": path.replace("/", "\\")})
            answer["Size"] = str(size)
            if function == "GetUpdate":
                answer.update(Files=files, PrimaryExe=None, Folder=programm, StatusCode=200)
            elif function != "GetReleaseNotes":
                raise OSError
            self.answer(json.dumps(answer).encode(), "application/json")
        except (OSError, IndexError, ValueError):
            self.send_error(404)

    def answer(self, body, kind):
        self.send_response(200)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
