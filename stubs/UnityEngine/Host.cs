// Stands in for Unity's engine: the clock, input and random numbers that the host sets each frame,
// and the HUD and gizmos, which print a line to standard output for what they would draw.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime;
    }

    public static class Input
    {
        public static Vector3 mousePosition;

        private static string pressedButton;
        private static float pressedAt;

        // The button is down until the host advances Time.time, which ends the frame.
        public static void PressButton(string buttonName)
        {
            pressedButton = buttonName;
            pressedAt = Time.time;
        }

        public static bool GetButtonDown(string buttonName)
        {
            return buttonName == pressedButton && pressedAt == Time.time;
        }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        /// <summary>
        /// This never gives 1, since NextDouble excludes it; Unity's range includes 1.
        /// </summary>
        public static float value { get { return (float)random.NextDouble(); } }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void BeginVertical(string style)
        {
        }

        public static void Label(string text)
        {
            Console.WriteLine(text);
        }

        public static void EndVertical()
        {
        }

        public static void EndArea()
        {
        }
    }

    public static class Gizmos
    {
        public static Color color = new Color(1, 1, 1, 1);

        public static void DrawLine(Vector3 from, Vector3 to)
        {
            Console.WriteLine("line " + from + " to " + to + " " + color);
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
            Console.WriteLine("wire sphere " + center + " radius " + radius + " " + color);
        }
    }
}
