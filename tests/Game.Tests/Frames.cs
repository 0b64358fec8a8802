using System;
using System.Threading;
using UnityEngine;

namespace Game.Tests
{
    static class Frames
    {
        /// <summary>
        /// Runs frames of the stand-in's loop until done() or the frame limit; real time passes
        /// between frames so that HTTP replies can arrive.
        /// </summary>
        public static bool RunUntil(Func<bool> done, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !done(); ++i)
            {
                PlayerLoop.RunFrame();
                Thread.Sleep(2);
            }
            return done();
        }
    }
}
