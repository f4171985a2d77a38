# Stand-in for the HIS's SQL Server, not a real one: it speaks just the TDS that Mono's SqlClient
# sends for AnitEntegrasyon.Kaydet, on 127.0.0.1:1433, one connection at a time, with the HIS tables
# (the SQL file given as its first argument) and the saved services (anit_islem) in SQLite.
import socket, sqlite3, struct, sys, uuid

db = sqlite3.connect(':memory:')
db.executescript(open(sys.argv[1]).read() + ';create table anit_islem(hasta_dosya_id, islem_id, doviz_kuru_id,'
                 ' kullanici_id, is_acil, primary key(hasta_dosya_id, islem_id));')


def done(token, status=0, count=0):
    return struct.pack('<BHHQ', token, status, 0, count)


def message(f):
    typ, status, data = None, 0, b''
    while not status & 1:
        head = f.read(8)
        if len(head) < 8:
            return None, None
        typ, status, length = struct.unpack('>BBH', head[:4])
        data += f.read(length - 8)
    return typ, data


def parameters(d, i):
    # RPC parameters from offset i: (name without @, value) pairs, in the order they were sent.
    found = []
    while i < len(d):
        n = d[i]
        name = d[i + 1:i + 1 + 2 * n].decode('utf-16-le').lstrip('@')
        i += 2 + 2 * n
        if d[i] == 0xE7:  # NVARCHAR: max length, collation, length, UTF-16LE text
            length = struct.unpack_from('<H', d, i + 8)[0]
            found.append((name, d[i + 10:i + 10 + length].decode('utf-16-le')))
            i += 10 + length
        else:  # GUIDN, INTN, BITN: max length, length, value
            raw = d[i + 3:i + 3 + d[i + 2]]
            found.append((name, str(uuid.UUID(bytes_le=raw)) if d[i] == 0x24 else int.from_bytes(raw, 'little', signed=True)))
            i += 3 + len(raw)
    return found


def answer(typ, d):
    if typ == 0x12:  # PRELOGIN: VERSION, then ENCRYPTION not supported
        return b'\x00\x00\x0b\x00\x06\x01\x00\x11\x00\x01\xff\x0f\x00\x00\x00\x00\x00\x02'
    if typ == 0x10:  # LOGIN7: collation, LOGINACK for TDS 7.4, DONE
        ack = b'\x01\x74\x00\x00\x04\x03' + 'HIS'.encode('utf-16-le') + b'\x0f\x00\x00\x00'
        return b'\xe3\x08\x00\x07\x05\x09\x04\xd0\x00\x34\x00\xad' + struct.pack('<H', len(ack)) + ack + done(0xFD)
    if typ != 0x03:
        return None
    i = struct.unpack_from('<I', d)[0]
    n = struct.unpack_from('<H', d, i)[0]
    proc = struct.unpack_from('<H', d, i + 2)[0] if n == 0xFFFF else d[i + 2:i + 2 + 2 * n].decode('utf-16-le')
    given = parameters(d, i + 6 if n == 0xFFFF else i + 4 + 2 * n)
    if proc == 10:  # sp_executesql: the statement, its declarations, then its values
        sql = given[0][1].replace('top 1 ', '', 1) + ' limit 1' if 'top 1 ' in given[0][1] else given[0][1]
        row = db.execute(sql, dict(given[2:])).fetchone()
        rows = b'\xd1\x10' + uuid.UUID(row[0]).bytes_le if row else b''
        return (b'\x81\x01\x00\x00\x00\x00\x00\x01\x00\x24\x10\x02' + 'ID'.encode('utf-16-le') + rows
                + done(0xFD, 0x10, 1 if row else 0))
    if proc == 'stp_anit_entegrasyon':
        values = dict(given)
        saved = db.execute('insert or ignore into anit_islem values (:prm_hasta_dosya_id, :prm_islem_id,'
                           ' :prm_doviz_kuru_id, :prm_kullanici_id, :prm_is_acil)', values).rowcount
        if saved:
            print(*values.values(), flush=True)
        return done(0xFF, 0x10, saved) + done(0xFE)
    return None


server = socket.create_server(('127.0.0.1', 1433))
while True:
    con, _ = server.accept()
    with con, con.makefile('rb') as f:
        while True:
            data = answer(*message(f))
            if data is None:
                break
            con.sendall(struct.pack('>BBHHBB', 4, 1, len(data) + 8, 0, 1, 0) + data)
