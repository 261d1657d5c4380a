#!/usr/bin/env bash
# Builds BspTools, converts a small map made here under mono, and checks the converted copy.
cd "$(dirname "$0")/.."
dotnet build src/BspTools.csproj -c Release -nologo -v q || { echo "0 passed, 1 failed"; exit 1; }
exe=src/bin/Release/net48/BspTools.exe
dir=$(mktemp -d)
trap 'rm -rf "$dir"' EXIT
passed=0
failed=0
check() {
	if [ "$2" = "$3" ]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1: got '$2', want '$3'"; fi
}
int32() {
	printf '\\x%02x\\x%02x\\x%02x\\x%02x' $(($1 & 255)) $(($1 >> 8 & 255)) $(($1 >> 16 & 255)) $(($1 >> 24 & 255))
}
read_int32() {
	od -An -t d4 -j "$2" -N 4 "$1" | tr -d ' '
}
# Header: ident, version 21, 64 entries as (version, fileofs, filelen, fourCC), mapVersion 7; then the lumps' bytes.
{
	printf 'VBSP%b' "$(int32 21)"
	for j in $(seq 0 63); do
		printf '%b' "$(int32 $((100 + j)))$(int32 $((2000 + j)))$(int32 $((300 + j)))"
		if [ "$j" = 63 ]; then printf 'LZMA'; else printf '%b' "$(int32 0)"; fi
	done
	printf '%b' "$(int32 7)"
	printf 'lump data after the header'
} > "$dir/map.bsp"

check "MiscUtil.dll beside BspTools.exe (it is served from inside the exe)" "$(ls "$(dirname "$exe")/MiscUtil.dll" 2>/dev/null)" ""
mono "$exe" "$dir/map.bsp"
check "exit code" "$?" 0
out="$dir/map"
check "header version" "$(read_int32 "$out" 4)" 20
entry=$((8 + 63 * 16))
check "entry 63 fileofs, filelen, version, fourCC" "$(read_int32 "$out" $entry) $(read_int32 "$out" $((entry + 4))) $(read_int32 "$out" $((entry + 8))) $(read_int32 "$out" $((entry + 12)))" "2063 363 163 0"
check "mapVersion" "$(read_int32 "$out" 1032)" 7
check "ident and bytes after the header" "$(head -c 4 "$out")$(tail -c +1037 "$out")" "VBSPlump data after the header"
# A read-only map converts too; root may write any file, so then another user runs the exe, copied alone.
cp "$exe" "$dir/BspTools.exe" && cp "$dir/map.bsp" "$dir/ro.bsp" && chmod 444 "$dir/ro.bsp" && chmod 777 "$dir"
as=""; [ "$(id -u)" = 0 ] && as="runuser -u nobody --"
$as mono "$dir/BspTools.exe" "$dir/ro.bsp"
check "read-only map: header version" "$(read_int32 "$dir/ro" 4)" 20
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
