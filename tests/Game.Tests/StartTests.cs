/*
 * Runs Program.Main end to end with console input replaced by a two-line script, fire for 0.5 then
 * wait 1. It then checks the printed HUD and health lines and the scene left behind.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void MainFiresAtTheOtherPlayerFromScriptedInput()
    {
        TextReader oldIn = Console.In;
        TextWriter oldOut = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetIn(new StringReader("Fire1 0.5\nwait 1\n"));
        Console.SetOut(output);
        try
        {
            Program.Main(new string[0]);
        }
        finally
        {
            // Restored in finally so that a throwing Main does not leave later tests reading the
            // script or writing into the capture.
            Console.SetIn(oldIn);
            Console.SetOut(oldOut);
        }
        string text = output.ToString();

        Assert.Contains("ammoInClipText: 30", text);
        Assert.Contains("ammoInClipText: 29", text);
        Assert.Contains("Player2 health ", text);
        Assert.DoesNotContain("Player2 health 100", text);
        Assert.True(GameObject.Find("Player2").GetComponent<Player_Health>().health < 100);
        Assert.Equal(0, Engine.ErrorCount);
    }
}
