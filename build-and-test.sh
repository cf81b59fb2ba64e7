#!/usr/bin/env bash
# Builds every part of the solution and runs the tests (net48 tests run through Mono under Xvfb).
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build DravoVanSoftware.slnx
xvfb-run -a dotnet test DravoVanSoftware.slnx --no-build
