// Stand-in for the advert service: no advert is ever shown; it records what it was asked.
using System;
using System.Collections.Generic;

public static class Advertisement
{
    /// <summary>The placements asked for, in order.</summary>
    public static readonly List<string> Asked = new List<string>();

    /// <summary>Shows an advert of the placement and calls back whether it was watched to its end;
    /// returns whether one is shown (never here, so there is no call back).</summary>
    public static bool Show(string placement, Action<bool> onFinished)
    {
        Asked.Add(placement);
        return false;
    }
}
