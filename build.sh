#!/usr/bin/env bash
# Builds SmartBudget and, with "test", runs the tests under Mono.
#   ./build.sh          build everything
#   ./build.sh test     build, start the database, its SQL Server stand-in and the web service where they
#                       don't run and make the test certificate where it is missing, then run the tests;
#                       ends with "N passed, N failed"
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
# The program works in Russian: dates dd.MM.yyyy, decimal comma (Mono takes its culture from LANG).
export LANG=ru_RU.UTF-8

# Debian packages a new machine lacks (only the .NET SDK is there).
need() {
    local missing=()
    for p in "$@"; do dpkg -s "$p" >/dev/null 2>&1 || missing+=("$p"); done
    if [ ${#missing[@]} -gt 0 ]; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
    fi
}

need mono-complete xvfb xauth gcc libc6-dev locales
# The locale ru_RU.UTF-8 that Mono and Gtk run in (typing Cyrillic crashes Mono's X11 keyboard without it).
if ! locale -a | grep -qi '^ru_RU\.utf-\?8$'; then
    sed -i 's/^# *\(ru_RU.UTF-8 UTF-8\)/\1/' /etc/locale.gen
    grep -q '^ru_RU.UTF-8 UTF-8' /etc/locale.gen || echo 'ru_RU.UTF-8 UTF-8' >> /etc/locale.gen
    locale-gen >/dev/null
fi
dotnet build SmartBudget.sln -nologo -v q

if [ "${1:-}" = "test" ]; then
    (exec 3<>/dev/tcp/127.0.0.1/${SMARTBUDGET_SQL_PORT:-14330}) 2>/dev/null || ./run.sh db
    curl -sf "http://127.0.0.1:${SMARTBUDGET_SERVICE_PORT:-8080}/KSSmartService.asmx?wsdl" >/dev/null 2>&1 || ./run.sh service
    stubs/KSCrypto/make-test-cert.sh >/dev/null
    runner=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
    set +e
    # Tests that open forms need a display: Xvfb where there is none.
    x=""; [ -z "${DISPLAY:-}" ] && x="xvfb-run -a"
    $x mono "$runner" tests/SmartBudget.Tests/bin/Debug/net48/SmartBudget.Tests.dll -noshadow -parallel none -xml tests/results.xml | grep -v ' DEBUG \| INFO '
    rc=${PIPESTATUS[0]}
    set -e
    total=$(grep -o 'total="[0-9]*"' tests/results.xml | head -1 | tr -dc 0-9)
    failed=$(grep -o 'failed="[0-9]*"' tests/results.xml | head -1 | tr -dc 0-9)
    errors=$(grep -o 'errors="[0-9]*"' tests/results.xml | head -1 | tr -dc 0-9)
    skipped=$(grep -o 'skipped="[0-9]*"' tests/results.xml | head -1 | tr -dc 0-9)
    failed=$((failed + errors))
    echo "$((total - failed - skipped)) passed, $failed failed"
    exit $rc
fi
