#!/bin/bash
# The project's commands:
#   ./run.sh start   builds, starts MariaDB, begins with a fresh plug-in database and serves src/ on
#                    http://127.0.0.1:$APP_PORT/ (8090) until stopped
#   ./run.sh test    builds, starts MariaDB and the app, runs every test, then stops the app
set -euo pipefail
cd "$(dirname "$0")"
root="$PWD"
port="${APP_PORT:-8090}"
fastcgi_port="${FASTCGI_PORT:-9090}"
work="${TMPDIR:-/tmp}/fpDermatology-$port"

start_mariadb() {
  mariadb-admin ping >/dev/null 2>&1 || service mariadb start >/dev/null
  mariadb -e "CREATE USER IF NOT EXISTS 'fpDermatology'@'127.0.0.1' IDENTIFIED BY 'fpDermatology';
    GRANT ALL ON \`fpDermatology%\`.* TO 'fpDermatology'@'127.0.0.1';"
}

# Serves src/ through fastcgi-mono-server4 behind nginx, in the background, and waits for it.
start_app() {
  mariadb -e "DROP DATABASE IF EXISTS fpDermatology"
  mkdir -p "$work"
  cat > "$work/nginx.conf" <<CONF
pid $work/nginx.pid;
error_log $work/error.log;
events {}
http {
  access_log off;
  client_body_temp_path $work/body;
  fastcgi_temp_path $work/fastcgi;
  proxy_temp_path $work/proxy;
  uwsgi_temp_path $work/uwsgi;
  scgi_temp_path $work/scgi;
  server {
    listen 127.0.0.1:$port;
    root $root/src;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$fastcgi_port;
    }
  }
}
CONF
  fastcgi-mono-server4 --applications=/:"$root/src" --socket=tcp:127.0.0.1:"$fastcgi_port" > "$work/mono.log" 2>&1 &
  app_pid=$!
  nginx -c "$work/nginx.conf"
  trap stop_app EXIT
  # Global.asax is never served: a 403 means that ASP.NET answers behind nginx.
  for i in $(seq 120); do
    [ "$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$port/Global.asax")" = 403 ] && return 0
    sleep 1
  done
  echo "the app did not start; see $work" >&2
  return 1
}

stop_app() {
  nginx -c "$work/nginx.conf" -s stop 2>/dev/null || true
  kill "$app_pid" 2>/dev/null || true
}

case "${1:-}" in
  start)
    dotnet build src/FormPlugin-Dermatology.csproj
    start_mariadb
    start_app
    echo "New form: http://127.0.0.1:$port/DermatologyForm.aspx?AuthToken=start-user-token&ParentIDType=Referral&ParentID=1"
    wait "$app_pid"
    ;;
  test)
    dotnet build tests/Tests.csproj
    start_mariadb
    mariadb -e "DROP DATABASE IF EXISTS fpDermatology_test"
    start_app
    dotnet test tests/Tests.csproj --no-build
    ;;
  *)
    echo "usage: ./run.sh start|test" >&2
    exit 2
    ;;
esac
