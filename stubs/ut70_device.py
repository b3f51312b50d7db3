#!/usr/bin/env python3
"""Stand-in for the ALIENTEK UT70 USB power tester; it is not the device.

It lays out <root>/sys/class/hidraw/hidraw0/device/uevent and <root>/dev/hidraw0,
a link to a raw pseudo-terminal, so that the library's HID layer, with
UT70_HID_ROOT=<root>, finds and opens it like a hidraw node. It reads the 65-byte
output reports (report ID 0 first), answers them from its state in the form that
ATKUT70.ParseFrame reads, and every 100 ms sends a CVData report of its own.

    python3 stubs/ut70_device.py [options] [command ...]

With a command, it runs it with UT70_HID_ROOT set and ends with its exit code;
else it serves until stopped.
"""
import argparse
import fcntl
import os
import pty
import select
import shutil
import signal
import struct
import subprocess
import sys
import tempfile
import termios
import time
import tty

REPORT = 64
PIN, VER, FACE_DATA, CV_DATA, FAST_CHARGE, FAST_CHARGE_DES, PRECISE_RECORDS = 0x00, 0x02, 0x03, 0x08, 0x20, 0x21, 0x70
PROTOCOLS = {0: "BC1.2", 1: "QC2.0", 2: "QC3.0", 3: "FCP", 4: "SCP", 5: "AFC", 9: "PD"}
BACKLOG = 8 * REPORT  # readings wait at most this long for a reader, then are dropped


def frame(function, data):
    body = bytes([0xEE, function, len(data)]) + bytes(data)
    return (body + bytes([sum(body) & 0xFF])).ljust(REPORT, b"\0")


class Tester:
    def __init__(self, options):
        self.options = options
        self.screen, self.mode, self.colour, self.theme = 0, 0, 1, 0
        self.pin = 1
        self.rate = 0
        self.protocol, self.selector = 0, 0

    def answer(self, function, data):
        """The reports that answer one request."""
        if function == PIN:
            self.pin = data[0]
            return [frame(PIN, [0, self.pin])]
        if function == VER:
            text = self.options.text.encode("ascii")[:8].ljust(8)
            return [frame(VER, bytes([0, 0, self.options.version, 0]) + text)]
        if function == FACE_DATA:
            if any(data[1:4]):
                self.screen = data[0]
            return [frame(FACE_DATA, [self.screen, self.mode, self.colour << 2 | self.theme])]
        if function == FAST_CHARGE:
            if data[0] == 1:
                self.protocol, self.selector = data[1], data[2]
            name = "%s %d" % (PROTOCOLS.get(self.protocol, "?"), self.selector)
            return [frame(FAST_CHARGE, bytes([0, self.protocol]) + struct.pack("<i", self.selector)),
                    frame(FAST_CHARGE_DES, bytes([self.protocol, 1]) + name.encode("ascii"))]
        if function == PRECISE_RECORDS:
            if data[0] == 1:
                self.rate = data[1]
            return [frame(PRECISE_RECORDS, [0, self.rate])]
        return []

    def readings(self):
        o = self.options
        n = 5 if self.rate >= 4 else 1
        data = struct.pack("<5f", *[o.volts] * n + [0.0] * (5 - n))
        data += struct.pack("<5f", *[o.amps] * n + [0.0] * (5 - n))
        data += struct.pack("<5H", *[round(o.dplus * 10000)] * n + [0] * (5 - n))
        data += struct.pack("<5H", *[round(o.dminus * 10000)] * n + [0] * (5 - n))
        return frame(CV_DATA, data)


def requests(pending):
    """Takes the whole 65-byte output reports off pending; yields (function, data) of each sound frame."""
    while len(pending) >= REPORT + 1:
        report = bytes(pending[1:REPORT + 1])
        del pending[:REPORT + 1]
        if report[0] != 0xEE or report[2] > REPORT - 5:
            continue
        length = report[2]
        if sum(report[:3 + length]) & 0xFF == report[3 + length] and report[4 + length] == 0xFF:
            yield report[1], report[3:3 + length]


def main():
    parser = argparse.ArgumentParser(description="Stand-in for the UT70 USB power tester.")
    parser.add_argument("--root", help="folder to lay sys/ and dev/ in (default: a new temporary one)")
    parser.add_argument("--volts", type=float, default=5.0)
    parser.add_argument("--amps", type=float, default=1.0)
    parser.add_argument("--dplus", type=float, default=0.6, help="D+ volts")
    parser.add_argument("--dminus", type=float, default=0.6, help="D- volts")
    parser.add_argument("--version", type=int, default=1, help="version byte")
    parser.add_argument("--text", default="UT70V1.0", help="8-character version text")
    parser.add_argument("command", nargs=argparse.REMAINDER)
    options = parser.parse_args()

    root = options.root or tempfile.mkdtemp(prefix="ut70-")
    master, slave = pty.openpty()
    tty.setraw(slave)  # the stand-in keeps this end open, so the tester outlives a disconnect
    fcntl.fcntl(master, fcntl.F_SETFL, fcntl.fcntl(master, fcntl.F_GETFL) | os.O_NONBLOCK)
    sysfs = os.path.join(root, "sys/class/hidraw/hidraw0/device")
    os.makedirs(sysfs, exist_ok=True)
    os.makedirs(os.path.join(root, "dev"), exist_ok=True)
    with open(os.path.join(sysfs, "uevent"), "w") as f:
        f.write("HID_ID=0003:000019F5:00006666\nHID_NAME=ALIENTEK ATK-UT70\nHID_UNIQ=UT70-0001\n")
    node = os.path.join(root, "dev/hidraw0")
    if os.path.lexists(node):
        os.remove(node)
    os.symlink(os.ttyname(slave), node)
    print("ready", root, flush=True)

    def stop(*_):
        if not options.root:
            shutil.rmtree(root, ignore_errors=True)
        sys.exit(0)
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)

    def send(report, backlog):
        waiting = struct.unpack("i", fcntl.ioctl(slave, termios.FIONREAD, b"\0" * 4))[0]
        if waiting + REPORT <= backlog:
            try:
                os.write(master, report)
            except BlockingIOError:
                pass

    child = None
    if options.command:
        child = subprocess.Popen(options.command, env=dict(os.environ, UT70_HID_ROOT=root))
    tester = Tester(options)
    pending = bytearray()
    tick = time.monotonic()
    while child is None or child.poll() is None:
        ready, _, _ = select.select([master], [], [], max(0.0, tick - time.monotonic()))
        if ready:
            pending += os.read(master, 4096)
            for function, data in requests(pending):
                for report in tester.answer(function, data):
                    send(report, 4096 - REPORT)
        if time.monotonic() >= tick:
            send(tester.readings(), BACKLOG)
            tick = max(tick + 0.1, time.monotonic())
    code = child.returncode
    if not options.root:
        shutil.rmtree(root, ignore_errors=True)
    sys.exit(code)


if __name__ == "__main__":
    main()
