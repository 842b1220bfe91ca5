using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Starts the level with the local player holding the weapon named by the first argument (M4 by default), then
// reads standard input a line a step: "<button, key or Mouse3/Mouse4> <seconds>" holds it that long,
// "wait <seconds>" just runs. The game's log lines are printed as they come, HUD texts when they change, and at
// the end each player's health.
public static class Program
{
    const float FrameTime = 1 / 60f;

    public static void Main(string[] args)
    {
        LevelBuilder.Parts level = LevelBuilder.Level(args.Length > 0 ? args[0] : "M4");
        _LevelSettingsToPlayer settings = level.settings.GetComponent<_LevelSettingsToPlayer>();
        Text[] hud = { settings.ammoText, settings.ammoInClipText, settings.reloadingText, settings.GrenadeText, settings.COOP_EnemiesKilledText, settings.toolTipText };
        string[] shown = hud.Select(t => "").ToArray();
        PrintHud(hud, shown);

        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            line = line.Trim();
            int split = line.LastIndexOf(' ');
            float seconds;
            if (split < 0 || !float.TryParse(line.Substring(split + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                if (line.Length > 0)
                    Console.WriteLine("? " + line);
                continue;
            }
            string input = line.Substring(0, split).Trim();
            Hold(input, true);
            for (int i = (int)Math.Ceiling(seconds / FrameTime - 1e-4); i > 0; i--)
            {
                Engine.Step(FrameTime);
                PrintHud(hud, shown);
            }
            Hold(input, false);
        }

        foreach (Player_Health h in UnityEngine.Object.FindObjectsOfType<Player_Health>().OrderBy(h => h.name))
            Console.WriteLine(h.name + " health " + h.health);
    }

    static void Hold(string _input, bool _held)
    {
        KeyCode key;
        if (_input == "wait")
            return;
        if (_input == "Mouse3" || _input == "Mouse4")
            Input.SetMouseButton(_input[5] - '0', _held);
        else if (!char.IsDigit(_input[0]) && Enum.TryParse(_input, out key))
            Input.SetKey(key, _held);
        else
            Input.SetButton(_input, _held);
    }

    static void PrintHud(Text[] _hud, string[] _shown)
    {
        for (int i = 0; i < _hud.Length; i++)
            if (_hud[i].text != _shown[i])
            {
                _shown[i] = _hud[i].text;
                Console.WriteLine(_hud[i].name + ": " + _shown[i]);
            }
    }
}
