# Stand-in for the hand reader itself, which no machine here has. Listens on 127.0.0.1 port 3001 as
# the reader at address 0 and answers the line requests of stubs/RdrAccess.cs, one connection after
# another, until it is stopped. Usage: python3 stubs/reader.py FILE, where FILE holds the reader's
# information in the program's CSV layout: the header line, then one row.
import socketserver
import sys

with open(sys.argv[1]) as source:
    row = source.read().splitlines()[1]


class Reader(socketserver.StreamRequestHandler):
    def handle(self):
        for line in self.rfile:
            request = line.decode().split()
            if request == ["0", "STATUS"]:
                reply = "OK"
            elif request == ["0", "INFO"]:
                reply = row
            else:
                reply = "ERROR"
            self.wfile.write((reply + "\n").encode())


socketserver.TCPServer.allow_reuse_address = True
socketserver.TCPServer(("127.0.0.1", 3001), Reader).serve_forever()
