#!/usr/bin/env bash
# Stands in for Microsoft SQL Server (a TDS listener that hands the work to PostgreSQL):
# builds the stand-in if needed and starts it in the background.
#   stubs/SqlServer/start.sh            start (no-op when it already runs); extra arguments go to the
#                                       program, e.g. --port 14330 --log-sql true
#   stubs/SqlServer/start.sh stop       stop it
# Pid file: stubs/SqlServer/obj/SqlServer.pid; log: /tmp/sqlserver-standin.log (SQLSERVER_LOG overrides).
set -euo pipefail
cd "$(dirname "$0")"
PIDFILE=obj/SqlServer.pid
LOG=${SQLSERVER_LOG:-/tmp/sqlserver-standin.log}
EXE=bin/Debug/net48/SqlServer.exe

running() { [ -f "$PIDFILE" ] && kill -0 "$(cat "$PIDFILE")" 2>/dev/null; }

if [ "${1:-}" = "stop" ]; then
    if running; then kill "$(cat "$PIDFILE")"; fi
    rm -f "$PIDFILE"
    exit 0
fi

if running; then
    echo "SQL Server stand-in already running (pid $(cat "$PIDFILE"))."
    exit 0
fi

# Mono runs the stand-in; a new machine has only the .NET SDK (apt may be busy for a while).
if ! dpkg -s mono-complete >/dev/null 2>&1; then
    for i in $(seq 1 30); do
        { apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null; } && break
        sleep 10
    done
fi

if [ ! -f "$EXE" ] || [ -n "$(find . -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' -o -name 'App.config' \) -newer "$EXE")" ]; then
    dotnet build SqlServer.csproj -nologo -v q >/dev/null
fi

# the port the stand-in listens on: --port argument, else App.config
port=$(sed -n 's/.*key="Port" value="\([0-9]*\)".*/\1/p' "$EXE.config")
args=("$@")
for ((i = 0; i < ${#args[@]}; i++)); do
    if [ "${args[$i]}" = "--port" ]; then port=${args[$((i + 1))]}; fi
done

mkdir -p obj
nohup mono "$EXE" "$@" >>"$LOG" 2>&1 &
echo $! >"$PIDFILE"
for _ in $(seq 1 50); do
    if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
        echo "SQL Server stand-in listening on 127.0.0.1:$port (pid $(cat "$PIDFILE"), log $LOG)."
        exit 0
    fi
    if ! running; then break; fi
    sleep 0.2
done
echo "SQL Server stand-in did not start; see $LOG" >&2
exit 1
