#!/usr/bin/env bash
# Builds the C stand-ins of the Windows payment host libraries into stubs/bin/ (git-ignored):
# libkernel32.so (LoadLibrary/GetProcAddress/FreeLibrary), DPOSDRV.DLL (the TEF library, a shared
# object under that exact name) and libgpinpad.so (PPC_*). Run SyveTix with
# LD_LIBRARY_PATH=<this folder>/bin so that Mono finds them.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
CFLAGS=(-std=c11 -D_DEFAULT_SOURCE -O2 -Wall -Wextra -fPIC -shared)
gcc "${CFLAGS[@]}" -o bin/libkernel32.so kernel32.c -ldl
gcc "${CFLAGS[@]}" -o bin/DPOSDRV.DLL dposdrv.c
gcc "${CFLAGS[@]}" -o bin/libgpinpad.so gpinpad.c
echo "stand-ins built in $(pwd)/bin"
