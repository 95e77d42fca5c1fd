#!/usr/bin/env bash
# Starts the mobile API stand-in on 127.0.0.1 and the phone stand-in pointed at it. The phone reads
# one command a line from standard input (type them, or pipe a file). Options: --port N (API port,
# default 5080), --app-dir DIR (the phone's app folder, default ./phone-data; keep it to keep the
# stored email between starts).
set -euo pipefail
cd "$(dirname "$0")"
port=5080
app_dir="$PWD/phone-data"
while [ $# -gt 0 ]; do
  case "$1" in
    --port) port="$2"; shift 2 ;;
    --app-dir) app_dir="$2"; shift 2 ;;
    *) echo "unknown option $1" >&2; exit 2 ;;
  esac
done
dotnet build stubs/Phone/Phone.csproj -v q -nologo >&2
dotnet build stubs/MobileApi/MobileApi.csproj -v q -nologo >&2
dotnet stubs/MobileApi/bin/Debug/net10.0/MobileApi.dll --port "$port" >&2 &
api=$!
trap 'kill $api 2>/dev/null' EXIT
for _ in $(seq 1 50); do
  curl -s -o /dev/null "http://127.0.0.1:$port/" && break
  sleep 0.2
done
GALLEVAN_API_URL="http://127.0.0.1:$port/api/" dotnet stubs/Phone/bin/Debug/net10.0/Phone.dll --app-dir "$app_dir"
