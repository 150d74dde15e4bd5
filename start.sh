#!/usr/bin/env bash
# Starts one of the web applications under Mono's FastCGI server behind nginx, on 127.0.0.1.
#   ./start.sh receive [HTTP_PORT] [FASTCGI_PORT]   (Solnozo.ReceiveData, default port 8090)
#   ./start.sh admin   [HTTP_PORT] [FASTCGI_PORT]   (Solnozo.Administrator with stubs/eDocumentServer
#                                                    at /edocument/, default port 8080)
# Build first with `dotnet build`. The web root is copied into a fresh run folder (RUN_DIR, or a
# temporary one), so every start has its own settings, data and log files:
#   receive: Settings.ini from $SETTINGS if given; admin: a copy of the eDocument seed data, and a
#   local.config (appSettings) pointing the Administrator at the stand-in server on HTTP_PORT.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
app=${1:?usage: ./start.sh receive|admin [HTTP_PORT] [FASTCGI_PORT]}
case "$app" in
	receive) port=${2:-8090} ;;
	admin) port=${2:-8080} ;;
	*) echo "usage: ./start.sh receive|admin [HTTP_PORT] [FASTCGI_PORT]" >&2; exit 2 ;;
esac
fcgi=${3:-$((port + 1000))}
run=${RUN_DIR:-$(mktemp -d /tmp/solnozo-$app.XXXXXX)}
mkdir -p "$run"
chmod 755 "$run"

if [ "$app" = receive ]; then
	cp -r "$here/Solnozo.ReceiveData/src" "$run/web"
	if [ -n "${SETTINGS:-}" ]; then cp "$SETTINGS" "$run/web/Settings.ini"; fi
	apps="/:$run/web"
else
	cp -r "$here/Solnozo.Administrator/src" "$run/web"
	cp -r "$here/stubs/eDocumentServer" "$run/edocument"
	mkdir -p "$run/edocument/bin" && cp "$run/web/bin/eDocument.dll" "$run/edocument/bin/"
	cp "$here/stubs/eDocument/eDocumentData.xml" "$run/eDocumentData.xml"
	cat > "$run/web/local.config" <<XML
<appSettings>
	<add key="eDocument.Server.Url" value="http://127.0.0.1:$port/edocument/" />
	<add key="eDocument.Server.DataFile" value="$run/eDocumentData.xml" />
</appSettings>
XML
	cat > "$run/edocument/local.config" <<XML
<appSettings>
	<add key="eDocument.Server.DataFile" value="$run/eDocumentData.xml" />
</appSettings>
XML
	apps="/:$run/web,/edocument:$run/edocument"
fi

mkdir -p "$run/nginx"
cat > "$run/nginx/nginx.conf" <<CONF
daemon off;
pid $run/nginx/nginx.pid;
error_log $run/nginx/error.log;
events { worker_connections 64; }
http {
	access_log $run/nginx/access.log;
	client_body_temp_path $run/nginx/body;
	fastcgi_temp_path $run/nginx/fastcgi;
	proxy_temp_path $run/nginx/proxy;
	uwsgi_temp_path $run/nginx/uwsgi;
	scgi_temp_path $run/nginx/scgi;
	client_max_body_size 100m;
	server {
		listen 127.0.0.1:$port;
		root $run/web;
		index Default.aspx;
		location / {
			include /etc/nginx/fastcgi_params;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_param PATH_INFO "";
			fastcgi_pass 127.0.0.1:$fcgi;
		}
	}
}
CONF

nginx -c "$run/nginx/nginx.conf" &
nginx_pid=$!
trap 'kill $nginx_pid 2>/dev/null' EXIT INT TERM
echo "$app: http://127.0.0.1:$port/ (run folder $run)"
export MONO_IOMAP=all
fastcgi-mono-server4 /applications="$apps" /socket=tcp:127.0.0.1:$fcgi /printlog=False
