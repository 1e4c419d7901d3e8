#!/usr/bin/env python3
"""Writes, as MonoGame .xnb files into the content folder given as the argument, the placeholder
content that MGCB cannot build here (the build runs this; see GP.csproj):

- the effects, as pass-through MGFX (OpenGL profile): each pass has only a pixel shader that draws
  the sprite texture times the vertex colour (a SpriteBatch keeps its own vertex shader), and the
  effect declares the techniques and parameters the code sets;
- SpriteSheet: a blank texture with a square entry for every name in SpriteSheetNames.txt;
- Emitters/<ParticleEffectType name>: the particle effects, in the format in the stand-in's
  ProjectMercury.ParticleEffectReader.
"""
import os
import struct
import sys
import zlib

HERE = os.path.dirname(os.path.abspath(__file__))
SIZE = 64


def int7(n):
    out = b''
    while n >= 0x80:
        out += bytes([n & 0x7f | 0x80])
        n >>= 7
    return out + bytes([n])


def text(s):
    data = s.encode('utf-8')
    return int7(len(data)) + data


def i32(*values):
    return struct.pack('<%di' % len(values), *values)


def write_xnb(root, name, readers, body):
    """An xnb file: header, type readers (version 0), no shared resources, object of reader 1."""
    data = int7(len(readers)) + b''.join(text(r) + i32(0) for r in readers) + int7(0) + int7(1) + body
    path = os.path.join(root, name + '.xnb')
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(b'XNBd' + bytes([5, 0]) + i32(10 + len(data)) + data)


# --- Effects ---------------------------------------------------------------------------------

PIXEL_SHADER = b'''#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
	gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
}
'''

SCALAR, VECTOR, OBJECT = 0, 1, 3
SINGLE, TEXTURE2D = 3, 7


def parameter(name, cls, typ, columns=0, elements=0):
    """class, type, name, semantic, no annotations, rows, columns, elements (unnamed), no members,
    then the zero value unless it is a texture or an array."""
    def head(n, rows):
        return bytes([cls, typ]) + text(n) + text('') + i32(0) + bytes([rows, columns])
    if typ == TEXTURE2D:
        return head(name, 0) + i32(0, 0)
    if elements:
        return head(name, 1) + i32(elements) + parameter('', cls, typ, columns) * elements + i32(0)
    return head(name, 1) + i32(0, 0) + struct.pack('<%df' % columns, *([0.0] * columns))


def effect(techniques, parameters):
    """MGFX version 10 for OpenGL: no constant buffers, one pixel shader whose sampler ps_s0 reads
    texture slot 0 (the parameter Texture, after the named ones), the parameters, and techniques
    of one pass each using that pixel shader and no vertex shader or states."""
    parameters = parameters + [parameter('Texture', OBJECT, TEXTURE2D)]
    shader = (b'\0' + i32(len(PIXEL_SHADER)) + PIXEL_SHADER + b'\1' + bytes([0, 0, 0, 0])
              + text('ps_s0') + bytes([len(parameters) - 1, 0, 0]))
    body = i32(0) + i32(1) + shader + i32(len(parameters)) + b''.join(parameters) + i32(len(techniques))
    for name in techniques:
        body += text(name) + i32(0) + i32(1) + text('Pass1') + i32(0) + i32(-1, 0) + bytes([0, 0, 0])
    key = struct.unpack('<i', struct.pack('<I', zlib.crc32(body)))[0]
    mgfx = b'MGFX' + bytes([10, 0]) + i32(key) + body + b'MGFX'
    return i32(len(mgfx)) + mgfx


def floats(*names):
    return [parameter(n, SCALAR, SINGLE, 1) for n in names]


EFFECTS = {
    'Shaders/Warp': (['WarpRender', 'WarpBuffer'],
                     [parameter('warpMap', OBJECT, TEXTURE2D)] + floats('growth', 'mag')
                     + [parameter('center', VECTOR, SINGLE, 2)]),
    'Shaders/Water': (['Water'], floats('delta', 'theta', 'horizon')),
    'Shaders/BloomExtract': (['BloomExtract'], floats('BloomThreshold')),
    'Shaders/GaussianBlur': (['GaussianBlur'], [parameter('SampleWeights', SCALAR, SINGLE, 1, 15),
                                                parameter('SampleOffsets', VECTOR, SINGLE, 2, 15)]),
    'Shaders/BloomCombine': (['BloomCombine'], floats('BloomIntensity', 'BaseIntensity', 'BloomSaturation',
                                                      'BaseSaturation')
                             + [parameter('BaseTexture', OBJECT, TEXTURE2D)]),
}

# --- Particle effects ------------------------------------------------------------------------

# File name (a ParticleEffectType name): ReleaseQuantity, Term (s), ReleaseSpeed (px/s), ReleaseScale
# (of the 64 px texture), ReleaseColour R, G, B. Gameplay effects are small bursts, the weather
# effects (Snow_01, Ash_01, HellSmoke_03) a few slow, long-lived particles.
BURST = (10, 0.6, 120.0, 0.2)
WEATHER = (2, 6.0, 20.0, 0.15)
EMITTERS = {
    'BombPuff_01': (12, 0.6, 150.0, 0.5, 230, 230, 230),
    'Gold_01': BURST + (255, 215, 0),
    'GerbilSparks_01': (8, 0.5, 140.0, 0.2, 255, 240, 150),
    'Fuse_01': (2, 0.3, 40.0, 0.12, 255, 160, 40),
    'Firework_01': (20, 1.0, 200.0, 0.2, 255, 80, 80),
    'Firework_02': (20, 1.0, 200.0, 0.2, 80, 160, 255),
    'SmokePuff_02_Dark': (6, 0.8, 60.0, 0.5, 70, 70, 70),
    'SmokePuff_03': (6, 0.8, 60.0, 0.5, 200, 200, 200),
    'BulletSparks_01': (5, 0.3, 160.0, 0.1, 255, 220, 120),
    'ScoreSparks_01': BURST + (255, 255, 160),
    'ScoreSparks_02': BURST + (160, 255, 160),
    'Happy_Stars_01': (6, 0.8, 80.0, 0.25, 255, 255, 100),
    'Happy_Blend_01': (6, 0.8, 80.0, 0.25, 255, 180, 220),
    'Happy_Hearts_01': (6, 0.8, 80.0, 0.25, 255, 80, 120),
    'ScoreSparks_NoCamera_01': BURST + (255, 255, 160),
    'ScoreSparks_NoCamera_02': BURST + (160, 255, 160),
    'Disintegrator_02': (16, 0.7, 100.0, 0.2, 150, 220, 255),
    'Disintegrator_03': (16, 0.7, 100.0, 0.2, 200, 150, 255),
    'Watermelon_01': (12, 0.8, 160.0, 0.2, 60, 170, 60),
    'Watermelon_02': (12, 0.8, 160.0, 0.2, 230, 60, 70),
    'Pumpkin_01': (12, 0.8, 160.0, 0.2, 255, 140, 0),
    'Pumpkin_02': (12, 0.8, 160.0, 0.2, 255, 200, 90),
    'FloraGrey_02': (8, 0.8, 100.0, 0.2, 160, 160, 160),
    'RopeSnap_01': (6, 0.4, 120.0, 0.15, 200, 170, 120),
    'Snow_01': WEATHER + (255, 255, 255),
    'Ash_01': WEATHER + (90, 90, 90),
    'HellSmoke_03': (2, 5.0, 25.0, 0.6, 120, 40, 30),
    'MenuMedalGold_01': BURST + (255, 215, 0),
    'MenuMedalSilver_01': BURST + (192, 192, 192),
    'MenuMedalBronze_01': BURST + (205, 127, 50),
    'MenuPointer_01': (4, 0.4, 40.0, 0.15, 255, 255, 255),
    'MenuStars_01': (8, 0.8, 90.0, 0.2, 255, 255, 150),
    'MenuStarsRing_01': (12, 0.8, 120.0, 0.2, 255, 255, 150),
}


def particle_effect(file_name, quantity, term, speed, scale, r, g, b):
    name = 'SparksNoCamera' if file_name.startswith('ScoreSparks_NoCamera') else file_name
    return (text(name) + text('Textures/Effects/explosion01') + i32(quantity)
            + struct.pack('<3f', term, speed, scale) + bytes([r, g, b, 255]))


# --- Sprite sheet ----------------------------------------------------------------------------

def sprite_sheet():
    """A white SIZE x SIZE Color texture (one level) as a nested object, then every entry."""
    with open(os.path.join(HERE, 'SpriteSheetNames.txt')) as f:
        names = [line.strip() for line in f if line.strip()]
    pixels = b'\xff' * (SIZE * SIZE * 4)
    body = int7(2) + i32(0, SIZE, SIZE, 1, len(pixels)) + pixels + i32(len(names))
    return body + b''.join(text(n) + i32(0, 0, SIZE, SIZE) for n in names)


def main(root):
    for name, (techniques, parameters) in EFFECTS.items():
        write_xnb(root, name, ['Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework'],
                  effect(techniques, parameters))
    write_xnb(root, 'SpriteSheet', ['SpriteSheetRuntime.SpriteSheetReader, Stubs',
                                    'Microsoft.Xna.Framework.Content.Texture2DReader, MonoGame.Framework'],
              sprite_sheet())
    for name, values in EMITTERS.items():
        write_xnb(root, 'Emitters/' + name, ['ProjectMercury.ParticleEffectReader, Stubs'],
                  particle_effect(name, *values))


if __name__ == '__main__':
    main(sys.argv[1])
