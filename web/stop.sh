#!/bin/bash
# Stops what start.sh started, by the pids it wrote.
WEB=$(cd "$(dirname "$0")" && pwd)
RUN=${WEB_RUN:-$WEB/../logs/web}
[ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" && rm -f "$RUN/nginx.pid"
[ -f "$RUN/mono.pid" ] && kill "$(cat "$RUN/mono.pid")" && rm -f "$RUN/mono.pid"
echo "web app stopped"
