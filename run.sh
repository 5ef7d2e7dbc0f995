#!/usr/bin/env bash
# One entry point for this repository. See README.md.
#   bash run.sh test      installs what is missing, builds everything and runs all tests
#   bash run.sh service   the same install and build, then starts the service stand-in
#   bash run.sh start     the same, then the service stand-in and the program (under xvfb-run
#                         when there is no display); the service stops with the program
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

case "${1:-}" in
    test) setup; build; run_tests ;;
    service) setup; build; exec mono stubs/ForgeService/bin/Release/net48/ForgeService.exe ;;
    start)
        setup; build
        mono stubs/ForgeService/bin/Release/net48/ForgeService.exe &
        service=$!
        trap 'kill $service' EXIT
        program=002_DrareLix/bin/Release/net48/DrareLix.exe
        if [ -n "${DISPLAY:-}" ]; then mono "$program"; else xvfb-run -a -s "-screen 0 1280x900x24" mono "$program"; fi ;;
    *) echo "usage: bash run.sh test|service|start" >&2; exit 2 ;;
esac
