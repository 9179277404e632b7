#!/usr/bin/env bash
# Builds RBSApi and the stand-ins of stubs/Hosts, then starts the stand-ins (SQL Server, KOT printers,
# bill-printing program), mod-mono-server4 and Apache, and serves http://127.0.0.1:8090/api.
# Stays in the foreground; on exit or Ctrl-C it stops everything that it started. Logs go to run/.
# Usage: ./start.sh [data.sql ...]   (data files to load in place of the sample restaurant)
set -euo pipefail
data=()
for file in "$@"; do
    data+=("$(realpath "$file")")
done
cd "$(dirname "$0")"
root=$PWD
run=$root/run
mkdir -p "$run"
rm -rf "$run/prints"

dotnet build src/RBSApi.csproj -nologo -v quiet
dotnet build stubs/Hosts/Hosts.csproj -nologo -v quiet

pids=()
stop() {
    trap - EXIT
    kill "${pids[@]}" 2>/dev/null || true
    wait
}
trap stop EXIT
trap 'exit 130' INT TERM

wait_for() {
    for _ in $(seq 1 120); do
        if eval "$1" 2>/dev/null; then
            return 0
        fi
        sleep 1
    done
    echo "$2 did not start: see $run" >&2
    exit 1
}

dotnet stubs/Hosts/bin/Debug/net10.0/Hosts.dll "$root" "${data[@]}" > "$run/hosts.log" 2>&1 &
pids+=($!)
wait_for 'grep -q "Stand-ins ready" "$run/hosts.log" && (exec 3<>/dev/tcp/127.0.0.1/1433)' "The stand-ins"

mod-mono-server4 --applications=/:"$root/src" --address=127.0.0.1 --port=9002 --nonstop > "$run/mod-mono-server.log" 2>&1 &
pids+=($!)
RBS_RUN=$run apache2 -X -f "$root/host/apache2.conf" > "$run/apache2.log" 2>&1 &
pids+=($!)
wait_for 'curl -sf -o /dev/null http://127.0.0.1:8090/api/Table/Tables' "RBSApi"

echo "RBSApi is serving http://127.0.0.1:8090/api (Ctrl-C stops it)"
wait -n
