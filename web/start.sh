#!/bin/bash
# Serves web/ at http://127.0.0.1:<WebPort>/tplus with nginx + fastcgi-mono-server4 (both in the background).
# MONO_IOMAP=all: paths the code spells the Windows way (e.g. "<Server>\Ufida.T.IR.BP.dll") resolve as directories.
# Ports come from web.config (WebPort, FastCgiPort) unless WEB_PORT / FCGI_PORT are set. Stop with web/stop.sh.
set -e
WEB=$(cd "$(dirname "$0")" && pwd)
RUN=${WEB_RUN:-$WEB/../logs/web}
setting() { sed -n "s/.*key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" "$WEB/web.config"; }
WEB_PORT=${WEB_PORT:-$(setting WebPort)}
FCGI_PORT=${FCGI_PORT:-$(setting FastCgiPort)}
mkdir -p "$RUN/tmp" && chmod 777 "$RUN/tmp" && RUN=$(cd "$RUN" && pwd)
"$WEB/stop.sh" >/dev/null 2>&1 || true
sed -e "s#@RUN@#$RUN#g" -e "s#@WEBPORT@#$WEB_PORT#g" -e "s#@FCGIPORT@#$FCGI_PORT#g" "$WEB/nginx.conf" > "$RUN/nginx.conf"
cd "$WEB"
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/tplus:"$WEB" /socket=tcp:127.0.0.1:$FCGI_PORT \
    /logfile="$RUN/fastcgi.log" /loglevels=Standard > "$RUN/mono.out" 2>&1 &
echo $! > "$RUN/mono.pid"
nginx -c "$RUN/nginx.conf" -p "$RUN" -g "daemon on;"
echo "web app listening at http://127.0.0.1:$WEB_PORT/tplus (logs in $RUN)"
