#!/bin/bash
# ./run.sh start: installs what is missing, starts MariaDB with the stand-in database (stubs/lorberia.sql),
#                 builds, and serves the API at http://127.0.0.1:8080/ (nginx + fastcgi-mono-server4).
# ./run.sh test:  the same, then runs the tests against the started API.
set -e
cd "$(dirname "$0")"
ROOT=$(pwd)
WEB="$ROOT/001_LorbeRiaCoreAPI/src"
RUN="$ROOT/.run"
mkdir -p "$RUN"
export MONO_IOMAP=all

if ! command -v fastcgi-mono-server4 >/dev/null || ! command -v mariadbd >/dev/null || ! command -v nginx >/dev/null \
    || ! command -v curl >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete mono-fastcgi-server4 nginx-light \
        libmono-microsoft-web-infrastructure1.0-cil mariadb-server curl
fi

if ! mysqladmin ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld
    chown mysql:mysql /run/mysqld
    mariadbd --user=mysql --datadir=/var/lib/mysql --socket=/run/mysqld/mysqld.sock --bind-address=127.0.0.1 --port=3306 \
        --old-mode=UTF8_IS_UTF8MB3,NO_NULL_COLLATION_IDS >"$RUN/mariadb.log" 2>&1 &
    for i in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb < "$ROOT/stubs/lorberia.sql"

dotnet build "$ROOT/LorbeRia.sln"

if ! curl -s -o /dev/null http://127.0.0.1:8080/; then
    cat > "$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { }
http {
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/client_temp;
    proxy_temp_path $RUN/proxy_temp;
    fastcgi_temp_path $RUN/fastcgi_temp;
    uwsgi_temp_path $RUN/uwsgi_temp;
    scgi_temp_path $RUN/scgi_temp;
    server {
        listen 127.0.0.1:8080;
        root $WEB;
        location / {
            fastcgi_pass 127.0.0.1:9001;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
    fastcgi-mono-server4 /applications=/:"$WEB"/ /socket=tcp:127.0.0.1:9001 >"$RUN/fastcgi.log" 2>&1 &
    nginx -c "$RUN/nginx.conf" -p "$RUN" -g 'daemon off;' >"$RUN/nginx.log" 2>&1 &
    for i in $(seq 120); do
        [ "$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8080/)" = 200 ] && break
        sleep 1
    done
fi

case "$1" in
    test) dotnet test "$ROOT/LorbeRia.sln" ;;
    start) echo "The API is served at http://127.0.0.1:8080/" ;;
esac
