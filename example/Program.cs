// Plays the water scene as Unity would: builds it in code, then clicks, runs frames and draws.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public const float FrameTime = 0.02f;
    private const int FramesPerClick = 50;
    private const string Shades = " .:-=+*#%@";

    public static int Main(string[] args)
    {
        // With no arguments, or a name that is neither water component, only the usage line is
        // printed and the exit code is 1.
        var water = args.Length > 0 ? BuildScene(args[0]) : null;
        if (water == null)
        {
            Console.WriteLine("usage: dotnet run --project example -- WaterParticles|WaterParticlesNoHash [x,y ...]");
            return 1;
        }

        for (int i = 1; i < args.Length; i++)
        {
            // Each further argument is a screen point "x,y"; a missing comma or a non-number
            // throws. The invariant culture reads "1.5" the same on every locale.
            var xy = args[i].Split(',');
            Click(water, float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
            // The click was itself one frame, so each click plus these makes 50 frames, 1 s at
            // 0.02 s each.
            PlayFrames(water, FramesPerClick - 1);
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "after the click at {0}, time {1:F2} s:", args[i], Time.time));
            water.SendMessage("OnGUI");
            PrintMap(water.GetComponent<MeshFilter>().mesh, water.GetComponent<Heightfield>().numDivsX + 1);
        }
        water.SendMessage("OnDrawGizmos");
        return 0;
    }

    // A camera above the water, and the water with its inspector fields, awake at time 0; null
    // when the name is neither water component.
    public static GameObject BuildScene(string waterComponent)
    {
        var water = new GameObject();
        var heightfield = water.AddComponent<Heightfield>();
        heightfield.width = 40;
        heightfield.height = 20;
        heightfield.numDivsX = 40;
        heightfield.numDivsY = 20;
        heightfield.material = new Material();
        if (waterComponent == "WaterParticles")
        {
            var waves = water.AddComponent<WaterParticles>();
            waves.initialParticles = 16;
            waves.gridSize = 2;
            waves.numBuckets = 1024;
        }
        else if (waterComponent == "WaterParticlesNoHash")
        {
            var waves = water.AddComponent<WaterParticlesNoHash>();
            waves.initialParticles = 16;
            waves.lifeTime = 3;
        }
        else
        {
            return null;
        }

        new GameObject().AddComponent<Camera>().transform.position = new Vector3(20, 30, 10);
        Time.time = 0;
        Time.deltaTime = FrameTime;
        // Fields are set first because AddComponent runs no Awake. Heightfield was added first, so
        // it wakes first.
        water.SendMessage("Awake");
        return water;
    }

    // One frame with the mouse at screen point (x, y) and Fire1 pressed.
    public static void Click(GameObject water, float x, float y)
    {
        Input.mousePosition = new Vector3(x, y, 0);
        PlayFrames(water, 1, "Fire1");
    }

    public static void PlayFrames(GameObject water, int frames, string pressedButton = null)
    {
        for (int frame = 0; frame < frames; frame++)
        {
            // Time moves before the press, so GetButtonDown sees the press for this frame only.
            Time.time += FrameTime;
            if (pressedButton != null)
            {
                Input.PressButton(pressedButton);
            }
            water.SendMessage("FixedUpdate");
            water.SendMessage("Update");
        }
    }

    // One line per row of vertices, the far edge (largest z) on top; a character per vertex by height.
    private static void PrintMap(Mesh mesh, int stride)
    {
        for (int row = mesh.vertices.Length / stride - 1; row >= 0; row--)
        {
            var line = new char[stride];
            for (int u = 0; u < stride; u++)
            {
                float y = mesh.vertices[u + row * stride].y;
                // Height times 4, rounded up, picks the shade: 0 gives a space, 0.3 gives ':', and
                // anything above 2 is capped at '@'.
                line[u] = Shades[Math.Min(Shades.Length - 1, (int)Math.Ceiling(y * 4))];
            }
            Console.WriteLine(new string(line));
        }
    }
}
