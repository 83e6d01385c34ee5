#!/usr/bin/env python3
"""Stand-in for Windows' game recording, which fills HKCU\\System\\GameConfigStore.

python3 stubs/gameconfigstore.py EXE_PATH... records one game per path in Mono's registry under
$HOME: a child key holding MatchedExeFullPath (none for an empty path, as for a game Windows did
not match), and the Parents key that FindCSSPath reads, whose Children value names those keys."""
import os, sys
from xml.sax.saxutils import escape

STORE = os.path.join(os.path.expanduser("~"), ".mono/registry/CurrentUser/system/gameconfigstore")


def write_key(path, values):
    os.makedirs(path, exist_ok=True)
    with open(os.path.join(path, "values.xml"), "w") as f:
        f.write("<values>\n%s</values>\n" % values)


names = []
for i, exe in enumerate(sys.argv[1:]):
    names.append("child%d" % i)
    write_key(os.path.join(STORE, "children", names[-1]), exe and
              '<value name="MatchedExeFullPath" type="string">%s</value>\n' % escape(exe))
write_key(os.path.join(STORE, "parents/64753325aa71fbb13b3a7299a86b676cbf41c6b5"),
          '<value name="Children" type="string-array">%s</value>\n'
          % "".join("<string>%s</string>" % n for n in names))
