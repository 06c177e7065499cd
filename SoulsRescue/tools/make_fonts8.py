# Draws res/fonts8.png once (committed): the 8x8 glyph grid of BitmapFont.cs, 32x8 cells, cell n = char 32+n,
# glyphs taken from Debian's console font Lat15-VGA8 (package console-setup-linux), white on transparent.
import gzip, os
from pack_res import RES, png

psf = gzip.open("/usr/share/consolefonts/Lat15-VGA8.psf.gz").read()
assert psf[:2] == b"\x36\x04" and psf[3] == 8  # PSF1, 8 bytes a glyph, unicode table after 256 glyphs
glyph_of, table, i = {}, psf[4 + 256 * 8:], 0
for g in range(256):
    while True:
        u = table[i] | table[i + 1] << 8
        i += 2
        if u == 0xFFFF:
            break
        glyph_of.setdefault(u, g)
w, h = 256, 64
pixels = bytearray(w * h * 4)
for n in range(256):
    g = glyph_of.get(32 + n)
    if g is None:
        continue
    for row in range(8):
        bits = psf[4 + g * 8 + row]
        for col in range(8):
            if bits & (0x80 >> col):
                o = ((n // 32 * 8 + row) * w + n % 32 * 8 + col) * 4
                pixels[o:o + 4] = b"\xff\xff\xff\xff"
open(os.path.join(RES, "fonts8.png"), "wb").write(png(w, h, bytes(pixels)))
