#!/usr/bin/env bash
# Makes the sample catalogue in the given folder: Catalogue.dxb from ../Dial/Catalogue.sql and
# catalogue.sql, and SearchTable(1031).zip from SearchTable(1031).xml.
set -euo pipefail
[ $# -eq 1 ] || { echo "usage: make.sh FOLDER" >&2; exit 2; }
command -v sqlite3 >/dev/null && command -v zip >/dev/null || { apt-get update -qq && apt-get install -y -qq sqlite3 zip; }
out=$(mkdir -p "$1" && cd "$1" && pwd)
cd "$(dirname "$0")"
rm -f "$out/Catalogue.dxb" "$out/SearchTable(1031).zip"
cat ../Dial/Catalogue.sql catalogue.sql | sqlite3 "$out/Catalogue.dxb"
zip -q -j "$out/SearchTable(1031).zip" "SearchTable(1031).xml"
echo "sample catalogue in $out"
