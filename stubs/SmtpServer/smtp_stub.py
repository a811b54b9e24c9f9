#!/usr/bin/env python3
"""Stand-in for the recipients' mail servers: a small SMTP server that knows its mailboxes
from a file (one address a line). RCPT TO a known mailbox gets 250, any other 550; nothing is
sent on.

usage: smtp_stub.py MAILBOXES_FILE [PORT] [ADDRESS]   (defaults: 25, 127.0.0.1)"""
import socketserver
import sys


class Handler(socketserver.StreamRequestHandler):
    def reply(self, line):
        self.wfile.write((line + "\r\n").encode())

    def handle(self):
        with open(sys.argv[1]) as f:
            mailboxes = {line.strip().lower() for line in f if line.strip()}
        self.reply("220 stub ESMTP ready")
        for raw in self.rfile:
            line = raw.decode(errors="replace").rstrip("\r\n")
            command = line[:4].upper()
            if command in ("HELO", "EHLO"):
                self.reply("250 stub")
            elif command == "MAIL":
                self.reply("250 OK")
            elif command == "RCPT":
                address = line.partition(":")[2].strip().strip("<>").lower()
                self.reply("250 OK" if address in mailboxes else "550 5.1.1 <%s>: user unknown" % address)
            elif command == "QUIT":
                self.reply("221 Bye")
                return
            else:
                self.reply("250 OK" if command in ("RSET", "NOOP") else "502 Command not implemented")


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    port = int(sys.argv[2]) if len(sys.argv) > 2 else 25
    address = sys.argv[3] if len(sys.argv) > 3 else "127.0.0.1"
    Server((address, port), Handler).serve_forever()
