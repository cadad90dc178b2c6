#!/usr/bin/python3
# Stand-in for the update mirror's FTP server: Debian's pyftpdlib, which also answers SIZE in ASCII
# mode, as Mono's FtpWebRequest sends SIZE without TYPE I.
# Usage: ftp_server.py PORT ROOT USER PASSWORD
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


class Handler(FTPHandler):
    def ftp_SIZE(self, path):
        current_type, self._current_type = self._current_type, "i"
        try:
            return FTPHandler.ftp_SIZE(self, path)
        finally:
            self._current_type = current_type


if __name__ == "__main__":
    port, root, user, password = sys.argv[1:5]
    authorizer = DummyAuthorizer()
    authorizer.add_user(user, password, root, perm="elradfmwMT")
    Handler.authorizer = authorizer
    FTPServer(("127.0.0.1", int(port)), Handler).serve_forever()
