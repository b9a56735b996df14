#!/usr/bin/env python3
"""Writes the blank placeholder sprites (1x1 PNG) and silent placeholder clips (short WAV) under
Resources/ that the configs, the prefabs and the code name. An "atlas@name" sprite path is the file
atlas/name.png. Run once from anywhere; the output is committed."""
import glob, json, os, re, struct, zlib

RES = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "Resources")

# Sprites the code names itself (language images, eggs, the universal car).
# English's atlas language00 and Chinese's language01 hold the same names.
SPRITES = ["Textures/language0%d@%s" % (atlas, n) for atlas in (0, 1) for n in (
    "free", "level-up", "collected", "music", "sound", "language", "off_1", "on_1", "new-level",
    "no-money", "no-more-cultivate-dish", "no-place-on-the-track")] + [
    "Textures/UI@egg01", "Textures/UI@egg02",
    "Textures/carrierdisplay_scene01_02@carrierdisplay_scene01_lv-1"]


def png():
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data) & 0xffffffff)
    ihdr = struct.pack(">IIBBBBB", 1, 1, 8, 6, 0, 0, 0)
    return b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", ihdr) + chunk(b"IDAT", zlib.compress(b"\x00\x00\x00\x00\x00")) + chunk(b"IEND", b"")


def wav(seconds=0.1, rate=8000):
    data = b"\x00\x00" * int(seconds * rate)
    return (b"RIFF" + struct.pack("<I", 36 + len(data)) + b"WAVEfmt " + struct.pack("<IHHIIHH", 16, 1, 1, rate, rate * 2, 2, 16)
            + b"data" + struct.pack("<I", len(data)) + data)


def load(path):
    with open(os.path.join(RES, "Configs", path), encoding="utf-8") as f:
        return json.load(f)


# Car and shop images of the configs, and the clips of GameInfo.
for car in load("CarLevelInfo.asset")["curCarLevelInfos"]:
    SPRITES += [car["parkingCarImg"], car["racingCarImg"]]
SPRITES += [g["imagePath"] for g in load("ShopConfig.asset")["GoodsInfos"]]
CLIPS = load("GameInfo.asset")["AudioAssetLoadPaths"]

# Sprite fields of the prefabs ("sprite": "Textures/...").
for prefab in glob.glob(os.path.join(RES, "**", "*.prefab"), recursive=True):
    with open(prefab, encoding="utf-8") as f:
        SPRITES += re.findall(r'"sprite"\s*:\s*"([^"]+)"', f.read())

for path in sorted(set(p for p in SPRITES if p)):
    out = os.path.join(RES, path.replace("@", "/") + ".png")
    os.makedirs(os.path.dirname(out), exist_ok=True)
    with open(out, "wb") as f:
        f.write(png())
for path in sorted(set(CLIPS)):
    out = os.path.join(RES, path + ".wav")
    os.makedirs(os.path.dirname(out), exist_ok=True)
    with open(out, "wb") as f:
        f.write(wav())
print("%d sprites, %d clips" % (len(set(SPRITES)), len(set(CLIPS))))
