#!/usr/bin/env bash
# Installs what the program and its tests need here and starts, on 127.0.0.1, the services they
# use: PostgreSQL (the POS database, port 5432), Xvfb (display :99), the SQL Server stand-in (the
# web database, port 14330), the FTP mirror (port 2121) and moto_server for S3 (port 5005).
# Safe to run twice: what is installed or running is left as it is.
set -e
cd "$(dirname "$0")"
MIRROR=/tmp/webdbupdate2-mirror
PACKAGES="mono-complete libgdiplus xvfb xauth postgresql python3-pyftpdlib"

if ! dpkg -s $PACKAGES >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $PACKAGES
fi

listening() { (echo > "/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
wait_for() {
    for i in $(seq 1 100); do listening "$1" && return 0; sleep 0.2; done
    echo "Nothing listens on port $1" >&2
    return 1
}
psql_admin() { su postgres -c "psql -qtAc \"$1\""; }

# POS database: role, database and gateway.packdef.
listening 5432 || service postgresql start
wait_for 5432
[ "$(psql_admin "SELECT 1 FROM pg_roles WHERE rolname = 'veldebex'")" = 1 ] || psql_admin "CREATE ROLE veldebex LOGIN PASSWORD 'veldebex'"
[ "$(psql_admin "SELECT 1 FROM pg_database WHERE datname = 'veldebex'")" = 1 ] || psql_admin "CREATE DATABASE veldebex OWNER veldebex"
PGPASSWORD=veldebex PGOPTIONS=--client-min-messages=warning psql -h 127.0.0.1 -U veldebex -d veldebex -q -f src/SQL/packdef_postgresql.sql

# A socket or lock left by an Xvfb that no longer runs would stop a new one, so they go first.
if ! python3 -c "import socket; socket.socket(socket.AF_UNIX).connect('/tmp/.X11-unix/X99')" 2>/dev/null; then
    rm -f /tmp/.X99-lock /tmp/.X11-unix/X99
    nohup Xvfb :99 -screen 0 1024x768x24 >/tmp/xvfb.log 2>&1 &
    for i in $(seq 1 100); do [ -S /tmp/.X11-unix/X99 ] && break; sleep 0.2; done
fi

listening 14330 || nohup python3 stubs/tds_server.py 14330 TordarixWeb src/SQL/web_info.sql >/tmp/tds_server.log 2>&1 &

# Update files on the mirrors: WebUpdates/DBUpdates.
mkdir -p "$MIRROR/WebUpdates/DBUpdates"
for n in 46 47; do
    file="$MIRROR/WebUpdates/DBUpdates/DBUpdate_0$n.sql"
    [ -e "$file" ] || { seq -f "-- Web database update $n, line %g" 1 150; echo "UPDATE Web_Info SET WebCP = $n, WebVersion = '4.$n.0';"; } > "$file"
done
# pyftpdlib reads its own working folder at each CWD, so it runs in the mirror's.
listening 2121 || (cd "$MIRROR" && exec nohup /usr/bin/python3 "$OLDPWD/stubs/ftp_server.py" 2121 "$MIRROR" webupdate webupdate >/tmp/ftp_server.log 2>&1) &

if ! listening 5005; then
    nohup moto_server -H 127.0.0.1 -p 5005 >/tmp/moto_server.log 2>&1 &
    wait_for 5005
    export AWS_ACCESS_KEY_ID=test AWS_SECRET_ACCESS_KEY=test
    aws --endpoint-url http://127.0.0.1:5005 --region ap-south-1 s3 mb s3://tordarix >/dev/null
    aws --endpoint-url http://127.0.0.1:5005 --region ap-south-1 s3 cp --recursive "$MIRROR/WebUpdates" s3://tordarix/WebUpdates >/dev/null
fi
wait_for 14330
wait_for 2121
