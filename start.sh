#!/usr/bin/env bash
# Builds, then serves both sample applications on 127.0.0.1 in the foreground until stopped:
# SyveviaWebSamples (Web/Samples) at / and the old Syvevia sample (Samples) at /syvevia,
# from fastcgi-mono-server4 behind nginx.
# Usage: ./start.sh [port]    (default: $SYVEVIA_PORT, else 8080; FastCGI listens on port + 1)
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
port=${1:-${SYVEVIA_PORT:-8080}}
fcgi=$((port + 1))
run=$(mktemp -d)

dotnet build "$root/Syvevia.csproj" -nologo -v q

cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
    access_log $run/nginx-access.log;
    client_body_temp_path $run/body;
    proxy_temp_path $run/proxy;
    fastcgi_temp_path $run/fastcgi;
    uwsgi_temp_path $run/uwsgi;
    scgi_temp_path $run/scgi;
    server {
        listen 127.0.0.1:$port;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$fcgi;
        }
    }
}
CONF

trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
fastcgi-mono-server4 --socket=tcp:127.0.0.1:$fcgi --logfile="$run/fastcgi.log" \
    --applications="/:$root/Web/Samples,/syvevia:$root/Samples" &
nginx -c "$run/nginx.conf" &
echo "Serving on http://127.0.0.1:$port/ (logs in $run)"
wait
