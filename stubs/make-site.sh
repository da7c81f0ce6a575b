#!/usr/bin/env bash
# Stand-in for the download hosts' files: fills a folder (default stubs/site) for http-server to serve.
#   downloadsetup.zip            the product package: the files of an input folder (default: a few made here in
#                                site/package, in subfolders), entries encrypted with the password literal that
#                                EthGraphic sets
#   dotNetFx40_Full_x86_x64.exe  the stand-in installer of stubs/Installer, under each installer's name
#   vstor_redist.exe
# Usage: bash stubs/make-site.sh [site folder] [package input folder]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
site=$(mkdir -p "${1:-$here/site}" && cd "${1:-$here/site}" && pwd)
input=${2:-}

dotnet build "$here/Installer" -nologo -v q -o "$here/Installer/out" >/dev/null
cp "$here/Installer/out/Installer.exe" "$site/dotNetFx40_Full_x86_x64.exe"
cp "$here/Installer/out/Installer.exe" "$site/vstor_redist.exe"

if [ -z "$input" ]; then
  input=$site/package
  rm -rf "$input"
  mkdir -p "$input/bin" "$input/config"
  echo "ChineseChecker stand-in package" > "$input/readme.txt"
  head -c 1048576 /dev/urandom > "$input/bin/data.bin"
  printf '[setup]\nname=ChineseChecker\n' > "$input/config/setup.ini"
fi
password=$(sed -n 's/.*s\.Password = "\(.*\)";.*/\1/p' "$here/../src/EthGraphic.cs")
rm -f "$site/downloadsetup.zip"
(cd "$input" && zip -q -r -P "$password" "$site/downloadsetup.zip" .)
echo "$site"
