#!/usr/bin/env python3
# Stand-in for the desk serial RFID card reader that the display's RFIDReaderWatcher polls
# (App.config KartyaOlvasoSorosPortNev / KartyaOlvasoSorosPortBitsebesseg). It opens a pty,
# links its slave to LINK (default /tmp/ttyRFID) and answers each anticollision request
# (AA BB 06 00 00 00 02 02 04 04) with the card number given on the command line, framed as
# the watcher reads it: AA BB 0A, then 11 bytes whose bytes 6..9 are the number (little
# endian) and whose last byte is the XOR of the 10 before it. The request frame
# (AA BB 06 00 00 00 01 02 26 25) gets no answer. Runs until killed, or for SECONDS if given.
# usage: rfidreader.py CARDNUMBER [LINK] [SECONDS]
# Under Mono, SerialPort.Open also sets RTS, which a pty refuses: run mono with
# LD_PRELOAD=ptymodem.so (ptymodem.c beside this file) so the watcher can open LINK.
import os, pty, select, struct, sys, time, tty

REQ2 = bytes([0xAA, 0xBB, 0x06, 0x00, 0x00, 0x00, 0x02, 0x02, 0x04, 0x04])

def frame(card):
    body = bytes([0x00, 0x00, 0x00, 0x02, 0x02, 0x00]) + struct.pack('<I', card)
    x = 0
    for b in body:
        x ^= b
    return bytes([0xAA, 0xBB, 0x0A]) + body + bytes([x])

def main():
    card = int(sys.argv[1])
    link = sys.argv[2] if len(sys.argv) > 2 else '/tmp/ttyRFID'
    until = time.time() + float(sys.argv[3]) if len(sys.argv) > 3 else None
    master, slave = pty.openpty()
    tty.setraw(slave)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    print(link, '->', os.ttyname(slave), flush=True)
    buf = b''
    try:
        while until is None or time.time() < until:
            r, _, _ = select.select([master], [], [], 0.2)
            if not r:
                continue
            buf += os.read(master, 256)
            while REQ2 in buf:
                buf = buf[buf.index(REQ2) + len(REQ2):]
                os.write(master, frame(card))
            buf = buf[-len(REQ2):]
    finally:
        os.remove(link)

if __name__ == '__main__':
    main()
