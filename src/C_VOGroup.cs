using System;

/// <summary>
/// A group of voice-over clips (an inspector value of the dodge-and-collect games; nothing plays
/// it yet).
/// </summary>
[Serializable]
public class C_VOGroup
{
}
