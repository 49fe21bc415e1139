# Generates the small data files of stubs/data (frames, audio, metadata). Run once; output is committed.
import zlib, struct, math, os, json, html
D = os.path.dirname(os.path.abspath(__file__))
def png(path, w, h, pix):
    raw = b''.join(b'\x00' + bytes(sum((pix(x, y) for x in range(w)), ())) for y in range(h))
    def chunk(t, d): return struct.pack('>I', len(d)) + t + d + struct.pack('>I', zlib.crc32(t + d) & 0xffffffff)
    open(path, 'wb').write(b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 2, 0, 0, 0)) + chunk(b'IDAT', zlib.compress(raw, 9)) + chunk(b'IEND', b''))
def frames(name, w, h, n, draw):
    os.makedirs(f'{D}/{name}', exist_ok=True)
    for i in range(n): png(f'{D}/{name}/frame{i:02d}.png', w, h, lambda x, y: draw(x, y, i))
def fisheye(x, y, i):
    cx, cy, r = 80, 80, 76
    d = math.hypot(x - cx, y - cy)
    if d > r: return (0, 0, 0)
    a = math.atan2(y - cy, x - cx) + i * math.pi / 8
    ring = int(d / 12) % 2
    return (60 + 120 * ring, 90 + int(60 * (1 + math.sin(4 * a))), 140 - 60 * ring)
def panoramic(x, y, i):
    sky = y < 30
    building = not sky and ((x + i * 8) // 24) % 3 == 0 and y > 20
    return (120, 170, 230) if sky and not building else ((90, 90, 100) if building else (70, 120, 60))
def normal(x, y, i):
    car = 20 + i * 25 <= x < 60 + i * 25 and 70 <= y < 95
    return (200, 30, 30) if car else ((90, 90, 90) if y > 60 else (150, 190, 220))
def ptz(x, y, i):
    ox, oy = 40 + i * 20, 60
    person = abs(x - ox) < 6 and abs(y - oy) < 16
    return (240, 220, 40) if person else ((60, 110, 50) if y > 50 else (140, 180, 220))
frames('fisheye', 160, 160, 4, fisheye)
frames('panoramic', 240, 80, 4, panoramic)
frames('normal', 160, 120, 4, normal)
frames('ptz', 160, 120, 4, ptz)

def wav(path, seconds, rate, f, bits=16):
    n = int(seconds * rate)
    if bits == 16:
        data = b''.join(struct.pack('<h', max(-32767, min(32767, int(f(i / rate) * 32767)))) for i in range(n))
    else:
        data = bytes(128 + int(round(f(i / rate) * 127)) for i in range(n))
    size = bits // 8
    hdr = b'RIFF' + struct.pack('<I', 36 + len(data)) + b'WAVEfmt ' + struct.pack('<IHHIIHH', 16, 1, 1, rate, rate * size, size, bits) + b'data' + struct.pack('<I', len(data))
    open(path, 'wb').write(hdr + data)
# 10 s: a 440 Hz tone for 3 s, then quiet; 75 s: loud 5-8 s, soft 10-14 s, silent the rest; 2 s of silence.
wav(f'{D}/tone.wav', 10, 8000, lambda t: 0.5 * math.sin(2 * math.pi * 440 * t) if t < 3 else 0.001 * math.sin(2 * math.pi * 50 * t))
wav(f'{D}/stretches.wav', 75, 1000, lambda t: (0.8 if 5 <= t < 8 else 0.1 if 10 <= t < 14 else 0) * math.sin(2 * math.pi * 125 * t), 8)
wav(f'{D}/silence.wav', 2, 8000, lambda t: 0, 8)

NS = 'xmlns:tt="http://www.onvif.org/ver10/schema" xmlns:wsnt="http://docs.oasis-open.org/wsn/b-2" xmlns:tns1="http://www.onvif.org/ver10/topics" xmlns:tnsaxis="http://www.example.com/event/topics"'
def event(topic, items, t='2020-01-01T00:00:00Z', source=True):
    data = ''.join(f'<tt:SimpleItem Name="{k}" Value="{html.escape(str(v))}"/>' for k, v in items)
    return (f'<tt:MetadataStream {NS}><tt:Event><wsnt:NotificationMessage><wsnt:Topic Dialect="http://www.onvif.org/ver10/tns/topicExpression/ConcreteSet">{topic}</wsnt:Topic>'
            f'<wsnt:Message><tt:Message UtcTime="{t}" PropertyOperation="Changed">' + ('<tt:Source><tt:SimpleItem Name="channel" Value="1"/></tt:Source>' if source else '') +
            f'<tt:Data>{data}</tt:Data></tt:Message></wsnt:Message></wsnt:NotificationMessage></tt:Event></tt:MetadataStream>')
def packets(path, period, lst):
    body = ''.join(f'\n  <packet offset="{o}"><![CDATA[{x}]]></packet>' for o, x in lst)
    open(path, 'w').write(f'<?xml version="1.0" encoding="utf-8"?>\n<!-- Metadata packets played in a loop every {period} s; offset in seconds. -->\n<packets period="{period}">{body}\n</packets>\n')
# Gate: a Cammra-type reader (VMMCR) reads ABC123 twice as one vehicle (carID groups the reads); Yard: container
# codes and a Vaxtor-type reader (ALPRv2) that reads XYZ789. Times in UtcTime are stamped by the playback source.
cam = 'tnsaxis:CameraApplicationPlatform/VMMCR'
plates = [(2, event(cam, [('carID', 1), ('text', 'ABC123'), ('country', 'SWE'), ('car_color', 'Red'), ('car_brand', 'Volvo'), ('car_model', 'V70'), ('car_type', 'Car'), ('carMoveDirection', 'in')])),
          (3, event(cam, [('carID', 1), ('text', 'ABC123'), ('country', 'SWE'), ('car_color', 'red'), ('car_brand', 'VOLVO'), ('car_model', 'V70'), ('car_type', 'Car'), ('carMoveDirection', 'in')]))]
packets(f'{D}/plates.xml', 60, plates)
conts = [('MSCU1234565', 'MSC', 'MSCU', '40ft', '42G1', 'Geneva', '3'), ('MAEU7654321', 'Maersk', 'MAEU', '20ft', '22G1', 'Copenhagen', '2')]
packets(f'{D}/containers.xml', 60, [(n * 30 + 5, event('tnsaxis:CameraApplicationPlatform/Analysis/Container',
    [('ContainerCode', c), ('Owner', o), ('OwnerCode', oc), ('Size', s), ('SizeCode', sc), ('CityCountry', cc), ('Validation', v)])) for n, (c, o, oc, s, sc, cc, v) in enumerate(conts)]
    + [(20, event('tnsaxis:CameraApplicationPlatform/Analysis/ALPRv2', [('plate', 'XYZ789'), ('country', 'Norway'), ('direction', '-1')]))])
track = []
for k in range(10):
    obj = {'objects': [{'id': 1, 'x': 0.2 + 0.06 * k, 'y': 0.4, 'width': 0.08, 'height': 0.2, 'tracking': k >= 3}],
           'zones': [{'polygon': [0.1, 0.1, 0.9, 0.1, 0.9, 0.9, 0.1, 0.9], 'ProfileId': 1, 'ZoneType': 0}]}
    track.append((k * 0.5, event('tnsaxis:CameraApplicationPlatform/PtzAutotracking/streamObjects', [('data', json.dumps(obj))], source=False)))
packets(f'{D}/tracking.xml', 5, track)
