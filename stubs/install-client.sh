#!/bin/sh
# Stand-in for the biometric client's installer: writes ClientInstallDir (this folder, where the
# engine stand-in is built) and ClientINI under HKLM\SOFTWARE\solnoto in Mono's registry
# (MONO_REGISTRY_PATH, else /etc/mono/registry).
dir=$(cd "$(dirname "$0")" && pwd)/
key=${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/solnoto
mkdir -p "$key"
cat > "$key/values.xml" <<END
<values>
<value name="ClientInstallDir" type="string">$dir</value>
<value name="ClientINI" type="string">${dir}client.ini</value>
</values>
END
