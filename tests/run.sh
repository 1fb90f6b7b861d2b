#!/usr/bin/env bash
# Builds, starts Centrador under Xvfb and trayer as the README does, and drives it with xdotool.
cd "$(dirname "$0")/.."
make -s -C stubs && dotnet build src -v q -nologo || exit 1
n=90
while [ -e /tmp/.X$n-lock ]; do n=$((n + 1)); done
export DISPLAY=:$n
Xvfb $DISPLAY -screen 0 1280x1024x24 & xvfb=$!
sleep 1
trayer & trayer=$!
LD_LIBRARY_PATH=stubs mono src/bin/Debug/net48/Centrador.exe & programa=$!
pasadas=0 fallidas=0

espera() { for i in $(seq 100); do eval "$1" && return 0; sleep 0.1; done; return 1; }
comprueba() { if espera "$2"; then pasadas=$((pasadas + 1)); else echo "FAIL: $1"; fallidas=$((fallidas + 1)); fi; }
geometría() { xwininfo -id $1 | awk '/ X:/{x=$4} / Y:/{y=$4} /Width/{w=$2} /Height/{h=$2} END{print x, y, w, h}'; }
visible() { xwininfo -id $1 | grep -q IsViewable; }
clic() { xdotool mousemove --window $1 ${2:-10} ${3:-10} click 1; }
# A window of our own at (120, 80), 300x100, border 1, holding the focus.
mensaje() { xmessage -geometry 300x100+120+80 prueba & otro=$!; espera 'ajena=$(xdotool search --onlyvisible --pid $otro --name "^xmessage$")'; xdotool windowfocus --sync $ajena; }

espera 'ventana=$(xdotool search --onlyvisible --name "^Rennelor Centra$")'
panel=$(xdotool search --name '^panel$')
comprueba "start: window centred, tray icon shown" '[ -n "$ventana" ] && read x y w h < <(geometría $ventana) && (( (2 * x + w - 1280) ** 2 < 100 )) && xwininfo -children -id $panel | grep -q 24x24'

mensaje
xdotool key ctrl+shift+c
comprueba "Ctrl+Shift+C centres the active window" '[ "$(geometría $ajena)" = "489 461 300 100" ]'
xdotool key ctrl+shift+b
comprueba "Ctrl+Shift+B fills the working area" '[ "$(geometría $ajena)" = "0 0 1278 1022" ]'
kill $otro

mensaje
xdotool key ctrl+shift+a
comprueba "Ctrl+Shift+A shows the location" 'caja=$(xdotool search --onlyvisible --name "^OK$")'
clic $caja
comprueba "the location box closes" '! xdotool search --onlyvisible --name "^OK$"'
kill $otro

# The focus falls back to the root: no active window.
escritorio=$(( $(xwininfo -root | awk '/Window id/{print $4}') ))
espera '[ $(xdotool getwindowfocus) = $escritorio ]'
xdotool key ctrl+shift+c ctrl+shift+b
comprueba "no active window: nothing moves, the program goes on" 'kill -0 $programa && [ "$(geometría $ventana)" = "$x $y $w $h" ]'

clic $(xdotool search --name '^Ocultar$')
comprueba "Ocultar hides the window" '! visible $ventana'
read px py resto < <(geometría $panel)
xdotool mousemove $((px + 12)) $((py + 12)) click 1
comprueba "the tray icon shows a hidden window" 'visible $ventana'
# Apart, so that two clicks are not one double click.
sleep 1
xdotool click 1
comprueba "the tray icon hides a shown window" '! visible $ventana'
sleep 1
xdotool click 1
espera 'visible $ventana'
clic $(xdotool search --name '^Salir$')
(sleep 5; kill $programa 2>/dev/null) &
wait $programa
comprueba "Salir ends the program with code 0" "[ $? = 0 ]"

kill $programa $trayer $xvfb 2>/dev/null
echo "$pasadas passed, $fallidas failed"
[ $fallidas = 0 ]
