#!/usr/bin/env bash
# Stand-in for what a Windows machine's registry already holds and the installer reads: .NET 4 Full
# installed (HKLM SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full, Install=1 DWORD). Writes Mono's
# registry files ($MONO_REGISTRY_PATH, else /etc/mono/registry; key paths lowercased).
set -e
dir="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/microsoft/net framework setup/ndp/v4/full"
mkdir -p "$dir"
printf '<values>\n<value name="Install"\ntype="int">1</value>\n</values>\n' > "$dir/values.xml"
