#!/usr/bin/env bash
# Builds AiQunFa and starts it in the stand-in phone, with the stand-in status server on 127.0.0.1,
# which knows the appIDs given (default: 1). Input: one tap a line on standard input.
#   ./start.sh [contact store] [appID...]
set -e
cd "$(dirname "$0")"
store="${1:-stubs/contacts.txt}"
shift || true
port="${STATUS_PORT:-8642}"
dotnet build src/AiQunFa.csproj >&2
dotnet build stubs/StatusServer >&2
dotnet stubs/StatusServer/bin/Debug/net10.0/StatusServer.dll "$port" "${@:-1}" >&2 &
trap 'kill $!' EXIT
for i in $(seq 100); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.1; done
http_proxy="http://127.0.0.1:$port" dotnet src/bin/Debug/net10.0/WindowsPhone.dll src/bin/Debug/net10.0/AiQunFa.dll "$store"
