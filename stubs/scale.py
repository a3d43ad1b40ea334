#!/usr/bin/env python3
"""Stand-in scale: replaces a real label scale on the network for runs and tests on this machine.

It listens on a TCP address and port (default 127.0.0.1:20304) and prints, in hex, each byte a
client sends it, one line per read. It is written from the scale's side of the link only and uses
none of the project's packet builders or parsers.

    python3 stubs/scale.py [--host 127.0.0.1] [--port 20304]
"""
import argparse
import socket
import threading


def serve_client(conn, addr):
    with conn:
        while True:
            data = conn.recv(4096)
            if not data:
                break
            print("%s:%d %s" % (addr[0], addr[1], data.hex(" ")), flush=True)


def main():
    ap = argparse.ArgumentParser(description="stand-in label scale")
    ap.add_argument("--host", default="127.0.0.1")
    ap.add_argument("--port", type=int, default=20304)
    args = ap.parse_args()
    srv = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    srv.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    srv.bind((args.host, args.port))
    srv.listen(5)
    print("stand-in scale listening on %s:%d" % (args.host, args.port), flush=True)
    while True:
        conn, addr = srv.accept()
        threading.Thread(target=serve_client, args=(conn, addr), daemon=True).start()


if __name__ == "__main__":
    main()
