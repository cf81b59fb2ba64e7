#!/usr/bin/env python3
"""Stand-in for a Garmin GPS/fitness device on a serial or USB link (part 006's Device, through
its own SerialPort and USBPort classes).

It opens a pseudo-terminal and links it where the plug-in opens its port, then answers the Garmin
device protocol from a JSON file of runs (laps and track points):
  serial: DLE-framed packets with ACKs (A000 product data, A301 track log with D311/D301,
          A906 laps with D906); the plug-in opens "com<N>" in its working directory, so link
          ./com<N> to the terminal.
  usb:    12-byte-header packets without ACKs (runs, A906 laps with D907, A302 track log with
          D301 plus distance, heart rate and cadence); the plug-in opens the node named by
          GARMIN_USB_PORT.

    python3 garmin_device.py serial-device.json --link ./com3
    python3 garmin_device.py usb-device.json --usb --link /tmp/garmin-usb
    python3 garmin_device.py serial-device.json --stdio      (for a test's own port)

Mono's serial port sets the modem lines on open, which a pseudo-terminal refuses; start the
program with LD_PRELOAD=<this folder>/ptymodem.so (build: make -C <this folder>) so those calls
succeed on the terminal.
"""
import argparse, json, os, pty, select, struct, sys, time, tty, calendar

DLE, ETX = 0x10, 0x03
ACK, NACK = 6, 21
PID_COMMAND, PID_XFER_CMPLT, PID_RECORDS = 10, 12, 27
PID_TRK_DATA, PID_TRK_HDR, PID_LAP, PID_RUN = 34, 99, 149, 990
PID_PROTOCOL_ARRAY, PID_PRODUCT_RQST, PID_PRODUCT_DATA = 0xFD, 0xFE, 0xFF
CMD_ABORT, CMD_TRK, CMD_OFF, CMD_LAPS, CMD_RUNS = 0, 6, 8, 117, 450
EPOCH = calendar.timegm((1989, 12, 31, 0, 0, 0))


def semicircles(deg):
    return int(round(deg * 2 ** 31 / 180.0))


def device_time(iso):
    return calendar.timegm(time.strptime(iso, "%Y-%m-%dT%H:%M:%SZ")) - EPOCH


class Device:
    def __init__(self, data, usb, fd, out=None):
        self.data, self.usb, self.fd = data, usb, fd
        self.out = fd if out is None else out
        self.buf = b""

    # ---- link layer
    def read_bytes(self, n, timeout=None):
        while len(self.buf) < n:
            r, _, _ = select.select([self.fd], [], [], timeout)
            if not r:
                return None
            chunk = os.read(self.fd, 4096)
            if not chunk:
                return None
            self.buf += chunk
        out, self.buf = self.buf[:n], self.buf[n:]
        return out

    def read_escaped(self, n):
        out = b""
        while len(out) < n:
            b = self.read_bytes(1)
            if b[0] == DLE:
                self.read_bytes(1)
            out += b
        return out

    def receive(self, timeout=None):
        """Next packet from the host as (id, data), or None on timeout."""
        if self.usb:
            head = self.read_bytes(12, timeout)
            if head is None:
                return None
            pid, size = struct.unpack_from("<H", head, 4)[0], struct.unpack_from("<I", head, 8)[0]
            return pid, self.read_bytes(size) if size else b""
        while True:
            b = self.read_bytes(1, timeout)
            if b is None:
                return None
            if b[0] == DLE:
                break
        pid = self.read_bytes(1)[0]
        size = self.read_escaped(1)[0]
        payload = self.read_escaped(size)
        checksum = self.read_escaped(1)[0]
        self.read_bytes(2)  # DLE ETX
        if (pid + size + sum(payload) + checksum) & 0xFF:
            return pid, None
        return pid, payload

    def send(self, pid, payload=b""):
        if self.usb:
            os.write(self.out, struct.pack("<B3xH2xI", 20, pid, len(payload)) + payload)
            return
        body = bytes([len(payload)]) + payload
        body += bytes([(-(pid + sum(body))) & 0xFF])
        escaped = b"".join(bytes([c, c]) if c == DLE else bytes([c]) for c in body)
        os.write(self.out, bytes([DLE, pid & 0xFF]) + escaped + bytes([DLE, ETX]))
        if pid not in (ACK, NACK):
            # a serial device sends the next packet once this one is acknowledged
            while True:
                answer = self.receive(timeout=5)
                if answer is None or answer[0] in (ACK, NACK):
                    break

    def acknowledge(self, pid):
        if not self.usb:
            self.send(ACK, struct.pack("<H", pid))

    # ---- application layer
    def serve(self):
        while True:
            packet = self.receive()
            if packet is None:
                if self.out != self.fd:
                    return  # the host closed its end of stdin
                continue
            pid, payload = packet
            if pid in (ACK, NACK):
                continue
            if payload is None:
                self.send(NACK, struct.pack("<H", pid))
                continue
            self.acknowledge(pid)
            if pid == PID_PRODUCT_RQST:
                self.send_product()
            elif pid == PID_COMMAND and len(payload) >= 2:
                command = struct.unpack("<H", payload[:2])[0]
                if command == CMD_TRK:
                    self.transfer(self.track_packets(), command)
                elif command == CMD_LAPS:
                    self.transfer(self.lap_packets(), command)
                elif command == CMD_RUNS:
                    self.transfer(self.run_packets(), command)

    def send_product(self):
        name = self.data["product_name"].encode("ascii") + b"\0"
        self.send(PID_PRODUCT_DATA, struct.pack("<Hh", self.data["product_id"], self.data["software_version"]) + name)
        protocols = [("P", 0), ("L", 1), ("A", 10), ("A", 301), ("D", 310), ("D", 301), ("A", 906),
                     ("D", 907 if self.usb else 906)]
        self.send(PID_PROTOCOL_ARRAY, b"".join(struct.pack("<cH", t.encode(), n) for t, n in protocols))

    def transfer(self, packets, command):
        self.send(PID_RECORDS, struct.pack("<H", len(packets)))
        for pid, payload in packets:
            self.send(pid, payload)
        self.send(PID_XFER_CMPLT, struct.pack("<H", command))

    def points(self, run):
        start = device_time(run["start"])
        for p in run["track"]:
            yield dict(p, time=start + p["t"])

    def track_packets(self):
        packets = []
        for index, run in enumerate(self.data["runs"]):
            packets.append((PID_TRK_HDR, struct.pack("<HH", index, 0)))
            for p in self.points(run):
                record = struct.pack("<iiIf", semicircles(p["lat"]), semicircles(p["lon"]), p["time"], p["alt"])
                if self.usb:
                    record += struct.pack("<fBBB", p["dist"], p["hr"], p.get("cad", 0xFF), 0)
                else:
                    record += struct.pack("<fB", 1e25, 0)
                packets.append((PID_TRK_DATA, record))
        return packets

    def laps(self):
        """Each run's laps with their start time and first and last positions from the track."""
        for index, run in enumerate(self.data["runs"]):
            points = list(self.points(run))
            start = device_time(run["start"])
            for number, lap in enumerate(run["laps"]):
                end = start + lap["seconds"]
                inside = [p for p in points if start <= p["time"] <= end] or points[:1]
                last = number == len(run["laps"]) - 1
                yield index, last, start, lap, inside[0], inside[-1]
                start = end

    def lap_packets(self):
        packets = []
        for index, last, start, lap, first, final in self.laps():
            positions = struct.pack("<iiii", semicircles(first["lat"]), semicircles(first["lon"]),
                                    semicircles(final["lat"]), semicircles(final["lon"]))
            hundredths = int(lap["seconds"] * 100)
            if self.usb:
                packets.append((PID_LAP, struct.pack("<hhIIf4x", index, 0, int(start), hundredths, lap["meters"])
                                + positions + struct.pack("<hBBB", lap["calories"], 0, 0, 1 if lap.get("rest") else 0)))
            else:
                # a lap closing a run carries the run's track index; the others carry 255
                packets.append((PID_LAP, struct.pack("<IIf", int(start), hundredths, lap["meters"]) + positions
                                + struct.pack("<HB", lap["calories"], index if last else 255)))
        return packets

    def run_packets(self):
        packets, first = [], 0
        for index, run in enumerate(self.data["runs"]):
            last = first + len(run["laps"]) - 1
            packets.append((PID_RUN, struct.pack("<HHHBB", index, first, last, 0, 0)))
            first = last + 1
        return packets


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("data", help="JSON file of the device's runs")
    parser.add_argument("--usb", action="store_true", help="speak the USB packet framing")
    parser.add_argument("--link", help="symlink to create for the terminal")
    parser.add_argument("--stdio", action="store_true", help="speak on stdin/stdout instead of a terminal")
    args = parser.parse_args()
    with open(args.data) as f:
        data = json.load(f)
    if args.stdio:
        Device(data, args.usb, sys.stdin.fileno(), sys.stdout.fileno()).serve()
        return
    if not args.link:
        parser.error("--link or --stdio is needed")
    master, slave = pty.openpty()
    tty.setraw(slave)
    tty.setraw(master)
    if os.path.lexists(args.link):
        os.remove(args.link)
    os.symlink(os.ttyname(slave), args.link)
    print(args.link, "->", os.ttyname(slave), flush=True)
    try:
        Device(data, args.usb, master).serve()
    finally:
        os.remove(args.link)


if __name__ == "__main__":
    main()
