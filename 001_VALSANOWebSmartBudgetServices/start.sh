#!/usr/bin/env bash
# Starts the web service KSSmartService: builds it into web/bin, then serves the web folder with
# mono-fastcgi-server4 behind nginx on 127.0.0.1 and waits until ?wsdl answers.
#   ./start.sh          start (stops a service started before on the same port)
#   ./start.sh stop     stop it
# Settings (environment): SMARTBUDGET_SERVICE_PORT (HTTP, 8080), SMARTBUDGET_FASTCGI_PORT (9080).
# The service is then at http://127.0.0.1:<port>/KSSmartService.asmx; nginx and fastcgi logs and
# pids are in /tmp/smartbudget-service-<port>, the service log in web/log.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
# The program works in Russian: dates dd.MM.yyyy, decimal comma (Mono takes its culture from LANG).
export LANG=ru_RU.UTF-8

PORT=${SMARTBUDGET_SERVICE_PORT:-8080}
FCGI_PORT=${SMARTBUDGET_FASTCGI_PORT:-9080}
WEB=$(pwd)/web
RUN=/tmp/smartbudget-service-$PORT
URL=http://127.0.0.1:$PORT/KSSmartService.asmx

# Stops the nginx and fastcgi processes that this script started (their pids are in $RUN).
stop() {
    local f pid
    for f in nginx fastcgi; do
        [ -f "$RUN/$f.pid" ] || continue
        pid=$(cat "$RUN/$f.pid")
        kill "$pid" 2>/dev/null || true
        for i in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
        rm -f "$RUN/$f.pid"
    done
}

if [ "${1:-}" = "stop" ]; then
    stop
    exit 0
fi

# Debian packages a new machine lacks (only the .NET SDK is there); apt may be busy for a while.
missing=()
for p in mono-complete mono-fastcgi-server4 nginx-light curl; do dpkg -s "$p" >/dev/null 2>&1 || missing+=("$p"); done
if [ ${#missing[@]} -gt 0 ]; then
    for i in $(seq 1 30); do
        { apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null; } && break
        sleep 10
    done
fi

dotnet build VALSANO.Web.SmartBudget.Services.csproj -nologo -v q
mkdir -p "$WEB/TEMP/OUT" "$WEB/NEW_REP/MODULES" "$WEB/temp" "$WEB/uploads" "$WEB/log" "$RUN"
# The modules' archive is made as MODULES.zip (PrepareModules) and asked for also as modules.zip: the
# file names of a Windows server are not case-sensitive.
ln -sfn MODULES.zip "$WEB/TEMP/OUT/modules.zip"

stop
cat > "$RUN/nginx.conf" <<EOF
user $(id -un) $(id -gn);
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    proxy_temp_path $RUN/proxy;
    client_max_body_size 100m;
    server {
        listen 127.0.0.1:$PORT;
        root $WEB;
        # the report templates' and modules' archives (PrepareTemplate, PrepareModules) as static files
        location /TEMP/OUT/ {
        }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_read_timeout 600s;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
EOF

nohup fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:"$FCGI_PORT" \
    /logfile="$RUN/fastcgi.log" /printlog=false >"$RUN/fastcgi.out" 2>&1 &
echo $! >"$RUN/fastcgi.pid"
nginx -c "$RUN/nginx.conf" -g "daemon on;"

# The first request compiles the page and loads the assemblies, which takes some seconds.
for i in $(seq 1 120); do
    if curl -sf "$URL?wsdl" -o /dev/null; then
        echo "KSSmartService: $URL"
        exit 0
    fi
    sleep 1
done
echo "KSSmartService did not answer at $URL?wsdl; see $RUN and $WEB/log" >&2
exit 1
