#!/usr/bin/env bash
# Builds the program, starts the reader stand-in on a reader file of its own and runs the program
# as a user would in a temporary folder. Prints "N passed, N failed" last.
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/traeinfo.csproj" -nologo -v q || exit 1
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
passed=0
failed=0

check()
{
    if "${@:2}"; then
        passed=$((passed + 1))
    else
        failed=$((failed + 1))
        echo "FAILED: $1"
    fi
}

traeinfo()
{
    (cd "$work/run" && MONO_IOMAP=all mono "$root/bin/Debug/net48/traeinfo.exe" "$@")
}

printf 'model,serial,eeprom_version,memory_size,adapter_type,total_users,max_users,total_logs,max_logs\nT-7,990001,4.05,256,1,12,300,77,9000\n' > "$work/reader.csv"
mkdir "$work/run"

start_reader()
{
    python3 "$root/stubs/reader.py" "$1" &
    reader=$!
    for i in $(seq 50)
    do
        (exec 3<>/dev/tcp/127.0.0.1/3001) 2>/dev/null && break
        sleep 0.2
    done
}

start_reader "$work/reader.csv"

traeinfo 127.0.0.1 named.csv
check "address and name save the reader's header and row" cmp "$work/reader.csv" "$work/run/registros/named.csv"
traeinfo 127.0.0.1
check "address alone names the file after the address" cmp "$work/reader.csv" "$work/run/registros/127.0.0.1_readerinfo.csv"

kill $reader
wait $reader 2>/dev/null
rm -rf "$work/run/registros"
output=$(traeinfo 127.0.0.1 unreachable.csv)
echo "$output"
check "no reader gives the failure message" grep -q "Falla al intentar conectarse" <<< "$output"
check "no reader saves nothing" test ! -e "$work/run/registros"

printf 'model\nERROR\n' > "$work/rejecting.csv"
start_reader "$work/rejecting.csv"
traeinfo 127.0.0.1 rejected.csv
check "a reader that rejects the info command saves nothing" test ! -e "$work/run/registros"
kill $reader
wait $reader 2>/dev/null

echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
