#!/usr/bin/env python3
# Stand-in for the web database's SQL Server: speaks as much TDS as Mono's SqlClient needs and runs
# each SQL batch on one in-memory SQLite database shared by all connections.
# Usage: tds_server.py PORT DATABASE [FILE.sql ...]
import re
import socketserver
import sqlite3
import struct
import sys
import threading

COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])
PACKET_SIZE = 4096

lock = threading.Lock()
connections = {}  # spid -> (hostname, program_name, loginame, database)
next_spid = [51]
database_name = sys.argv[2]
db = sqlite3.connect(":memory:", check_same_thread=False, isolation_level=None)
db.execute("ATTACH DATABASE ':memory:' AS sys")
db.execute("CREATE TABLE sys.tables (name, object_id)")
db.execute("CREATE TABLE sys.sysprocesses (spid, hostname, program_name, loginame, dbid)")
db.create_function("db_id", 1, lambda name: 5 if name is not None and name.lower() == database_name.lower() else None)
for path in sys.argv[3:]:
    with open(path) as f:
        db.executescript(f.read())


def us_varchar(text):
    data = text.encode("utf-16-le")
    return struct.pack("<H", len(text)) + data


def b_varchar(text):
    return bytes([len(text)]) + text.encode("utf-16-le")


def token(kind, body):
    return bytes([kind]) + struct.pack("<H", len(body)) + body


def done(status, count=0):
    return b"\xfd" + struct.pack("<HHQ", status, 0xC1, count)


def error(message):
    body = struct.pack("<iBB", 50000, 1, 16) + us_varchar(message) + b_varchar("tds_server") + b_varchar("") + struct.pack("<i", 1)
    return token(0xAA, body) + done(0x0002)


def refresh_system_tables():
    db.execute("DELETE FROM sys.tables")
    db.execute("INSERT INTO sys.tables SELECT name, rowid FROM main.sqlite_master WHERE type = 'table'")
    db.execute("DELETE FROM sys.sysprocesses")
    for spid, (host, program, login, database) in connections.items():
        db.execute("INSERT INTO sys.sysprocesses VALUES (?, ?, ?, ?, db_id(?))", (spid, host, program, login, database))


def result_set(cursor):
    rows = cursor.fetchall()
    names = [d[0] for d in cursor.description]
    kinds = []
    for i in range(len(names)):
        value = next((row[i] for row in rows if row[i] is not None), None)
        kinds.append(int if isinstance(value, int) else float if isinstance(value, float) else str)
    meta = [struct.pack("<H", len(names))]
    for name, kind in zip(names, kinds):
        meta.append(struct.pack("<IH", 0, 0x0001))
        if kind is int:
            meta.append(b"\x26\x08")
        elif kind is float:
            meta.append(b"\x6d\x08")
        else:
            meta.append(b"\xe7" + struct.pack("<H", 8000) + COLLATION)
        meta.append(b_varchar(name))
    out = [b"\x81" + b"".join(meta)]
    for row in rows:
        out.append(b"\xd1")
        for value, kind in zip(row, kinds):
            if kind is str:
                out.append(b"\xff\xff" if value is None else struct.pack("<H", len(str(value)) * 2) + str(value).encode("utf-16-le"))
            elif value is None:
                out.append(b"\x00")
            else:
                out.append(b"\x08" + (struct.pack("<q", value) if kind is int else struct.pack("<d", value)))
    out.append(done(0x0010, len(rows)))
    return b"".join(out)


def run_batch(sql):
    # A catalog before sys. names this one database: [TordarixWeb].sys.Tables is sys.Tables.
    sql = re.sub(r"(\[(?:[^\]]|\]\])*\]|\w+)\.(?=sys\.)", "", sql, flags=re.IGNORECASE)
    with lock:
        try:
            refresh_system_tables()
            cursor = db.execute(sql)
            if cursor.description is None:
                return done(0x0010, max(cursor.rowcount, 0))
            return result_set(cursor)
        except sqlite3.Error as ex:
            return error(str(ex))


class Handler(socketserver.BaseRequestHandler):
    def read_message(self):
        kind, payload = None, []
        while True:
            header = self.read_exact(8)
            if header is None:
                return None, None
            kind, status, length = header[0], header[1], struct.unpack(">H", header[2:4])[0]
            payload.append(self.read_exact(length - 8))
            if status & 0x01:
                return kind, b"".join(payload)

    def read_exact(self, count):
        data = b""
        while len(data) < count:
            chunk = self.request.recv(count - len(data))
            if not chunk:
                return None
            data += chunk
        return data

    def send(self, payload):
        packets, packet_id = [], 1
        for start in range(0, max(len(payload), 1), PACKET_SIZE - 8):
            part = payload[start:start + PACKET_SIZE - 8]
            last = start + PACKET_SIZE - 8 >= len(payload)
            packets.append(struct.pack(">BBHHBB", 0x04, 0x01 if last else 0x00, len(part) + 8, 0, packet_id % 256, 0) + part)
            packet_id += 1
        self.request.sendall(b"".join(packets))

    def login(self, data):
        def field(offset):
            start, length = struct.unpack("<HH", data[offset:offset + 4])
            return data[start:start + length * 2].decode("utf-16-le")
        database = field(68) or database_name
        with lock:
            self.spid = next_spid[0]
            next_spid[0] += 1
            connections[self.spid] = (field(36), field(48), field(40), database)
        env_collation = token(0xE3, b"\x07" + bytes([len(COLLATION)]) + COLLATION + b"\x00")
        env_database = token(0xE3, b"\x01" + b_varchar(database) + b_varchar("master"))
        login_ack = token(0xAD, b"\x01" + bytes([0x74, 0x00, 0x00, 0x04]) + b_varchar("Microsoft SQL Server") + bytes([15, 0, 7, 208]))
        return env_collation + env_database + login_ack + done(0)

    def handle(self):
        self.spid = None
        try:
            while True:
                kind, data = self.read_message()
                if kind is None:
                    return
                if kind == 0x12:
                    # PRELOGIN: VERSION, then ENCRYPTION 0x02 (not supported), so no TLS follows.
                    self.send(b"\x00\x00\x0b\x00\x06\x01\x00\x11\x00\x01\xff" + bytes([15, 0, 7, 208, 0, 0]) + b"\x02")
                elif kind == 0x10:
                    self.send(self.login(data))
                elif kind == 0x01:
                    headers = struct.unpack("<I", data[:4])[0]
                    self.send(run_batch(data[headers:].decode("utf-16-le")))
                elif kind == 0x06:
                    self.send(done(0x0020))
                else:
                    self.send(error("Only SQL batches are supported by this stand-in."))
        finally:
            with lock:
                connections.pop(self.spid, None)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    Server(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
