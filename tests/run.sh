#!/usr/bin/env bash
# Builds the program, then runs it as a user does, each case from a fresh temporary working
# folder, and compares what it prints and its exit code with what is expected.
cd "$(dirname "$0")/.." || exit 1
if ! dotnet build src -v q -nologo; then
    echo "build failed"
    exit 1
fi
dll=$PWD/src/bin/Debug/net10.0/OsdExample_CSharp.dll
root=$(mktemp -d)
trap 'rm -rf "$root"' EXIT
passed=0
failed=0

fresh() { work=$(mktemp -d -p "$root"); }

# run <args...>: runs the program in the case's working folder; sets out and code.
run() { out=$(cd "$work" && dotnet "$dll" "$@" 2>&1); code=$?; }

# verdict <name> <status>: counts the case, and prints it when status is not 0.
verdict() {
    if [ "$2" = 0 ]; then
        passed=$((passed + 1))
    else
        failed=$((failed + 1))
        echo "FAIL $1: exit $code, printed: $out"
    fi
}

# expect <name> <exit code> <output> <args...>: the run prints exactly <output> and exits so.
expect() {
    local name=$1 want_code=$2 want=$3
    shift 3
    run "$@"
    [ "$code" = "$want_code" ] && [ "$out" = "$want" ]
    verdict "$name" $?
}

fresh
run --help
for text in "-b, --brightness" "-l, --light-sensor" "-t, --keypad" "-f, --function-button" \
    "-u, --led-assignment" "-p, --panel-touch-assignment" "-o, --osd-config" "-o Get osd config"; do
    grep -qF -- "$text" <<<"$out"
    verdict "--help names $text" $?
done

fresh
expect "-u 1 without a mode" 1 "Input parameter error" -u 1

# Each setting: a set, then a get in a later run that reads it back.
fresh; expect "-b 7" 0 "Brightness value: 7" -b 7; expect "-b after -b 7" 0 "Brightness value: 7" -b
fresh; expect "-l 2" 0 "Light sensor mode assignment: 2" -l 2
expect "-l after -l 2" 0 "Light sensor mode assignment: 2" -l
fresh; expect "-f 1" 0 "Function button assignment: 1" -f 1
expect "-f after -f 1" 0 "Function button assignment: 1" -f
fresh; expect "-p 1" 0 "Panel touch assignment: 1" -p 1; expect "-p after -p 1" 0 "Panel touch assignment: 1" -p
fresh; expect "-o 1" 0 "OSD Config status: 1" -o 1; expect "-o after -o 1" 0 "OSD Config status: 1" -o
fresh; expect "-t 1" 0 "Keypad assignment: 1" -t 1; expect "-t after -t 1" 0 "Keypad assignment: 1" -t
fresh; expect "-t 2" 0 "Keypad assign error" -t 2
fresh; expect "-u 1 5" 0 "" -u 1 5
expect "-u after -u 1 5" 0 $'LED 0 assignment: 0\nLED 1 assignment: 5' -u

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
