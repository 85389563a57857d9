#!/usr/bin/env bash
# DeviceApp.Droid's Android resources: Debian's aapt compiles DeviceApp.Droid's manifest and Resources/ against the
# framework's resources and makes R; each Resource.Layout/Id/Drawable/Color/Mipmap/Style/String name
# and each "@kind/name" that DeviceApp.Droid's C# uses must be in that R. Installs aapt and
# android-framework-res (Debian packages) where they are missing.
set -euo pipefail
cd "$(dirname "$0")/../DeviceApp.Droid"
framework=/usr/share/android-framework-res/framework-res.apk
if ! command -v aapt >/dev/null || [ ! -f "$framework" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq aapt android-framework-res >/dev/null
fi
out=$(mktemp -d)
trap 'rm -rf "$out"' EXIT
# The AppCompat theme that the styles derive from comes with the AndroidX package in a phone
# build; here a stand-in names it.
mkdir -p "$out/appcompat/values"
echo '<resources><style name="Theme.AppCompat.Light.NoActionBar" parent="" /></resources>' > "$out/appcompat/values/styles.xml"
aapt package -f -m -J "$out" -M AndroidManifest.xml -S Resources -S "$out/appcompat" --auto-add-overlay -I "$framework"
# R.java's "public static final class color {" opens a kind; its fields are the names.
defined=$(awk '/static final class/ {kind = $5} /public static final int [A-Za-z0-9_]+=/ {sub(/=.*/, "", $5); print kind "/" $5}' "$(find "$out" -name R.java)")
used=$(grep -rhoP '(?<!Android\.)Resource\.(Layout|Id|Drawable|Color|Mipmap|Style|String)\.\w+|"@(layout|id|drawable|color|mipmap|style|string)/[\w.]+' src \
    | sed -E 's/^Resource\.([A-Za-z]+)\./\L\1\//; s/^"@//; s/\./_/g' | sort -u)
missing=$(comm -23 <(echo "$used") <(echo "$defined" | sort -u))
if [ -n "$missing" ]; then
    echo "DeviceApp.Droid's C# uses resources that are not in R:" $missing >&2
    exit 1
fi
echo "DeviceApp.Droid's resources: all $(echo "$used" | wc -l) names that its C# uses are in R"
