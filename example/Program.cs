using System;

/// <summary>
/// The start: `dotnet run --project example` with commands on standard input (see README.md).
/// </summary>
public static class Program
{
    public static void Main()
    {
        new CommandRunner(Console.Out).Run(Console.In);
    }
}
