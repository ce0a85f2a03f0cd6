#!/bin/bash
# Serves the service on port 8080, from the students rows in the SQL files named.
d=$(cd "$(dirname "$0")" && pwd)
trap 'kill $(jobs -p)' EXIT
trap exit INT TERM
python3 "$d/stubs/sqlserver.py" "$d/src/webservice/App_Data/students.sql" "$@" &
fastcgi-mono-server4 /applications=/:"$d/src/webservice" /socket=tcp:127.0.0.1:9000 &
nginx -c "$d/nginx.conf" -g 'daemon off;' &
wait
