#!/usr/bin/env bash
# Sets up what the tests and the stand-ins need on this machine, as root: the hosts entry that points
# the Nota site's name at the stand-in site (added once), and gcc builds of the C stand-ins into stubs/bin.
set -e
cd "$(dirname "$0")"
grep -q '^127\.0\.0\.1[[:space:]]\+notabenoid\.ru$' /etc/hosts || echo '127.0.0.1 notabenoid.ru' >> /etc/hosts
mkdir -p bin
gcc -shared -fPIC -O2 -o bin/kernel32.dll.so kernel32.c
gcc -O2 -o bin/Remember11 Remember11.c
