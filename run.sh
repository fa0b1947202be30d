#!/usr/bin/env bash
# Starts SmartBudget's programs on this machine (every address is 127.0.0.1):
#   ./run.sh db        PostgreSQL with the program's database (made anew) and the SQL Server stand-in
#   ./run.sh service   the web service KSSmartService (nginx + mono-fastcgi-server4)
#   ./run.sh client    the client SmartBudget.exe (under Xvfb where there is no display)
#   ./run.sh stop      stops the stand-in and the web service
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
# The program works in Russian: dates dd.MM.yyyy, decimal comma (Mono takes its culture from LANG).
export LANG=ru_RU.UTF-8

case "${1:-}" in
    db)
        001_VALSANOWebSmartBudgetServices/db/load.sh
        stubs/SqlServer/start.sh
        ;;
    service)
        001_VALSANOWebSmartBudgetServices/start.sh
        ;;
    client)
        # arj for the tax export 28n; xdg-utils, with which Mono hands a document to the desktop's program.
        for p in arj xdg-utils; do
            dpkg -s "$p" >/dev/null 2>&1 || { apt-get update -qq; DEBIAN_FRONTEND=noninteractive apt-get install -y -qq arj xdg-utils >/dev/null; break; }
        done
        # Builds, installing Mono, Xvfb and gcc and making the locale ru_RU.UTF-8 where they are missing.
        ./build.sh
        cd 005_VALSANOWebSmartBudget/bin/Debug/net48
        if [ -n "${DISPLAY:-}" ]; then exec mono SmartBudget.exe; else exec xvfb-run -a mono SmartBudget.exe; fi
        ;;
    stop)
        001_VALSANOWebSmartBudgetServices/start.sh stop || true
        stubs/SqlServer/start.sh stop
        ;;
    *)
        sed -n '2,6p' "$0"
        exit 2
        ;;
esac
