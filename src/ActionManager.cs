/*
 * Global score and ring-change events, preset empty so invocation needs no null check.
 */
using System;

public static class ActionManager
{
    public static Action OnScoreUpdate = delegate { };

    public static Action OnRingChange = delegate { };
}
