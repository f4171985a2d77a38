#!/usr/bin/env bash
# Builds the program, starts the HIS stand-in and checks Kaydet through the program's start.
cd "$(dirname "$0")/.." || exit 2
dotnet build -o bin -v q -nologo || exit 1
log=$(mktemp)
python3 stubs/sqlserver.py stubs/his.sql > "$log" &
trap 'kill $!; rm -f "$log"' EXIT
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null && break; sleep 0.2; done
pass=0 fail=0
check() { if [ "$2" = "$3" ]; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL: $1: got '$2', wanted '$3'"; fi; }
vaka=c0000000-0000-0000-0000-000000000001 kur=a0000000-0000-0000-0000-000000000002
h1=10000000-0000-0000-0000-000000000001 h2=10000000-0000-0000-0000-000000000002

check "two new services" "$(mono bin/SonucGosterme.exe $vaka 7 true $h1 $h2)" 2
check "saved with the newest rate" "$(grep -c "^$vaka 1000.* $kur 7 1$" "$log")" 2
check "a repeated and a new service" "$(mono bin/SonucGosterme.exe $vaka 7 false $h1 10000000-0000-0000-0000-000000000003)" 1
mono bin/SonucGosterme.exe c0000000-0000-0000-0000-000000000002 7 false $h1 > /dev/null 2>&1
check "a case with no currency fails" "$?" 1

echo "$pass passed, $fail failed"
[ "$fail" = 0 ]
