#!/bin/sh
# Stand-in for the registry's .NET Framework entry, HKLM\Software\Microsoft\.NETFramework, which
# this machine lacks. Mono keeps its registry in the folder named by MONO_REGISTRY_PATH: this
# writes that key there (stubs/registry/), its InstallRoot naming a folder whose v4.0.30319 entry
# is Mono's framework folder, then runs the command it is given with MONO_REGISTRY_PATH set.
stubs="$(cd "$(dirname "$0")" && pwd)"
export MONO_REGISTRY_PATH="$stubs/registry"
key="$MONO_REGISTRY_PATH/LocalMachine/software/microsoft/.netframework"
mkdir -p "$key" "$MONO_REGISTRY_PATH/framework"
ln -sfn /usr/lib/mono/4.5 "$MONO_REGISTRY_PATH/framework/v4.0.30319"
printf '<values><value name="InstallRoot" type="string">%s/framework/</value></values>\n' \
    "$MONO_REGISTRY_PATH" > "$key/values.xml"
exec "$@"
