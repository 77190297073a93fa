#!/usr/bin/env python3
"""Stand-in for GFADS, the simulator side: sends each argument as one UDP datagram, a public
method name of MapForm and its argument, to the port MFDGPS reads, for trying the program by hand.

    python3 stubs/gfads.py 5500 "SetSpeedFactor 46.5" "SetOffsetX 6.9" "SetTimerRunning True"

The datagrams go to 127.0.0.1 unless --host names another address.
"""
import argparse
import socket
import time

parser = argparse.ArgumentParser()
parser.add_argument("port", type=int)
parser.add_argument("calls", nargs="+")
parser.add_argument("--host", default="127.0.0.1")
parser.add_argument("--pause", type=float, default=0.2, help="seconds between datagrams")
options = parser.parse_args()
with socket.socket(socket.AF_INET, socket.SOCK_DGRAM) as sender:
    for call in options.calls:
        sender.sendto(call.encode("ascii"), (options.host, options.port))
        time.sleep(options.pause)
