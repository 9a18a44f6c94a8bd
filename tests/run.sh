#!/usr/bin/env bash
# Builds the installer class and drives Mono's real installutil on the DLL, one test per job.
cd "$(dirname "$0")/.." && timeout 600 dotnet build src >/dev/null || { echo "build failed"; exit 1; }
export MONO_IOMAP=all
dll=$PWD/src/bin/Debug/net48/InstallerClass.dll tmp=$(mktemp -d) passed=0 failed=0
trap 'rm -rf "$tmp"' EXIT
seed() { # a roaming folder with TeldatroCRM holding the database, another file and a subfolder
  T=$(mktemp -d -p "$tmp") && chmod 755 "$T" && mkdir -p "$T/TeldatroCRM/Databases" "$T/TeldatroCRM/Logs" &&
    touch "$T/TeldatroCRM/Databases/CrmDB.db" "$T/TeldatroCRM/notes.txt"
}
installutil() { # in the DLL's folder, so the DLL is passed by a relative path; Mono's installutil
  # exits 0 even when the installer throws, and prints "Can not create installer" instead
  (cd "$(dirname "$dll")" && XDG_CONFIG_HOME=$T HOME=$T timeout 120 $as mono /usr/lib/mono/4.5/installutil.exe "$@" InstallerClass.dll >"$tmp/out" 2>&1) &&
    ! grep -q "Can not create installer" "$tmp/out"
}
seeded_files_remain() { [ -f "$T/TeldatroCRM/Databases/CrmDB.db" ] && [ -f "$T/TeldatroCRM/notes.txt" ]; }
run() { if "$1"; then passed=$((passed + 1)); echo "ok   $1"; else failed=$((failed + 1)); echo "FAIL $1"; fi; }

install_keeps_folder() { seed && installutil && seeded_files_remain && [ -d "$T/TeldatroCRM/Logs" ]; }

uninstall_deletes_folder() { seed && installutil /u && [ -d "$T" ] && [ ! -e "$T/TeldatroCRM" ]; }

uninstall_io_error_shows_box_and_succeeds() { # as nobody, on a root-owned folder
  seed && mkdir "$tmp/dll" && chmod 755 "$tmp" "$tmp/dll" && cp "$dll" "$tmp/dll/" || return 1
  Xvfb -displayfd 3 3>"$tmp/display" >/dev/null 2>&1 & local xvfb=$!
  timeout 10 bash -c "until [ -s '$tmp/display' ]; do sleep 0.2; done" || return 1
  export DISPLAY=:$(cat "$tmp/display")
  dll=$tmp/dll/InstallerClass.dll as="setpriv --reuid=65534 --regid=65534 --clear-groups" installutil /u & local job=$!
  local ok=$(timeout 60 xdotool search --sync --name '^OK$' | head -n 1) rc
  [ -n "$ok" ] && xdotool mousemove --window "$ok" 5 5 click 1 || kill "$job"
  wait "$job"; rc=$?; kill "$xvfb"
  [ -n "$ok" ] && [ $rc = 0 ] && seeded_files_remain
}

run install_keeps_folder
run uninstall_deletes_folder
run uninstall_io_error_shows_box_and_succeeds
echo "$passed passed, $failed failed"
[ $failed = 0 ]
