#!/usr/bin/env bash
# One entry point for this repository. See README.md.
#   bash run.sh test      installs what is missing, builds everything and runs all tests
#   bash run.sh service   the same install and build, then starts the service stand-in
#   bash run.sh start     the same, then the service stand-in and the program (under xvfb-run
#                         when there is no display); the service stops with the program
#   bash run.sh plugin    the same as start, with the CAD host example and the plug-in in place
#                         of the program
set -euo pipefail
cd "$(dirname "$0")"

setup() {
    local missing=()
    for pkg in mono-devel libgdiplus xvfb xauth gcc; do
        dpkg -s "$pkg" >/dev/null 2>&1 || missing+=("$pkg")
    done
    if [ ${#missing[@]} -gt 0 ]; then
        local sudo=""
        [ "$(id -u)" = 0 ] || sudo=sudo
        $sudo apt-get update -q
        DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -q "${missing[@]}"
    fi
}

build() {
    dotnet build Translator.slnx -c Release -nologo -v q
}

run_tests() {
    local packages runner log
    packages=$(dotnet nuget locals global-packages --list | sed 's/^[^:]*: //')
    runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
    log=$(mktemp)
    local rc=0
    xvfb-run -a mono "$runner" tests/*/bin/Release/net48/*.Tests.dll -noappdomain 2>&1 | tee "$log" || rc=$?
    # The closing line in the plain form: N passed, N failed, N skipped.
    sed -n 's/.*Total: *\([0-9]*\), Errors: *\([0-9]*\), Failed: *\([0-9]*\), Skipped: *\([0-9]*\).*/\1 \2 \3 \4/p' "$log" |
        awk '{t += $1; e += $2; f += $3; s += $4} END {printf "tests: %d passed, %d failed, %d skipped\n", t - f - s, f + e, s}'
    rm -f "$log"
    return $rc
}

# Starts the service stand-in in the background (its log in the temp folder), then runs
# "mono <args>" on the display, or under xvfb-run when there is none; the service stops with it.
with_service() {
    mono stubs/ForgeService/bin/Release/net48/ForgeService.exe >"${TMPDIR:-/tmp}/forge-standin.log" 2>&1 &
    service=$!
    trap 'kill $service' EXIT
    if [ -n "${DISPLAY:-}" ]; then mono "$@"; else xvfb-run -a -s "-screen 0 1280x900x24" mono "$@"; fi
}

case "${1:-}" in
    test) setup; build; run_tests ;;
    service) setup; build; exec mono stubs/ForgeService/bin/Release/net48/ForgeService.exe ;;
    start) setup; build; with_service DrareLix/bin/Release/net48/DrareLix.exe ;;
    plugin) setup; build; with_service stubs/AutoCAD/Host/bin/Release/net48/Host.exe stubs/AutoCAD/Host/bin/Release/net48/DrareLix.exe ;;
    *) echo "usage: bash run.sh test|service|start|plugin" >&2; exit 2 ;;
esac
