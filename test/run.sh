#!/bin/bash
# Calls both methods over HTTP, as the service is started with test/rows.sql.
cd "$(dirname "$0")/.."
./start.sh test/rows.sql & pid=$!
trap 'kill $pid' EXIT
u=http://localhost:8080/StudentService.asmx
for i in {1..60}; do curl -sf -d '' $u/GetAllStudents >/dev/null && break; sleep 2; done
pass=0 fail=0
t() { r=$(curl -s -d "$2" $u/$1); [ "$r" = "$3" ] && pass=$((pass+1)) || { fail=$((fail+1)); echo "FAIL $1 $2: $r"; }; }
t GetAllStudents '' '[{"id":1,"name":"Ann","city":"Oslo","gender":"F"},{"id":2,"name":"Bo","city":"Rome","gender":"M"}]'
t GetStudents id=2 '{"id":2,"name":"Bo","city":"Rome","gender":"M"}'
t GetStudents id=9 '{"id":0,"name":null,"city":null,"gender":null}'
echo "$pass passed, $fail failed"
[ $fail = 0 ]
