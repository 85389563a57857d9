// Stand-in for the Plugin.Clipboard package, which NuGet does not serve here: only the members this app calls.
// The clipboard is kept in memory: the app only ever puts text on it.
using Plugin.Clipboard.Abstractions;

namespace Plugin.Clipboard.Abstractions
{
    public interface IClipboard
    {
        void SetText(string text);
    }
}

namespace Plugin.Clipboard
{
    public static class CrossClipboard
    {
        public static IClipboard Current { get; } = new MemoryClipboard();
    }

    public class MemoryClipboard : IClipboard
    {
        /// <summary>The text last put on the clipboard.</summary>
        public string Text { get; private set; }

        public void SetText(string text) => Text = text;
    }
}
