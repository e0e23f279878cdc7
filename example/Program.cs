using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using GTA;
using GTA.Math;

using OnFootCinematicCam;

namespace Example
{
    /// <summary>
    /// Plays the script host's part: creates the script in a folder laid out like the game's, then
    /// drives it on the stand-in world from commands typed one a line.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Peds in the order they were placed, counted from 1 by the aim command and by the camera
        /// report.
        /// </summary>
        static List<Ped> lsPeds = new List<Ped>();

        static void Main()
        {
            // The build output holds scripts/OnFootCinematicCam.ini, as the game's folder does.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            cModMain mmScript = new cModMain();
            string strLine;

            while ((strLine = Console.ReadLine()) != null)
            {
                // Empty words are dropped, so "  tick   16 " gives the two words tick and 16.
                string[] strWords = strLine.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                if (strWords.Length == 0)
                    continue;

                // These lines are skipped: a bad number, a missing word, an unknown enum name, an
                // aim index past the list (ArgumentOutOfRangeException is an ArgumentException) or
                // an unknown command; any other exception, such as one from the script, ends the
                // program.
                try
                {
                    Run(mmScript, strWords);
                }
                catch (Exception exError) when (exError is FormatException || exError is IndexOutOfRangeException || exError is ArgumentException)
                {
                    Console.WriteLine("Unknown command, skipped: " + strLine);
                }
            }
        }

        static void Run(cModMain mmScript, string[] strWords)
        {
            switch (strWords[0])
            {
                case "ped":
                    // "ped 1.5 2" places a ped at (1.5, 2, 0); the numbers are read with the
                    // invariant culture whatever the machine's locale.
                    Ped pdPed = new Ped(Offset(strWords));
                    lsPeds.Add(pdPed);
                    World.Entities.Add(pdPed);
                    break;
                case "wall":
                    World.Entities.Add(new Entity(Offset(strWords), new Model("Wall")));
                    break;
                case "aim":
                    int iPed = int.Parse(strWords[1]);
                    // "aim 2" targets the second ped placed and "aim 0" clears the target.
                    Game.Player.Target = iPed == 0 ? null : lsPeds[iPed - 1];
                    break;
                case "fight":
                    Game.Player.Character.IsInMeleeCombat = strWords[1] == "on";
                    break;
                case "stealth":
                    Game.Player.Character.IsStealthMoving = strWords[1] == "on";
                    break;
                case "press":
                    Game.JustPressedControls.Add((GTA.Control)Enum.Parse(typeof(GTA.Control), strWords[1]));
                    break;
                case "key":
                    mmScript.RaiseKeyUp((Keys)Enum.Parse(typeof(Keys), strWords[1]));
                    break;
                case "tick":
                    // Time moves before the tick is raised, so "tick 16" lets the script see 16 ms
                    // more.
                    Game.GameTime += int.Parse(strWords[1]);
                    mmScript.RaiseTick();
                    Console.WriteLine("time " + Game.GameTime + " ms, scale " + Game.TimeScale.ToString(CultureInfo.InvariantCulture) + ", camera " + Describe(World.RenderingCamera));
                    break;
                default:
                    throw new FormatException();
            }
        }

        static Vector3 Offset(string[] strWords)
        {
            return new Vector3(float.Parse(strWords[1], CultureInfo.InvariantCulture), float.Parse(strWords[2], CultureInfo.InvariantCulture), 0.0F);
        }

        static string Describe(Camera camCamera)
        {
            if (camCamera == null)
                return "gameplay";

            // A point-at entity that is no listed ped gives IndexOf -1, shown as ped 0.
            return string.Format(CultureInfo.InvariantCulture, "at ({0:0.00}, {1:0.00}, {2:0.00}) fov {3} on ped {4}, shake {5} {6}",
                camCamera.Position.X, camCamera.Position.Y, camCamera.Position.Z, camCamera.FieldOfView,
                lsPeds.IndexOf(camCamera.PointAtEntity as Ped) + 1, camCamera.ShakeType, camCamera.ShakeAmplitude);
        }
    }
}
