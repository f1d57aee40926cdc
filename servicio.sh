#!/usr/bin/env bash
# Compila ServicioPrueba y lo sirve en http://127.0.0.1:$PORT/Service1.svc (PORT, 8080 si no se da):
# fastcgi-mono-server4 (puerto FASTCGI_PORT, 9000 si no se da) con la aplicación src/ detrás de
# nginx, ambos en 127.0.0.1.
#   ./servicio.sh         compila, arranca y sigue hasta Ctrl+C
#   ./servicio.sh test    compila, arranca, corre las pruebas, detiene y sale con su resultado
set -e
raiz=$(cd "$(dirname "$0")" && pwd)
export PORT=${PORT:-8080} FASTCGI_PORT=${FASTCGI_PORT:-9000} MONO_IOMAP=all
dotnet build "$raiz/tests" -v q -nologo
tmp=$(mktemp -d)
cat > "$tmp/nginx.conf" <<CONF
daemon off; pid $tmp/nginx.pid; error_log stderr;
events {}
http {
  access_log off; client_body_buffer_size 1m; fastcgi_max_temp_file_size 0;
  server {
    listen 127.0.0.1:$PORT;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME $raiz/src\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
    }
  }
}
CONF
fastcgi-mono-server4 --applications=/:"$raiz/src" --socket=tcp:127.0.0.1:$FASTCGI_PORT &
nginx -c "$tmp/nginx.conf" &
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$tmp"' EXIT
# El primer pedido espera a que la aplicación cargue.
for i in $(seq 120); do curl -sf "http://127.0.0.1:$PORT/Service1.svc?wsdl" >/dev/null && break; sleep 1; done
echo "ServicioPrueba en http://127.0.0.1:$PORT/Service1.svc"
if [ "$1" = test ]; then
  dotnet test "$raiz/tests" --no-build
else
  wait
fi
