# Packs res/shader/2DBasic.vert.glsl and 2DBasic.frag.glsl into res/shader/2DBasic.mgfx (MonoGame 3.8 OpenGL effect, MGFX version 10).
# Run: python3 tools/make_shader.py   (from SoulsRescue; standard library only)
import os
import struct
import zlib

SHADER_DIR = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "res", "shader")

# enum values read by MonoGame's Effect reader
CLASS_MATRIX, CLASS_OBJECT = 2, 3
TYPE_SINGLE, TYPE_TEXTURE2D = 3, 7
USAGE_POSITION, USAGE_COLOR, USAGE_TEXCOORD = 0, 1, 2
SAMPLER_2D = 0


def u8(v): return struct.pack("<B", v)
def i16(v): return struct.pack("<h", v)
def u16(v): return struct.pack("<H", v)
def i32(v): return struct.pack("<i", v)
def f32(v): return struct.pack("<f", v)


def string(s):
    # .NET BinaryWriter string: 7-bit encoded length, then UTF-8 bytes
    b = s.encode("utf-8")
    n = len(b)
    out = b""
    while n >= 0x80:
        out += u8((n & 0x7F) | 0x80)
        n >>= 7
    return out + u8(n) + b


def shader(is_vertex, code, samplers, cbuffers, attributes):
    out = u8(1 if is_vertex else 0) + i32(len(code)) + code
    out += u8(len(samplers))
    for name, texture_slot, parameter in samplers:
        # type, texture slot, sampler slot, no sampler state, uniform name, parameter index
        out += u8(SAMPLER_2D) + u8(texture_slot) + u8(texture_slot) + u8(0) + string(name) + u8(parameter)
    out += u8(len(cbuffers)) + b"".join(u8(c) for c in cbuffers)
    out += u8(len(attributes))
    for name, usage, index in attributes:
        # the location is looked up by name when the program links
        out += string(name) + u8(usage) + u8(index) + i16(0)
    return out


def parameter(cls, typ, name, rows, columns):
    # class, type, name, semantic, annotations, rows, columns, elements, struct members
    out = u8(cls) + u8(typ) + string(name) + string("") + i32(0) + u8(rows) + u8(columns) + i32(0) + i32(0)
    if typ == TYPE_SINGLE:
        out += f32(0.0) * (rows * columns)
    return out


def read(name):
    with open(os.path.join(SHADER_DIR, name), "rb") as f:
        return f.read()


def build(name):
    vert = read(name + ".vert.glsl")
    frag = read(name + ".frag.glsl")

    # constant buffer: uniform vec4 xProjection[4] filled from parameter 0 at offset 0
    body = i32(1) + string("xProjection") + i16(64) + i32(1) + i32(0) + u16(0)

    # shader 0 vertex, shader 1 pixel
    body += i32(2)
    body += shader(True, vert, [], [0],
                   [("position", USAGE_POSITION, 0), ("color", USAGE_COLOR, 0), ("texcoord", USAGE_TEXCOORD, 0)])
    body += shader(False, frag, [("xTexture", 0, 1)], [], [])

    # parameters: 0 xProjection, 1 xTexture
    body += i32(2)
    body += parameter(CLASS_MATRIX, TYPE_SINGLE, "xProjection", 4, 4)
    body += parameter(CLASS_OBJECT, TYPE_TEXTURE2D, "xTexture", 0, 0)

    # one technique with one pass: vertex shader 0, pixel shader 1, no blend/depth/rasterizer state
    body += i32(1) + string(name) + i32(0)
    body += i32(1) + string("P0") + i32(0) + i32(0) + i32(1) + u8(0) + u8(0) + u8(0)

    # the effect key caches the effect per device, so it comes from the content
    key = struct.unpack("<i", struct.pack("<I", zlib.crc32(body)))[0]
    header = b"MGFX" + u8(10) + u8(0) + i32(key)
    with open(os.path.join(SHADER_DIR, name + ".mgfx"), "wb") as f:
        f.write(header + body + b"MGFX")


if __name__ == "__main__":
    build("2DBasic")
