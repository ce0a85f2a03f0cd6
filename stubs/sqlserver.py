# Stand-in for SQL Server, not SQL Server: runs the SQL files named on the command line
# into SQLite in memory and answers, on localhost:1433, the TDS that the service's SqlClient sends.
import socketserver, sqlite3, struct, sys

db = sqlite3.connect(':memory:', check_same_thread=False)
for f in sys.argv[1:]:
    db.executescript(open(f).read())
coll = bytes.fromhex('0904d00034')

def u16(s): return s.encode('utf-16le')
def done(n=0, st=0): return struct.pack('<BHHQ', 0xFD, st, 0, n)

class Tds(socketserver.StreamRequestHandler):
    def handle(self):
        msg = b''
        while h := self.rfile.read(8):
            t, st, n = struct.unpack('>BBH4x', h)
            msg += self.rfile.read(n - 8)
            if st & 1:
                out = self.reply(t, msg)
                for i in range(0, len(out), 4088):  # packets of at most 4096 bytes
                    p = out[i:i + 4088]
                    self.wfile.write(struct.pack('>BBHHH', 4, i + 4088 >= len(out), len(p) + 8, 0, 1) + p)
                msg = b''

    def reply(self, t, m):
        if t == 0x12:  # PRELOGIN: VERSION, and ENCRYPTION 2 (not supported)
            return struct.pack('>BHHBHHB', 0, 11, 6, 1, 17, 1, 255) + bytes(6) + b'\2'
        if t == 0x10:  # LOGIN7: LOGINACK, the collation, DONE
            ack = bytes.fromhex('0174000004') + bytes([6]) + u16('sqlite') + bytes(4)
            return struct.pack('<BH', 0xAD, len(ack)) + ack + bytes.fromhex('e308000705') + coll + b'\0' + done()
        m = m[struct.unpack_from('<I', m)[0]:]  # past ALL_HEADERS
        if t == 1:  # SQL batch: the text
            sql, params = m.decode('utf-16le'), {}
        else:  # RPC to sp_executesql: statement, declarations, then parameters
            vals, i = [], 6
            while i < len(m):
                name = m[i + 1:i + 1 + 2 * m[i]].decode('utf-16le')[1:]
                i += 2 + 2 * m[i]
                if m[i] == 0xE7:  # NVARCHAR
                    n = struct.unpack_from('<H', m, i + 8)[0]
                    vals.append((name, m[i + 10:i + 10 + n].decode('utf-16le')))
                    i += 10 + n
                else:  # INTN
                    n = m[i + 2]
                    vals.append((name, int.from_bytes(m[i + 3:i + 3 + n], 'little', signed=True)))
                    i += 3 + n
            sql, params = vals[0][1], dict(vals[2:])
        cur = db.execute(sql, params)
        rows = cur.fetchall()
        out = struct.pack('<BH', 0x81, len(cur.description))
        for c in cur.description:  # every column as nullable NVARCHAR(4000)
            out += struct.pack('<IHBH', 0, 1, 0xE7, 8000) + coll + bytes([len(c[0])]) + u16(c[0])
        for r in rows:
            out += b'\xd1' + b''.join(b'\xff\xff' if v is None else struct.pack('<H', len(u16(str(v)))) + u16(str(v)) for v in r)
        return out + done(len(rows), 0x10)

socketserver.ThreadingTCPServer.allow_reuse_address = True
socketserver.ThreadingTCPServer(('localhost', 1433), Tds).serve_forever()
