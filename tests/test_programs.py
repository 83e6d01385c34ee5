"""Runs the built programs under Mono, each test with HOME in its own temporary folder."""
import os, socket, subprocess, sys, time
import xml.etree.ElementTree as ET
from datetime import datetime
from pathlib import Path
from zoneinfo import ZoneInfo

ROOT = Path(__file__).resolve().parent.parent
FIND = ROOT / "002_FindCSSPath/bin/Debug/net48/FindCSSPath.exe"
CHECK = ROOT / "001_AvailabilityCheck/bin/Debug/net48/AvailabilityCheck.exe"
PARENT = "system/gameconfigstore/parents/64753325aa71fbb13b3a7299a86b676cbf41c6b5"


def run(home, *args, **env):
    return subprocess.run([str(a) for a in args], env=dict(os.environ, HOME=str(home), **env),
                          stdin=subprocess.DEVNULL, capture_output=True, text=True, timeout=60)


def stored(home, key):
    path = home / ".mono/registry/CurrentUser" / key / "values.xml"
    return {v.get("name"): v.text or "" for v in ET.parse(path).getroot()} if path.exists() else {}


def free_port():
    with socket.socket() as s:
        s.bind(("127.0.0.1", 0))
        return s.getsockname()[1]


def test_find_stores_first_counter_strike_source_path(tmp_path):
    css = [r"D:\Steam\steamapps\common\Counter-Strike Source\hl2.exe", r"E:\Games\Counter-Strike Source\hl2.exe"]
    run(tmp_path, sys.executable, ROOT / "stubs/gameconfigstore.py", r"C:\Games\Half-Life 2\hl2.exe", "", *css)
    run(tmp_path, "mono", FIND)
    assert stored(tmp_path, "software/samplevendor")["CSSPath"] == css[0]


def test_find_stores_empty_path_without_game_config_store(tmp_path):
    run(tmp_path, "mono", FIND)
    assert stored(tmp_path, "software/samplevendor")["CSSPath"] == ""


def test_find_prints_error_when_parent_has_no_children(tmp_path):
    (tmp_path / ".mono/registry/CurrentUser" / PARENT).mkdir(parents=True)
    assert "Object reference not set" in run(tmp_path, "mono", FIND).stdout
    assert "CSSPath" not in stored(tmp_path, "software/samplevendor")


def test_availability_stores_new_york_hour_and_weekday_then_error(tmp_path):
    port = free_port()
    server = subprocess.Popen([sys.executable, ROOT / "stubs/worldtimeapi.py", str(port)], stderr=subprocess.DEVNULL)
    try:
        for _ in range(50):
            try:
                socket.create_connection(("127.0.0.1", port)).close()
                break
            except OSError:
                time.sleep(0.1)
        before = datetime.now(ZoneInfo("America/New_York"))
        run(tmp_path, "mono", CHECK, http_proxy=f"http://127.0.0.1:{port}")
        after = datetime.now(ZoneInfo("America/New_York"))
    finally:
        server.kill()
    values = stored(tmp_path, "software/pelnolor")
    assert (values["ModAvailability"], values["DOW"]) in {
        (t.strftime("%H"), str(t.isoweekday() % 7)) for t in (before, after)}

    run(tmp_path, "mono", CHECK, http_proxy=f"http://127.0.0.1:{free_port()}")
    assert stored(tmp_path, "software/pelnolor") == dict(values, ModAvailability="ERROR")
