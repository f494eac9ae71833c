// Stand-in for XNA Framework 3.1 (see README): the keyboard is read from standard input. Each line
// names keys (Keys names, e.g. "Up Left Space"), held down together for a tenth of a second and
// then released for one poll; at the end of input no key is down.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Microsoft.Xna.Framework.Input
{
    public enum Keys { None, Enter, Escape, Space, Up, Down, Left, Right, P }

    public struct KeyboardState
    {
        readonly HashSet<Keys> down;

        internal KeyboardState(HashSet<Keys> keys)
        {
            down = keys;
        }

        public bool IsKeyDown(Keys key)
        {
            return down != null && down.Contains(key);
        }
    }

    public static class Keyboard
    {
        static readonly TimeSpan HOLD = TimeSpan.FromMilliseconds(100);
        static readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static Thread reader;
        static HashSet<Keys> current = new HashSet<Keys>();
        static TimeSpan current_end;
        static bool released = true;

        public static KeyboardState GetState()
        {
            if (reader == null)
            {
                reader = new Thread(ReadInput) { IsBackground = true };
                reader.Start();
            }
            if (clock.Elapsed >= current_end)
            {
                if (!released)
                {
                    released = true;
                    return new KeyboardState(new HashSet<Keys>());
                }
                current = new HashSet<Keys>();
                if (lines.TryTake(out string line))
                {
                    foreach (string name in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                        if (Enum.TryParse(name, true, out Keys key))
                            current.Add(key);
                    current_end = clock.Elapsed + HOLD;
                    released = false;
                }
            }
            return new KeyboardState(current);
        }

        static void ReadInput()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
                lines.Add(line);
        }
    }
}
