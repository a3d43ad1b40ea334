#!/usr/bin/env python3
"""Stand-in scale: replaces a real label scale for runs and tests on this machine.

It answers the library on its own. It is written from the scale's side of the link only, from the
wire format as the project's C# code builds and parses it (Cl5k, Cl5kJr, ScaleConfig);
it uses none of the project's packet builders or parsers. Every byte it receives is logged in hex
("<peer> > ..."), every byte it sends too ("<peer> < ...").

    python3 stubs/scale.py [--model 5200] [--version 1.89.1,1.8,3] [--host 127.0.0.1]
                           [--port 20304] [--udp-port N] [--serial /dev/pts/X | /tmp/x]
                           [--push HOST:PORT [--push-count N]]
                           [--sale plu=11,dept=1,weight=500,amount=1250,... ...]
                           [--label no=1,name=FORM1,width=320,height=200,form=TEXT ...]
                           [--plu-key KEY=PLU ...] [--param NO=VALUE ...]

What it holds: one memory per run (the scale's database), shared by the TCP and serial links:
the tables and PLUs downloaded to it, the sales it has made (--sale: PLU, department, weight,
quantity, amount, clerk, group, tax, hour) and when they were last cleared, the clock the PC set,
its label forms (--label), its key table (bench key pad; --plu-key puts PLUs on the keys of
category 1, page 1) and its parameters (its network addresses and print sizes, --param, W85A).

3000-7200 family (ASCII frames, every model but 5010):
  R88A\\n                           version: W8L<total>:V=..S=..W=..C=..M=<letters>.
  W89A0001,09L0001:..              reboot: C89A0001:O0001. and the link is closed
  W<cc>F<tt>,<no>L<len>:data BCC   table record (cc 20/30/32, e.g. W20F01 department, W20F02
                                   group, W20F06 tax) stored by table and number; C..:O0001\\n
  R<cc+1>F<tt>,<no>\\n              the stored record <no>, else the next one above it (so the
                                   upload-all iteration, which asks LastUploadNo+1, walks the
                                   table); past the last one R..:E99\\n (no data / end)
                                   (an ingredient's request R31F01,<no4><piece2> carries a piece
                                   count after the number; one piece is kept per record; past
                                   the last one it answers E96)
  C41F<cc+1>,<tt><no>\\n            delete one; C41F<cc>,<0><tt>\\n delete all; C<cmd>:O1\\n
                                   (a delete is acknowledged whether or not the record is held)
  W02A<plu>,<dept>L<len>:F=..      PLU fields stored by department and PLU (merged per field)
  R13F<dept><plu6>,00\\n            upload one: W02A..L..:N=<count>F=id.type,len:value.. BCC,
                                   N=FFFF when the PLU is not held
  R02F<dept><idx6>,00\\n            upload by index: the idx-th PLU of all held (ordered by department
                                   and PLU), N=0000 past the last one (end of the list)
  C43F13,<dept><plu6>\\n / C43A02\\n delete one PLU / all PLUs
  R43F<pp><tt>,<no>\\n              sales report record <no> (period pp, kind tt) from the sales:
                                   W43F<pp><tt>,<no6>L<len>:<fields> BCC (see report()); kind 03
                                   (PLU) numbers the PLUs sold 1.., then E=1. (end)
  C00F43,<pp><part>\\n             clears the sales (the report's reset time is now); C00F43:O01
  W45F01,00L<len>:Y=..M=..D=..h=..m=..s=.. the clock is set and logged; C45F01:O01\\n
  R57F<no>,<ss><bb>\\n             label <no>: section 01 its header, 02 block <bb> of its form
  C41F06,01\\n / C41F07,01<no4>\\n   delete all labels / label <no>; C41F06:O01\\n
  R04F<table>,0000\\n              key table: 0B function keys (FFFF, none held), 15 PLU keys
                                   of category 1 (W04F<type><table>,0000L<len>:<data> BCC)
  R85A<no4>\\n                     parameter: W85A<no4>,01L<len>:D=<n>.<value> BCC
  W85A<no4>,0001L<len>:D=<n>.<value> a parameter downloaded: its value is kept
  other W / C: acknowledged (W frames are kept raw); other R: R..:E99\\n
  a W frame whose BCC (XOR of the data) does not match is answered C..:EFE\\n and not stored
  the other master data is kept as tables too (sale message W20F03, symbol W20F05, discount key
  W20F09, nutrition W30F02, traceability W30F03, country W30F04, slaughter house W30F05, cutting
  hall W30F06, Korean traceability W30F07 and its grade W20F02, use W30F08, slaughter house
  W30F09, part W30F0A; store W32F01, customer W32F02, scroll message W32F03, clerk W32F04); an
  upload answers each in the field order and widths its parser reads (LAYOUTS), and past the
  last record traceability answers E82 (end without data)
  W09F<no>,<tt>L<len>:a=..b=..      discount of table tt (01 PLU discounts) by department a= and PLU
                                   b=; acknowledged O01; R10F<no>,<tt>\\n (tt 01, 02, 03 in turn)
                                   answers the tt-th discount held (W10F<no>,<tt>L<len4>:..), E99
                                   past the last; C41F09,<dept2><plu6>\\n deletes one, C41A10\\n all
5010 (binary frames: cmd(2) no(4) ',' len(2 LE) ':' body ':' sum CR, total len+13):
  RV...        version: WV, body class/model 5010/type/id/main/sub/data/name/nation
  WL, body 147+ (dept, plu, ...)   PLU stored as its body; GL ack with dept*1000000+plu
  WL, body 6 (dept, plu)           delete that PLU (0, 0: delete all); GL ack
  RL, body index                   WL reply: index + the index-th PLU body (all PLUs ordered by
                                   department and PLU); past the last the no-data answer: an
                                   error frame NL.. with code 99 at byte 14 (read as -99, end)
  R13F<dept><plu6>,00\\n            WL reply with that PLU, the no-data answer if not held
  RU, body request no.             sales report: 100000010 the last clear's time, 2/3/4xxxxxxxx
                                   department/group/hour totals, n the n-th PLU sold, past the
                                   last the no-data answer; WU clears the sales (GU ack)
  RF, id k, body form no.          label: id 0 its 128-byte file header, k block k of its form
  RK, body dept                    WK: dept, key type, the PLU keys of pages 1 and 2 (72 u32 each)
UDP (--udp-port): any datagram is answered with the 37-byte discovery reply 'S' 04 ... carrying
  this scale's address (--host) and TCP port (--port, big-endian at 22-23).
Serial (--serial PATH): the same protocol on a tty, e.g. one end of a socat pty pair
  (--port 0 leaves TCP off).
A model 7200's files (images, movies) go over FTP, which this stand-in does not serve.
Push (--push HOST:PORT): connects to the PC and sends sale transaction frames ('i', F070, sub 03,
  V1 record), printing the PC's answer to each.
"""
import argparse
import os
import select
import socket
import struct
import sys
import threading
import time
import tty

LOCK = threading.Lock()


def log(*parts):
    with LOCK:
        print(*parts, flush=True)


def hexs(data):
    return data.hex(" ")


def xor_bcc(data):
    bcc = 0
    for b in data:
        bcc ^= b
    return bcc


def sum_bcc(data):
    return sum(data) & 0xFF


# ----------------------------------------------------------------------------------------------
# Model and version as the scale reports them
# ----------------------------------------------------------------------------------------------

MODELS = (3000, 5000, 5200, 5210, 5500, 6000, 7200, 5010)

DEFAULT_VERSION = {5210: "3.01.1,1.8,3", 5500: "2.60.1,1.8,3", 7200: "3.01.1,1.8,3", 5010: "2.1.8,5,0"}


class Version:
    """'1.89.1,1.8,3' = firmware main.minor.sub, data version, nation (the program's own text)."""

    def __init__(self, text):
        fw, data, nation = text.split(",")
        parts = fw.split(".")
        self.main_digits = parts[0] + parts[1]          # "1" "89" -> "189" (ScaleConfig puts the dot back)
        self.sub_digits = parts[2] if len(parts) > 2 else "0"
        self.data_digits = data.replace(".", "")        # "1.8" -> "18"
        self.nation = int(nation)

    @property
    def main(self):
        return int(self.main_digits)


def model_letters(model, main):
    """M= letters VersionInfo.cs (Cl5k) turns back into the model number."""
    if model == 5500:
        return "CL" if main > 250 else "C5"
    letters = {3000: "CA", 5000: "CL", 5200: "C4", 5210: "C5", 6000: "C6", 7200: "C7"}[model]
    if (model == 5000 and main > 250) or (model == 5210 and main <= 300):
        log("warning: model %d with main version %d reads back as another model" % (model, main))
    return letters


def ascii_codes(digits):
    """'189' -> '313839': the parser reads the value as a decimal number and takes pairs - 30."""
    return "".join("%02X" % ord(c) for c in digits)


# ----------------------------------------------------------------------------------------------
# The scale's memory
# ----------------------------------------------------------------------------------------------

class Memory:
    def __init__(self):
        self.lock = threading.Lock()
        self.tables = {}     # (family "20", table "01") -> {number: data bytes}
        self.raw = {}        # other W frames: header text -> data bytes
        self.plu = {}        # (dept, plu) -> {field id: (type text, value bytes)}  (3000-7200)
        self.plu_body = {}   # (dept, plu) -> body bytes                            (5010)
        self.sales = []      # the sales made on the scale (--sale), each a Sale
        self.reset = time.localtime()   # when the sales were last cleared (start: the scale's start)
        self.clock = None    # the date and time the PC last set, as the scale got it
        self.labels = {}     # label form number -> Label (--label)
        self.params = {}     # parameter number -> value text (defaults, --param, W85A downloads)
        self.key_type = 1    # the key pad: 1 bench (48 keys a page)
        self.keys = {}       # key table (0B function keys, 15.. PLU keys of category 1..) -> bytes
        self.discounts = {}  # (discount table "01".."03", dept, plu) -> body bytes (3000-7200)


class Sale:
    """One sale the scale made: --sale plu=11,dept=1,weight=500,qty=0,amount=1250,clerk=2,group=3,tax=1,hour=9
    (weight in g, amount in the smallest unit; missing keys: dept 1, hour the start's hour, the rest 0)."""

    KEYS = ("plu", "dept", "weight", "qty", "amount", "clerk", "group", "tax", "hour")

    def __init__(self, text):
        given = dict(part.split("=", 1) for part in text.split(",") if part)
        unknown = set(given) - set(self.KEYS)
        if unknown:
            raise ValueError("unknown sale keys %s" % ", ".join(sorted(unknown)))
        defaults = {"dept": 1, "hour": time.localtime().tm_hour}
        for key in self.KEYS:
            setattr(self, key, int(given.get(key, defaults.get(key, 0))))


class Label:
    """A label form the scale holds: --label no=1,name=FORM1,width=320,height=200,form=TEXT
    (width and height in dots; the form's bytes are the text)."""

    def __init__(self, text):
        given = dict(part.split("=", 1) for part in text.split(",") if part)
        self.no, self.name = int(given.get("no", 1)), given.get("name", "FORM%s" % given.get("no", 1))
        self.width, self.height = int(given.get("width", 320)), int(given.get("height", 200))
        self.form = given.get("form", "").encode("latin-1")


def parameter(text):
    """--param NO=VALUE: a scale parameter and its value as the scale sends it (text)."""
    no, value = text.split("=", 1)
    return int(no), value


def totals(sales):
    """count, weight, quantity and amount of the sales."""
    return (len(sales), sum(s.weight for s in sales), sum(s.qty for s in sales), sum(s.amount for s in sales))


# Upload reply layout per table where the download order or width is not what the parser reads:
# key letter, kind ("str" = two hex digits of length, '.', the bytes; "str3" the same with three
# digits; "hexN" = N hex digits, '.'; "bareN" = N hex digits, no '.').
SHAPES = {
    ("20", "01"): [("D", "str"), ("K", "hex2")],    # department: Depart.cs reads D= first, then K=
    ("20", "02"): [("D", "str")],                   # group
    ("20", "06"): [("T", "hex2"), ("V", "hex6")],   # tax: Tax.cs reads V= as six hex digits
    ("20", "07"): [("D", "str"), ("T", "hex2"), ("V", "hex6")],   # tare: Tare.cs reads D=, T=, V=6
    ("20", "08"): [("D", "str"), ("F", "str"), ("N", "bare3"), ("T", "bare2")],  # barcode
    ("30", "01"): [("X", "hex2"), ("D", "str3")],   # ingredient: piece X=, then D= with 3 digits
    ("32", "06"): [("P", "str"), ("h", "hex6"), ("j", "hex6")],   # scanner map: h= and j= six digits
}


def split_fields(data, shape):
    """'K=05.D=05.FRUIT' -> {'K': b'05', 'D': b'FRUIT'}, using the shape to know the string keys."""
    kinds = dict(shape)
    fields, i = {}, 0
    while i < len(data):
        key = chr(data[i])
        if data[i + 1:i + 2] != b"=":
            raise ValueError("no '=' at %d" % i)
        dot = data.index(b".", i + 2)
        value = data[i + 2:dot]
        i = dot + 1
        if kinds.get(key, "").startswith("str"):
            n = int(value, 16)
            value = data[i:i + n]
            i += n
        fields[key] = value
    return fields


def shape_record(table, data):
    shape = SHAPES.get(table)
    if not shape:
        return data
    try:
        fields = split_fields(data, shape)
    except (ValueError, IndexError):
        return data
    out = b""
    for key, kind in shape:
        value = fields.pop(key, b"" if kind.startswith("str") else b"0")
        if kind.startswith("str"):
            out += b"%s=%0*X." % (key.encode(), 3 if kind == "str3" else 2, len(value)) + value
        else:
            out += b"%s=%0*X%s" % (key.encode(), int(kind[-1]), int(value, 16), b"." * (kind[:3] == "hex"))
    for key, value in fields.items():
        out += b"%s=%s." % (key.encode(), value)
    return out


def split_plu_fields(data):
    """'F=01.57,2:\\x01\\x00F=0A.53,5:APPLE' -> [(1, '57', b'\\x01\\x00'), (10, '53', b'APPLE')]."""
    fields, i = [], 0
    while i < len(data):
        if data[i:i + 2] != b"F=" or data[i + 4:i + 5] != b"." or data[i + 7:i + 8] != b",":
            raise ValueError("bad PLU field at %d" % i)
        fid = int(data[i + 2:i + 4], 16)
        ftype = data[i + 5:i + 7].decode()
        colon = data.index(b":", i + 8)
        n = int(data[i + 8:colon], 16)
        if colon + 1 + n > len(data):
            raise ValueError("PLU field at %d is shorter than its length" % i)
        fields.append((fid, ftype, data[colon + 1:colon + 1 + n]))
        i = colon + 1 + n
    return fields


# Upload reply layout of master-data tables whose parser reads the fields in another order or width
# than the download sends them, or repeats a key: (keys whose value is a length-prefixed string,
# [(key, kind)] in reply order, a '.' after every field). kind: "str", "hexN" (N hex digits and
# '.'), "raw" (the value as sent and '.'); a repeated key keeps its order. Fields not listed follow.
LAYOUTS = {
    ("32", "04"): ("PQR", [("L", "hex1"), ("P", "str"), ("Q", "str"), ("R", "str")], False),   # clerk
    ("32", "02"): ("PTQRS", [("C", "hex6"), ("P", "str"), ("Q", "str"), ("R", "str"), ("S", "str"),
                             ("T", "str")], False),                                           # customer
    ("30", "05"): ("D", [("D", "str"), ("C", "hex3")], False),                                # slaughter house
    ("30", "06"): ("D", [("D", "str"), ("C", "hex3")], False),                                # cutting hall
    ("32", "03"): ("S", [("S", "str"), ("E", "hex1"), ("A", "hex1"), ("B", "hex1"), ("w", "hex2"),
                         ("h", "raw"), ("i", "raw"), ("j", "raw"), ("k", "raw"), ("o", "hex2"),
                         ("p", "hex2"), ("q", "hex2"), ("r", "hex2")], False),                 # scroll message
    ("30", "02"): ("DSP", [("D", "str"), ("T", "hex2"), ("S", "str"), ("P", "str"),
                           ("Z", "raw")], False),                                             # nutrition
    ("30", "07"): ("DWBSFM", [("D", "str"), ("G", "hex2"), ("W", "str"), ("B", "str"), ("S", "str"),
                              ("Z", "raw"), ("F", "str")], True),                             # Korean traceability
}

# The answer past the last record, where a table's parser ends its upload on another code than 99.
END_CODES = {("30", "03"): "82"}                    # traceability: 82 is "end without data"


def layout_record(table, data):
    str_keys, order, filler = LAYOUTS[table]
    fields, i = [], 0
    while i < len(data):
        key = chr(data[i])
        if data[i + 1:i + 2] != b"=":
            return data
        dot = data.find(b".", i + 2)
        if dot < 0:
            return data
        value, i = data[i + 2:dot], dot + 1
        if key in str_keys:
            n = int(value, 16)
            value, i = data[i:i + n], i + n
        fields.append((key, value))
    rank = {key: n for n, (key, _) in enumerate(order)}
    kinds = dict(order)
    out = b""
    for key, value in sorted(fields, key=lambda f: rank.get(f[0], len(order))):
        kind = kinds.get(key, "raw")
        if key in str_keys:
            out += b"%s=%02X." % (key.encode(), len(value)) + value
        elif kind.startswith("hex"):
            out += b"%s=%0*X." % (key.encode(), int(kind[3:]), int(value, 16))
        else:
            out += b"%s=%s." % (key.encode(), value)
        out += b"." if filler else b""
    return out


# ----------------------------------------------------------------------------------------------
# 3000-7200 family: ASCII frames
# ----------------------------------------------------------------------------------------------

class AsciiScale:
    """One link's side of the 3000-7200 protocol. handle() returns (reply or None, close link)."""

    def __init__(self, memory, model, version):
        self.mem, self.model, self.ver = memory, model, version

    @staticmethod
    def next_frame(buf):
        """(frame, rest), or None while the frame is incomplete."""
        while buf[:1] in (b"\r", b"\n", b"\0"):
            buf = buf[1:]
        if not buf:
            return None
        if buf[:1] == b"W":
            colon = buf.find(b":")
            if colon < 0:
                return None if len(buf) < 64 else (buf, b"")
            head = buf[:colon]
            try:
                n = int(head[head.rindex(b"L") + 1:], 16)
            except ValueError:
                return buf[:colon + 1], buf[colon + 1:]
            total = colon + 1 + n + 1
            return None if len(buf) < total else (buf[:total], buf[total:])
        nl = buf.find(b"\n")
        if nl < 0:
            return None if len(buf) < 256 else (buf, b"")
        return buf[:nl + 1], buf[nl + 1:]

    def handle(self, frame):
        text = frame.rstrip(b"\r\n").decode("latin-1")
        if text.startswith("R88A"):
            return self.version_reply(), False
        if text.startswith("W89A"):
            log("reboot requested: acknowledging and dropping the link")
            return b"C89A0001:O0001.", True
        if text.startswith("W"):
            return self.write(frame), False
        if text.startswith("R13F"):
            return self.plu_one(int(text[4:6], 16), int(text[6:12], 16)), False
        if text.startswith("R02F"):
            return self.plu_by_index(int(text[4:6], 16), int(text[6:12], 16)), False
        if text.startswith("R43F"):
            return self.report(int(text[4:6], 16), int(text[6:8], 16), int(text[9:], 16)), False
        if text.startswith("R57F"):
            return self.label(int(text[4:6], 16), int(text[7:9], 16), int(text[9:11], 16)), False
        if text.startswith("R85A"):
            return self.parameter(int(text[4:8], 16)), False
        if text.startswith("R04F"):
            return self.key_table(int(text[4:6], 16)), False
        if text.startswith("C41F06") or text.startswith("C41F07"):
            return self.delete_label(text), False
        if text.startswith("R10F"):
            return self.discount(text), False
        if text[:1] == "R" and text[3:4] == "F" and "," in text:
            return self.read(text), False
        if text.startswith("C"):
            return self.delete(text), False
        if text.startswith("R"):
            return (text + ":E99\n").encode("latin-1"), False
        log("unknown request, not answered: %r" % frame)
        return None, False

    def version_reply(self):
        v = self.ver
        body = "V=%s.S=%s.W=%s.C=%d.M=%s." % (
            ascii_codes(v.main_digits), ascii_codes(v.sub_digits), ascii_codes(v.data_digits),
            v.nation, model_letters(self.model, v.main))
        total = len("W8L0000:") + len(body)
        return ("W8L%04X:" % total + body).encode("ascii")

    def write(self, frame):
        colon = frame.index(b":")
        head = frame[:colon].decode("latin-1")
        data, bcc = frame[colon + 1:-1], frame[-1]
        ack_head = "C" + head[1:head.rindex("L")]
        if xor_bcc(data) != bcc:
            log("BCC mismatch (got %02X, computed %02X): answering E FE" % (bcc, xor_bcc(data)))
            return (ack_head + ":EFE\n").encode("latin-1")
        if head.startswith("W45F01"):                         # the PC sets the clock: Y=..M=..D=..h=..m=..s=..
            return self.set_clock(data)
        with self.mem.lock:
            if head.startswith("W02A"):                      # W02A<plu:X5>,<dept:X2>L<len>
                plu, dept = int(head[4:9], 16), int(head[10:12], 16)
                try:
                    fields = split_plu_fields(data)
                except (ValueError, IndexError) as e:
                    log("PLU fields not understood (%s): answering E97" % e)
                    return (ack_head + ":E97\n").encode("latin-1")
                held = self.mem.plu.setdefault((dept, plu), {})
                for fid, ftype, value in fields:
                    held[fid] = (ftype, value)
                log("stored PLU dept %d no %d (%d fields)" % (dept, plu, len(fields)))
            elif head.startswith("W85A"):                    # W85A<no:X4>,0001L<len>:D=<n:X2>.<value>
                no = int(head[4:8], 16)
                self.mem.params[no] = data[5:5 + int(data[2:4], 16)].decode("latin-1")
                log("stored parameter %d = %s" % (no, self.mem.params[no]))
            elif head.startswith("W09F"):                    # W09F<no:X2>,<table>L<len>: discount
                body = dict(f.split("=", 1) for f in data.decode("latin-1").split(".") if "=" in f)
                key = (head[7:9], int(body["a"], 16), int(body["b"], 16))
                self.mem.discounts[key] = data
                log("stored discount %s dept %d no %d" % key)
                return (ack_head + ":O01\n").encode("latin-1")   # Discount.cs reads two digits
            elif head[3:4] == "F" and head[6:7] == ",":      # W<cc>F<tt>,<no>L<len>
                table = (head[1:3], head[4:6])
                no = int(head[7:head.rindex("L")], 16)
                self.mem.tables.setdefault(table, {})[no] = data
                log("stored W%sF%s record %d" % (table[0], table[1], no))
            else:
                self.mem.raw[head] = data
                log("stored %s (kept raw)" % head)
        return (ack_head + ":O0001\n").encode("latin-1")

    def label(self, no, section, block):
        """R57F<no:X2>,<section:X2><block:X2>: section 01 the header (60 bytes: form number at 36,
        width 38, height 40, name 42, form size 58), 02 block <block> of the form:
        N=<block>.D=<size>:<up to 512 bytes>, a shorter block is the last. R57F..:E99 when the
        scale holds no such label."""
        with self.mem.lock:
            held = self.mem.labels.get(no)
        if held is None:
            return b"R57F%02X:E99\n" % no
        if section == 1:
            data = bytearray(60)
            struct.pack_into("<hhh", data, 36, held.no, held.width, held.height)
            data[42:42 + 16] = held.name.encode("latin-1")[:16].ljust(16, b"\0")
            struct.pack_into("<h", data, 58, len(held.form))
            data = bytes(data)
        else:
            part = held.form[(block - 1) * 512:block * 512]
            data = b"N=%04X.D=%04X:" % (block, len(part)) + part
        log("label %d (%s) section %d block %d sent" % (no, held.name, section, block))
        return b"W57F%04X,%02X%02XL%04X:" % (no, section, block, len(data)) + data + bytes([xor_bcc(data)])

    def delete_label(self, text):
        """C41F06,01: delete every label; C41F07,01<no:X4>: delete that one."""
        with self.mem.lock:
            if text.startswith("C41F06"):
                self.mem.labels.clear()
                log("deleted all labels")
            else:
                self.mem.labels.pop(int(text[9:13], 16), None)
                log("deleted label %d" % int(text[9:13], 16))
        return (text[:6] + ":O01\n").encode("latin-1")

    def parameter(self, no):
        """R85A<no:X4>: W85A<no:X4>,01L<len>:D=<n:X2>.<value> BCC (the length at 12-15, as 005
        Parameter.cs reads it); R85A<no:X4>:00 for one it lacks."""
        with self.mem.lock:
            value = self.mem.params.get(no)
        if value is None:
            return b"R85A%04X:00\n" % no
        data = b"D=%02X.%s" % (len(value), value.encode("latin-1"))
        return b"W85A%04X,01L%04X:" % (no, len(data)) + data + bytes([xor_bcc(data)])

    def key_table(self, table):
        """R04F<table:X2>,0000: W04F<type:X2><table:X2>,0000L<len>:<data> BCC. Table 0B holds the
        function keys of both pages (256 words, FFFF = none), 15.. the PLU keys of category 1..
        (two pages of u32 PLU numbers, 48 a page on a bench key pad)."""
        with self.mem.lock:
            key_type, data = self.mem.key_type, self.mem.keys.get(table)
        if data is None:
            data = b"\xff" * 512 if table == 0x0B else bytes(2 * 48 * 4)
        return b"W04F%02X%02X,0000L%04X:" % (key_type, table, len(data)) + data + bytes([xor_bcc(data)])

    def set_clock(self, data):
        """W45F01,00L<len>:Y=YY.M=MM.D=DD.h=hh.m=mm.s=ss. (hex): the scale keeps the time it was sent."""
        fields = dict((part[:1], int(part[2:], 16)) for part in data.decode("latin-1").split(".") if part[1:2] == "=")
        with self.mem.lock:
            self.mem.clock = (2000 + fields["Y"], fields["M"], fields["D"], fields["h"], fields["m"], fields["s"])
        log("clock set to %04d-%02d-%02d %02d:%02d:%02d" % self.mem.clock)
        return b"C45F01:O01\n"

    def read(self, text):                                   # R<rr>F<tt>,<no>
        rr = int(text[1:3])
        family = "%02d" % (rr - 1 if rr % 2 else rr)
        table = (family, text[4:6])
        no = int(text[7:11] if table == ("30", "01") else text[7:], 16)   # ingredient: <no4><piece2>
        with self.mem.lock:
            records = self.mem.tables.get(table, {})
            found = sorted(n for n in records if n >= no)
            if not found:                                   # ingredient.cs ends on 96, others on 99
                return (text + (":E96\n" if table == ("30", "01") else ":E%s\n" % END_CODES.get(table, "99"))).encode("latin-1")
            no = found[0]
            data = layout_record(table, records[no]) if table in LAYOUTS else shape_record(table, records[no])
        if no > 0xFFF:
            log("warning: record number %X does not fit the 3-digit reply field" % no)
        head = "W%sF%s,%03XL%04X:" % (family, table[1], no, len(data))
        return head.encode("ascii") + data + bytes([xor_bcc(data)])

    def discount(self, text):                               # R10F<no:X4>,<table>
        """Discount.cs reads one record per reply and asks 01, 02, 03 in turn (its discounts 000,
        001, 002): the n-th discount held (by table, department and PLU) answers n; past the last E99."""
        table = text[9:11]
        with self.mem.lock:
            keys = sorted(self.mem.discounts)
            index = int(table, 16) - 1
            if not 0 <= index < len(keys):
                return (text + ":E99\n").encode("latin-1")
            data = self.mem.discounts[keys[index]]
        head = "W10F%s,%sL%04X:" % (text[4:8], table, len(data))   # Discount.cs reads four digits
        return head.encode("ascii") + data + bytes([xor_bcc(data)])

    def plu_reply(self, dept, plu, fields, count=None):
        data = b"N=%04X" % (len(fields) if count is None else count)
        for fid, (ftype, value) in fields:
            if fid == 0x63:
                data += b"F=%02X.%s,%04X:" % (fid, ftype.encode(), len(value)) + value
            else:
                value = value[:255]
                data += b"F=%02X.%s,%02X:" % (fid, ftype.encode(), len(value)) + value
        head = "W02A%05X,%02XL%04X:" % (plu, dept, len(data))
        return head.encode("ascii") + data + bytes([xor_bcc(data)])

    def plu_one(self, dept, plu):
        with self.mem.lock:
            held = self.mem.plu.get((dept, plu))
            if held is None:
                return self.plu_reply(dept, plu, [], 0xFFFF)
            return self.plu_reply(dept, plu, list(held.items()))

    def plu_by_index(self, dept, index):
        """The PC asks department 1 for "all" (CommManager GetPluData): the index walks every PLU held."""
        with self.mem.lock:
            keys = sorted(self.mem.plu)
            if index < 1 or index > len(keys):
                return self.plu_reply(dept, 0, [], 0)
            key = keys[index - 1]
            return self.plu_reply(key[0], key[1], list(self.mem.plu[key].items()))

    def report(self, period, kind, no):
        """R43F<period><kind>,<no>: record <no> of a sales report, from the sales the scale holds
        (--sale) since its last clear; every record ends with that clear's date and time (y=, h=).
        Kind 03 (PLU) numbers the PLUs sold 1.. in department order (D=, P=, n= count, V1= amount,
        W1= weight, Q1= quantity, C1= count), past the last one E=1. (end). 01 (scale): record 1 with
        ?=3 (a scale on its own, which ends the report) and N01=count,amount. W01=weight Q01=qty;
        02 (clerk <no>): the same fields for the clerk's sales. 05/06/07 (group, department, hour
        <no>): M=count,amount. W=weight Q=qty. 08 (tax <no>): Y<no>=<type><rate>,<amount>. with the
        type and rate of the tax record <no> the scale holds (W20F06), the amount of its sales."""
        with self.mem.lock:
            sales, reset = list(self.mem.sales), self.mem.reset
            tax = self.mem.tables.get(("20", "06"), {}).get(no)
        if kind == 3:
            keys = sorted({(s.dept, s.plu) for s in sales})
            no = max(no, 1)
            if no <= len(keys):
                count, weight, qty, amount = totals([s for s in sales if (s.dept, s.plu) == keys[no - 1]])
                body = "D=%02X.P=%06X.n=%X.V1=%X.W1=%X.Q1=%X.C1=%X." % (keys[no - 1] + (count, amount, weight, qty, count))
            else:
                body = "E=1."
        elif kind in (1, 2):
            count, weight, qty, amount = totals([s for s in sales if kind == 1 or s.clerk == no])
            body = ("?=3" if kind == 1 else "") + "N01=%X,%X.W01=%08X.Q01=%08X." % (count, amount, weight, qty)
        elif kind in (5, 6, 7):
            field = {5: "group", 6: "dept", 7: "hour"}[kind]
            count, weight, qty, amount = totals([s for s in sales if getattr(s, field) == no])
            body = "M=%X,%X.W=%08X.Q=%08X." % (count, amount, weight, qty)
        elif kind == 8:
            held = split_fields(tax, SHAPES[("20", "06")]) if tax else {}
            amount = totals([s for s in sales if s.tax == no])[3]
            body = "Y%02X=%X%X,%X." % (no, int(held.get("T", b"0"), 16) & 0xF, int(held.get("V", b"0"), 16), amount)
        else:
            body = ""
        body = (body + "y=%02X%02X%02X.h=%02X%02X%02X." % (reset.tm_year % 100, reset.tm_mon, reset.tm_mday,
                                                           reset.tm_hour, reset.tm_min, reset.tm_sec)).encode("ascii")
        head = "W43F%02X%02X,%06XL%04X:" % (period, kind, no, len(body))
        return head.encode("ascii") + body + bytes([xor_bcc(body)])

    def delete(self, text):
        cmd = text.split(",")[0]
        arg = text[len(cmd) + 1:]
        with self.mem.lock:
            if cmd == "C00F43":                              # clear the sales: <period:X2><part:X2>
                log("cleared %d sales (period %s, part %s)" % (len(self.mem.sales), arg[0:2], arg[2:4]))
                self.mem.sales, self.mem.reset = [], time.localtime()
                return (cmd + ":O01\n").encode("latin-1")
            if cmd == "C41F09":                              # one discount: <dept:X2><plu:X6>
                dept, plu = int(arg[0:2], 16), int(arg[2:], 16)
                for key in [k for k in self.mem.discounts if k[1:] == (dept, plu)]:
                    del self.mem.discounts[key]
                log("deleted discount dept %d no %d" % (dept, plu))
            elif cmd == "C41A10":                            # all discounts
                self.mem.discounts.clear()
                log("deleted all discounts")
            elif cmd == "C43F13":                            # one PLU: <dept:X2><plu:X6>
                self.mem.plu.pop((int(arg[0:2], 16), int(arg[2:], 16)), None)
                log("deleted PLU dept %d no %d" % (int(arg[0:2], 16), int(arg[2:], 16)))
            elif cmd in ("C43A02", "C43F48"):
                self.mem.plu.clear()
                log("deleted all PLUs")
            elif cmd[:3] in ("C41", "C00") and cmd[3:4] == "F" and arg:
                code = int(cmd[4:6])
                if code % 2:                                 # F21/F31/F33: <tt><no>
                    table = ("%02d" % (code - 1), arg[0:2])
                    self.mem.tables.get(table, {}).pop(int(arg[2:], 16), None)
                    log("deleted W%sF%s record %d" % (table[0], table[1], int(arg[2:], 16)))
                else:                                        # F20/F30/F32: [0]<tt>
                    table = ("%02d" % code, arg[-2:])
                    self.mem.tables.pop(table, None)
                    log("deleted all of W%sF%s" % table)
        # The PLU delete-all parser wants the line feed at byte 9: "C43A02:O1\n".
        return (cmd + ":O1\n").encode("latin-1")


# ----------------------------------------------------------------------------------------------
# 5010: binary frames
# ----------------------------------------------------------------------------------------------

# No data / end of the list: an error frame 'N' whose code byte (offset 14) is 99 comes out as -99
# (CL_ERR_SCALE_EMPTY_DATA), which upload-all takes as its end.
NO_DATA = 99


def jr_frame(cmd, no, body):
    """cmd(2) no(u32 LE) ',' len(u16 LE) ':' body ':' sum CR; the sum covers bytes 2 .. the last ':'."""
    frame = cmd + struct.pack("<I", no) + b"," + struct.pack("<H", len(body)) + b":" + body + b":"
    return frame + bytes([sum_bcc(frame[2:])]) + b"\r"


class JrScale:
    def __init__(self, memory, model, version):
        self.mem, self.model, self.ver = memory, model, version

    @staticmethod
    def next_frame(buf):
        while buf[:1] in (b"\r", b"\n", b"\0"):
            buf = buf[1:]
        if len(buf) < 2:
            return None
        if buf[:2] in (b"R1", b"R8") or (len(buf) >= 10 and (buf[6:7] != b"," or buf[9:10] != b":")):
            nl = buf.find(b"\n")                             # ASCII request (R13F.. upload one, R88A)
            return None if nl < 0 else (buf[:nl + 1], buf[nl + 1:])
        if len(buf) < 10:
            return None
        total = struct.unpack_from("<H", buf, 7)[0] + 13
        return None if len(buf) < total else (buf[:total], buf[total:])

    def error(self, code):
        return jr_frame(b"NL", 0, bytes(4) + bytes([code]))

    def version_reply(self):
        v = self.ver
        nation = {3: b"EU", 5: b"RU"}.get(v.nation, b"\0\0")
        body = struct.pack("<BHBHHHH", 1, 5010, 1, 0, v.main, int(v.sub_digits), int(v.data_digits))
        return jr_frame(b"WV", 0, body + b"CL" + nation)

    def plu_reply(self, no, index, body):
        return jr_frame(b"WL", no, struct.pack("<I", index) + body)

    def report(self, no, asked):
        """RU, request number: 100000010 the time of the last clear (6 bytes from offset 14); 200000000 +
        department, 300000000 + group, 400000000 + hour: that one's count, weight, quantity and amount
        (u32 each after the number); a smaller number n the n-th PLU sold (dept * 1000000 + PLU,
        then count, weight, quantity, amount), past the last one the no-data answer (the end)."""
        with self.mem.lock:
            sales, reset = list(self.mem.sales), self.mem.reset
        if asked == 100000010:
            stamp = (reset.tm_year % 100, reset.tm_mon, reset.tm_mday, reset.tm_hour, reset.tm_min, reset.tm_sec)
            return jr_frame(b"WU", no, struct.pack("<I6B", asked, *stamp))
        if asked > 200000000:
            field = {2: "dept", 3: "group", 4: "hour"}.get(asked // 100000000)
            if field:
                count, weight, qty, amount = totals([s for s in sales if getattr(s, field) == asked % 100000000])
                return jr_frame(b"WU", no, struct.pack("<5I", asked, count, weight, qty, amount))
        keys = sorted({(s.dept, s.plu) for s in sales})
        if not 1 <= asked <= len(keys):
            return self.error(NO_DATA)
        count, weight, qty, amount = totals([s for s in sales if (s.dept, s.plu) == keys[asked - 1]])
        dept, plu = keys[asked - 1]
        return jr_frame(b"WU", no, struct.pack("<6I", asked, dept * 1000000 + plu, count, weight, qty, amount))

    def label(self, block, form_no):
        """RF, id 0: the label file's 128-byte header (form number at 26, width 28, height 30, name 32,
        form size 48) after the form number; id k: block k of the form, 256 bytes, a shorter one last."""
        with self.mem.lock:
            held = self.mem.labels.get(form_no)
        if held is None:
            return self.error(NO_DATA)
        if block == 0:
            data = bytearray(128)
            struct.pack_into("<hhh", data, 26, held.no, held.width, held.height)
            data[32:48] = held.name.encode("latin-1")[:16].ljust(16, b"\0")
            struct.pack_into("<i", data, 48, len(held.form))
        else:
            data = held.form[(block - 1) * 256:block * 256]
        log("label %d (%s) block %d sent" % (form_no, held.name, block))
        return jr_frame(b"WF", block, struct.pack("<I", form_no) + bytes(data))

    def handle(self, frame):
        if frame[6:7] != b"," or frame[9:10] != b":":
            text = frame.rstrip(b"\r\n").decode("latin-1")
            if text.startswith("R13F"):
                key = (int(text[4:6], 16), int(text[6:12], 16))
                with self.mem.lock:
                    if key not in self.mem.plu_body:
                        return self.error(NO_DATA), False
                    return self.plu_reply(0, 0, self.mem.plu_body[key]), False
            if text.startswith("R88A"):
                return self.version_reply(), False
            log("unknown request, not answered: %r" % frame)
            return None, False
        cmd, no = frame[:2], struct.unpack_from("<I", frame, 2)[0]
        body = frame[10:-3]
        if sum_bcc(frame[2:-2]) != frame[-2]:
            log("checksum mismatch: answering error FE")
            return self.error(0xFE), False
        if cmd == b"RV":
            return self.version_reply(), False
        with self.mem.lock:
            if cmd == b"WL" and len(body) == 6:
                dept, plu = struct.unpack_from("<HI", body)
                if dept == 0 and plu == 0:
                    self.mem.plu_body.clear()
                    log("deleted all PLUs")
                else:
                    self.mem.plu_body.pop((dept, plu), None)
                    log("deleted PLU dept %d no %d" % (dept, plu))
                return jr_frame(b"GL", no, struct.pack("<I", dept * 1000000 + plu)), False
            if cmd == b"WL" and len(body) >= 6:
                dept, plu = struct.unpack_from("<HI", body)
                self.mem.plu_body[(dept, plu)] = body
                log("stored PLU dept %d no %d (%d-byte body)" % (dept, plu, len(body)))
                return jr_frame(b"GL", no, struct.pack("<I", dept * 1000000 + plu)), False
            if cmd == b"RL" and len(body) >= 4:
                index = struct.unpack_from("<I", body)[0]
                keys = sorted(self.mem.plu_body)
                if not 1 <= index <= len(keys):
                    return self.error(NO_DATA), False
                return self.plu_reply(no, index, self.mem.plu_body[keys[index - 1]]), False
        if cmd == b"RU" and len(body) >= 4:
            return self.report(no, struct.unpack_from("<I", body)[0]), False
        if cmd == b"WU":
            with self.mem.lock:
                log("cleared %d sales" % len(self.mem.sales))
                self.mem.sales, self.mem.reset = [], time.localtime()
            return jr_frame(b"GU", no, struct.pack("<II", 100000000, 1)), False
        if cmd == b"RF" and len(body) >= 4:
            return self.label(no, struct.unpack_from("<I", body)[0]), False
        if cmd == b"RK" and len(body) >= 4:
            with self.mem.lock:
                plus = self.mem.keys.get(0x15, bytes(2 * 48 * 4))
            pages = plus[:48 * 4].ljust(72 * 4, b"\0") + plus[48 * 4:].ljust(72 * 4, b"\0")
            return jr_frame(b"WK", no, body[:4] + pages), False
        log("frame %r not handled here: acknowledged" % cmd)
        return jr_frame(b"G" + cmd[1:2], no, bytes(4)), False


# ----------------------------------------------------------------------------------------------
# Links
# ----------------------------------------------------------------------------------------------

def make_protocol(args, memory):
    cls = JrScale if args.model == 5010 else AsciiScale
    return cls(memory, args.model, Version(args.version))


def serve_stream(name, recv, send, proto):
    """Reads bytes, answers each complete request. Returns when the peer goes or a reboot drops the link."""
    buf = b""
    while True:
        data = recv()
        if not data:
            return
        log("%s > %s" % (name, hexs(data)))
        buf += data
        while True:
            got = proto.next_frame(buf)
            if got is None:
                break
            frame, buf = got
            try:
                reply, close = proto.handle(frame)
            except (ValueError, IndexError, struct.error) as e:
                log("%s: request not understood (%s): %r" % (name, e, frame))
                reply, close = None, False
            if reply:
                log("%s < %s" % (name, hexs(reply)))
                send(reply)
            if close:
                return


def serve_tcp_client(conn, addr, args, memory):
    name = "%s:%d" % addr
    with conn:
        try:
            serve_stream(name, lambda: conn.recv(4096), conn.sendall, make_protocol(args, memory))
        except OSError as e:
            log("%s: %s" % (name, e))
    log("%s: link closed" % name)


def serve_tcp(args, memory):
    srv = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    srv.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    srv.bind((args.host, args.port))
    srv.listen(5)
    log("stand-in scale %d (%s) listening on %s:%d" % (args.model, args.version, args.host, args.port))
    while True:
        conn, addr = srv.accept()
        threading.Thread(target=serve_tcp_client, args=(conn, addr, args, memory), daemon=True).start()


def discovery_reply(args):
    """The 37 bytes ScaleConfig.InterpreterUDPData reads; ports big-endian."""
    ip = socket.inet_aton(args.host if args.host != "0.0.0.0" else "127.0.0.1")
    return (b"\x53\x04" + b"\x01\x00"                        # header, version
            + bytes([0x02, 0, 0, 0, (args.port >> 8) & 0xFF, args.port & 0xFF])   # MAC
            + ip + ip + socket.inet_aton("255.0.0.0")         # scale IP, gateway, netmask
            + struct.pack(">HH", args.port, 0) + bytes(4)     # TCP port, aport, aip
            + struct.pack(">HH", 0, 0) + bytes(3))            # cport, dport, exptime, baud, cfg


def serve_udp(args):
    sock = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    sock.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    sock.bind((args.host, args.udp_port))
    log("answering discovery on UDP %s:%d" % (args.host, args.udp_port))
    reply = discovery_reply(args)
    while True:
        data, addr = sock.recvfrom(2048)
        log("udp %s:%d > %s" % (addr[0], addr[1], hexs(data)))
        sock.sendto(reply, addr)
        log("udp %s:%d < %s" % (addr[0], addr[1], hexs(reply)))


def serve_serial(args, memory):
    fd = os.open(args.serial, os.O_RDWR | os.O_NOCTTY)
    tty.setraw(fd)
    log("serving the serial line %s" % args.serial)

    def recv():
        while True:
            select.select([fd], [], [])
            try:
                data = os.read(fd, 4096)
            except OSError:                   # the other end of the pty is not open yet
                time.sleep(0.2)
                continue
            if data:
                return data
            time.sleep(0.05)

    while True:                               # a reboot on a serial line only starts a new session
        serve_stream(args.serial, recv, lambda b: os.write(fd, b), make_protocol(args, memory))


# ----------------------------------------------------------------------------------------------
# Sale transaction push ('i' frame, command 00, F070, sub 03: text header + 56-byte V1 record)
# ----------------------------------------------------------------------------------------------

def sale_frame(args, ticket):
    ip = socket.inet_aton(args.host if args.host != "0.0.0.0" else "127.0.0.1").hex().upper()
    head = "^=%02X.*=%02X.$=1.&=%s.@=%04X.?=3.C=00.#=01.T=%04X." % (
        args.scale_id, args.push_dept, ip, args.port, ticket)
    weight, price = 1000, 2500
    rec = bytearray(56)
    rec[0], rec[1], rec[3] = 1, args.scale_id, 0x10          # type, scale id, status: label
    rec[5] = args.push_dept
    struct.pack_into("<I", rec, 6, args.push_plu)
    struct.pack_into("<I", rec, 16, weight)
    struct.pack_into("<I", rec, 24, price)
    struct.pack_into("<I", rec, 28, weight * price // 1000)
    struct.pack_into("<I", rec, 38, ticket)                  # transaction counter
    struct.pack_into("<I", rec, 48, ticket)                  # ticket number
    data = head.encode("ascii") + bytes(rec)
    return b"i00F070,03L%03X:" % len(data) + data + bytes([xor_bcc(data)])


def push_sales(args):
    host, port = args.push.rsplit(":", 1)
    with socket.create_connection((host, int(port)), timeout=5) as sock:
        for ticket in range(1, args.push_count + 1):
            frame = sale_frame(args, ticket)
            log("push %s < %s" % (args.push, hexs(frame)))
            sock.sendall(frame)
            sock.settimeout(args.push_wait)
            try:
                answer = sock.recv(4096)
            except socket.timeout:
                answer = None
            if answer:
                log("push %s > %s" % (args.push, hexs(answer)))
                log("check-in answer: %r" % answer)
            else:
                log("check-in answer: none within %.1f s" % args.push_wait)
            if ticket < args.push_count:
                time.sleep(args.push_interval)


def default_parameters(args):
    """The parameters the scale starts with: its network addresses (1910 address, 1911 gateway,
    1912 netmask, 1914/1916 remote, 1920/1921 DNS, as decimal numbers of the address bytes read
    little-endian) and its print sizes (1753-1761 label, ticket and calibration width, height and
    gap, 1774 intensity, 1777 pre-print length)."""
    def number(ip):
        return str(struct.unpack("<I", socket.inet_aton(ip))[0])
    host = args.host if args.host != "0.0.0.0" else "127.0.0.1"
    params = {1910: number(host), 1911: number(host), 1912: number("255.0.0.0"), 1914: "0",
              1916: "0", 1920: "0", 1921: "0", 1774: "10", 1777: "0"}
    for no, value in zip(range(1753, 1762), ("60", "40", "2", "58", "80", "3", "60", "40", "2")):
        params[no] = value
    return params


def main():
    ap = argparse.ArgumentParser(description="stand-in label scale (see the module text)")
    ap.add_argument("--model", type=int, default=5200, choices=MODELS)
    ap.add_argument("--version", help="firmware,data,nation as the program shows it "
                    "(default 1.89.1,1.8,3; 5210/7200 3.01.1,1.8,3; 5500 2.60.1,1.8,3; 5010 2.1.8,5,0)")
    ap.add_argument("--host", default="127.0.0.1", help="address to listen on and to report")
    ap.add_argument("--port", type=int, default=20304, help="TCP port (0: no TCP listener)")
    ap.add_argument("--udp-port", type=int, help="answer the discovery scan on this UDP port")
    ap.add_argument("--serial", help="serve this tty (e.g. one end of a socat pty pair)")
    ap.add_argument("--push", metavar="HOST:PORT", help="push sale transactions to the PC and exit")
    ap.add_argument("--push-count", type=int, default=1)
    ap.add_argument("--push-interval", type=float, default=0.5)
    ap.add_argument("--push-wait", type=float, default=3.0, help="seconds to wait for each answer")
    ap.add_argument("--push-plu", type=int, default=1)
    ap.add_argument("--push-dept", type=int, default=1)
    ap.add_argument("--scale-id", type=int, default=1)
    ap.add_argument("--label", action="append", default=[], type=Label, metavar="no=1,name=FORM1,...",
                    help="a label form the scale holds (repeat for more): no, name, width, height, form")
    ap.add_argument("--param", action="append", default=[], type=parameter, metavar="NO=VALUE",
                    help="a scale parameter's value (repeat for more)")
    ap.add_argument("--plu-key", action="append", default=[], metavar="KEY=PLU",
                    help="a PLU key of category 1, page 1 (keys 1..48 of the bench key pad)")
    ap.add_argument("--sale", action="append", default=[], type=Sale, metavar="plu=11,dept=1,...",
                    help="a sale the scale has made (repeat for more): plu, dept, weight, qty, amount, "
                         "clerk, group, tax, hour")
    args = ap.parse_args()
    if args.version is None:
        args.version = DEFAULT_VERSION.get(args.model, "1.89.1,1.8,3")
    Version(args.version)                     # fail early on a malformed version

    if args.push:
        push_sales(args)
        return
    memory = Memory()
    memory.sales = list(args.sale)
    memory.labels = dict((label.no, label) for label in args.label)
    memory.params = default_parameters(args)
    memory.params.update(args.param)
    for key in args.plu_key:
        plus = bytearray(memory.keys.get(0x15, bytes(2 * 48 * 4)))
        struct.pack_into("<I", plus, (int(key.split("=")[0]) - 1) * 4, int(key.split("=")[1]))
        memory.keys[0x15] = bytes(plus)
    workers = []
    if args.udp_port:
        workers.append(threading.Thread(target=serve_udp, args=(args,), daemon=True))
    if args.serial:
        workers.append(threading.Thread(target=serve_serial, args=(args, memory), daemon=True))
    for w in workers:
        w.start()
    if args.port:
        serve_tcp(args, memory)
    else:
        while True:
            time.sleep(3600)


if __name__ == "__main__":
    try:
        main()
    except KeyboardInterrupt:
        sys.exit(0)
