// Would remember, across sessions, which one-time help tips the player has seen; no page of this
// build asks, so there is nothing to load.
public static class OnceHelpTipRecorder
{
    public static void Init()
    {
    }
}
