#!/usr/bin/env python3
"""Stand-in for the USB-serial LED status light.

light.py PATH makes a pseudo-terminal, links PATH to it and prints one line per 4-byte
frame received: red green blue brightness, as numbers. It runs until it is killed.
Mono opens the path only with the modemlines shim preloaded (see modemlines.c).
"""
import os
import pty
import sys
import tty

master, slave = pty.openpty()
tty.setraw(slave)
path = sys.argv[1]
if os.path.lexists(path):
    os.remove(path)
os.symlink(os.ttyname(slave), path)
frame = b""
while True:
    frame += os.read(master, 64)
    while len(frame) >= 4:
        print(*frame[:4], flush=True)
        frame = frame[4:]
