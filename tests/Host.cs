using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in's clock, input and camera are static, as the host's are: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Host
{
    // The lines the HUD prints when the host sends OnGUI.
    public static string[] Hud(GameObject water)
    {
        // The stub's labels print to Console, so Console is swapped for the call and restored even
        // if a handler throws.
        var printed = new StringWriter();
        var console = Console.Out;
        Console.SetOut(printed);
        try
        {
            water.SendMessage("OnGUI");
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
    }
}
