# Writes the generated files of res/: each <name>.sheet from res/sheets/<name>.xml, fog.png and the silent sounds.
# A .sheet is int32 LE png size, int32 LE xml size, the PNG, then the UTF-8 XML (read by SpriteSheet.cs).
import os, struct, zlib, xml.etree.ElementTree as ET

RES = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "res")

SOUNDS = ["step00", "dooropen00", "doorclose00", "attack00", "drink00", "destroy00", "ignition00", "pickup00",
    "error00", "tp_end00", "tp00", "fireball00", "levelup00", "freeze00", "stairs00", "trapsfloor00", "write00",
    "blind00", "heartbeat00", "platedown00", "plateup00", "arrow01", "arrow_touch00", "chest00",
    "hit01", "hit02", "hit03", "hit04"] + ["magic%02d" % i for i in range(9)]

def png(w, h, pixels):
    # 8-bit RGBA, no filter on any row
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
    raw = b"".join(b"\0" + pixels[y * w * 4:(y + 1) * w * 4] for y in range(h))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", w, h, 8, 6, 0, 0, 0))
        + chunk(b"IDAT", zlib.compress(raw, 9)) + chunk(b"IEND", b""))

def sheet(xml_path):
    xml = open(xml_path, "rb").read()
    sprites = []
    for s in ET.fromstring(xml).iter("sprite"):
        a = lambda k, d: int(s.get(k) or d)
        gx, gy = a("gx", 32), a("gy", 32)
        rect = (a("x", 0) * gx, a("y", 0) * gy, a("w", 1) * gx, a("h", 1) * gy)
        # the texture also covers every frame (offsets in grid cells)
        right, bottom = rect[0] + rect[2], rect[1] + rect[3]
        for anim in s.iter("animation"):
            cols = [int(n) for n in (anim.get("lineframes") or "0").split(",")]
            rows = [int(n) for n in (anim.get("rowframes") or "0").split(",")]
            right = max(right, rect[0] + max(cols) * gx + rect[2])
            bottom = max(bottom, rect[1] + max(rows) * gy + rect[3])
        sprites.append((s.get("name"), rect, right, bottom))
    w = max(s[2] for s in sprites)
    h = max(s[3] for s in sprites)
    pixels = bytearray(w * h * 4)
    # blank art: each sprite a plain box of the sheet's colour with a darker edge; white sprites
    # (tinted by code) and the light blobs ("light_*") as the code uses them
    key = os.path.basename(xml_path)
    tint = [96 + (zlib.crc32(key.encode()) >> sh & 0x7f) for sh in (0, 8, 16)]
    for name, (x0, y0, rw, rh), _, _ in sprites:
        for y in range(y0, y0 + rh):
            for x in range(x0, x0 + rw):
                edge = x in (x0, x0 + rw - 1) or y in (y0, y0 + rh - 1)
                c = bytes(v // 2 if edge else v for v in tint) + b"\xff"
                if name == "white":
                    c = b"\xff" * 4
                elif name.startswith("light_"):
                    d = ((x - x0 - rw / 2 + 0.5) ** 2 + (y - y0 - rh / 2 + 0.5) ** 2) ** 0.5 / (rw / 2)
                    c = bytes([int(255 * max(0.0, 1 - d))] * 4)
                pixels[(y * w + x) * 4:(y * w + x) * 4 + 4] = c
    data = png(w, h, bytes(pixels))
    return struct.pack("<ii", len(data), len(xml)) + data + xml

def wav(samples=2205, rate=22050):
    # 16-bit mono PCM, silent
    data = b"\0\0" * samples
    return (b"RIFF" + struct.pack("<I", 36 + len(data)) + b"WAVEfmt "
        + struct.pack("<IHHIIHH", 16, 1, 1, rate, rate * 2, 2, 16) + b"data" + struct.pack("<I", len(data)) + data)

def write(path, data):
    with open(path, "wb") as f:
        f.write(data)

if __name__ == "__main__":
    for name in sorted(os.listdir(os.path.join(RES, "sheets"))):
        if name.endswith(".xml"):
            write(os.path.join(RES, name[:-4] + ".sheet"), sheet(os.path.join(RES, "sheets", name)))
    write(os.path.join(RES, "fog.png"), png(1024, 1024, bytes(1024 * 1024 * 4)))
    os.makedirs(os.path.join(RES, "sound"), exist_ok=True)
    for name in SOUNDS:
        write(os.path.join(RES, "sound", name + ".wav"), wav())
