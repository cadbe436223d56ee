#!/usr/bin/env python3
"""Stand-in for the GSM modem of the server's serial SMS sender (SMSSenderProjectDevice).

Opens a pty and links its slave to PATH (the server's 'Soros port' setting), then answers the
SLDAXE frames the server sends (STX, length, data, sum, xor, ETX; data = command, address,
packet id, payload): the ID request 0x12 with an 18-byte ID, the SMS request 0x50 with a first
data byte of 1 (sent). Each received SMS (phone number, text) is appended to LOG as one line.
usage: gsm_modem.py PATH LOG
"""
import os, sys, tty

STX, ETX = 0x02, 0x03

def frame(data):
    return bytes([STX, len(data)]) + bytes(data) + bytes([sum(data) & 0xFF, _xor(data), ETX])

def _xor(data):
    x = 0
    for b in data:
        x ^= b
    return x

def answer(packet, log):
    cmd, addr, pid = packet[0], packet[1], packet[2]
    if cmd == 0x12:  # ID: device id 1, hardware 1.0.0, software 1, build 1, date 2024.01.01 00:00:00
        return frame([cmd + 1, addr, pid] + [1, 0, 0, 0, 1, 0, 0, 1, 1, 0, 0, 0, 24, 1, 1, 0, 0, 0])
    if cmd == 0x50:  # SMS: 20 bytes phone number, 158 bytes text
        text = lambda b: b.split(b'\0')[0].decode('latin-1')
        with open(log, 'a') as f:
            f.write('%s\t%s\n' % (text(packet[3:23]), text(packet[23:181])))
        return frame([cmd + 1, addr, pid, 1])
    return None

def main(path, log):
    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.lexists(path):
        os.remove(path)
    os.symlink(os.ttyname(slave), path)
    buf = b''
    while True:
        buf += os.read(master, 4096)
        while True:
            start = buf.find(bytes([STX]))
            if start < 0:
                buf = b''
                break
            buf = buf[start:]
            if len(buf) < 2 or len(buf) < buf[1] + 5:
                break
            n = buf[1]
            data = buf[2:2 + n]
            if buf[2 + n] == sum(data) & 0xFF and buf[3 + n] == _xor(data) and buf[4 + n] == ETX and n >= 3:
                reply = answer(data, log)
                if reply:
                    os.write(master, reply)
                buf = buf[5 + n:]
            else:
                buf = buf[1:]

if __name__ == '__main__':
    main(sys.argv[1], sys.argv[2])
