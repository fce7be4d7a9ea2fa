/*
 * Carries a Preset with a match flag and a reason, which defaults to empty.
 */
namespace FormatStudio
{
    internal sealed class ResolvedPreset
    {
        public Preset Preset;
        public bool Matched;
        public string Reason = "";
    }
}
