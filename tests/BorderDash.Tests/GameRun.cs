using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BorderDash.Tests
{
    /// <summary>
    /// Runs the game as Program does, under Xvfb, with a script stepped once per update: an int
    /// waits that many updates, a Func&lt;bool&gt; waits until it is true, a nested script runs in
    /// place. Keys are pressed on the X display with xdotool, so they reach the game through SDL.
    /// Preferences and scores are kept in a folder of the run's own.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public readonly BorderDash Game;
        public readonly string DataFolder;
        public int Frames;
        readonly HashSet<Keys> held = new HashSet<Keys>();

        GameRun(string dataFolder)
        {
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "borderdash-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            Guide.IsTrialMode = true;
            Game = new BorderDash();
        }

        /// <summary>
        /// Starts a game on the data folder given (a new one when null), plays the script through
        /// and returns the data folder.
        /// </summary>
        public static string Run(Func<GameRun, IEnumerable> script, string dataFolder = null, int maxFrames = 3000)
        {
            using (GameRun run = new GameRun(dataFolder))
            {
                run.Play(script(run), maxFrames);
                return run.DataFolder;
            }
        }

        void Play(IEnumerable script, int maxFrames)
        {
            Stack<IEnumerator> steps = new Stack<IEnumerator>();
            steps.Push(script.GetEnumerator());
            int wait = 0;
            Func<bool> until = null;
            Exception failure = null;

            Game.Components.Add(new Driver(Game, delegate
            {
                if (++Frames > maxFrames)
                    throw new TimeoutException("the script did not end in " + maxFrames + " updates");
                if (wait > 0) { wait--; return; }
                if (until != null && !until()) return;
                until = null;
                while (steps.Count > 0)
                {
                    if (!steps.Peek().MoveNext()) { steps.Pop(); continue; }
                    object step = steps.Peek().Current;
                    if (step is int) { wait = (int)step; return; }
                    if (step is Func<bool>) { until = (Func<bool>)step; return; }
                    steps.Push(((IEnumerable)step).GetEnumerator());
                }
                Game.Exit();
            }, e => failure = e));
            Game.Run();
            if (failure != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
        }

        /// <summary>Holds a key down for a few updates, then lets it go.</summary>
        public IEnumerable Press(Keys key, int hold = 3)
        {
            yield return Hold(key);
            yield return hold;
            yield return Release(key);
        }

        /// <summary>
        /// Presses a key and waits until the game sees it: events are read once a frame, and a
        /// slow frame runs several updates.
        /// </summary>
        public IEnumerable Hold(Keys key)
        {
            held.Add(key);
            Xdotool("keydown", key);
            yield return Until(() => Keyboard.GetState().IsKeyDown(key));
        }

        public IEnumerable Release(Keys key)
        {
            held.Remove(key);
            Xdotool("keyup", key);
            yield return Until(() => Keyboard.GetState().IsKeyUp(key));
            yield return 1;
        }

        public Func<bool> Until(Func<bool> condition)
        {
            return condition;
        }

        /// <summary>The script that waits for the title to finish loading the preferences.</summary>
        public IEnumerable TitleReady()
        {
            yield return Until(() => Game.prefsLoaded);
            yield return 2;
        }

        /// <summary>The script from the title through the menu's Start Game into level 1.</summary>
        public IEnumerable StartPlaying()
        {
            yield return TitleReady();
            yield return Press(Keys.Space);
            yield return Press(Keys.Space);
            yield return Until(() => State is PlayingState);
            // The player drops onto the ground.
            yield return 20;
        }

        public PlayingState Playing
        {
            get { return (PlayingState)Game.PlayingState; }
        }

        public XELibrary4.GameState State
        {
            get { return Game.gameManager.State; }
        }

        static void Xdotool(string action, Keys key)
        {
            string name = key == Keys.Space ? "space" : key == Keys.Enter ? "Return" : key == Keys.LeftControl ? "Control_L" : key.ToString();
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", action + " " + (name.Length == 1 ? name.ToLower() : name)) { UseShellExecute = false }))
            {
                p.WaitForExit();
            }
        }

        // A disposed or finalized game leaves its GL context to be deleted by the next game, after
        // its display is gone, which crashes Mesa: every finished game stays referenced instead.
        static readonly List<BorderDash> finished = new List<BorderDash>();

        public void Dispose()
        {
            // A key left down by a failed script would reach the next test's game.
            foreach (Keys key in held)
                Xdotool("keyup", key);
            finished.Add(Game);
            Guide.IsTrialMode = true;
        }

        sealed class Driver : GameComponent
        {
            readonly Action step;
            readonly Action<Exception> fail;

            public Driver(Game game, Action step, Action<Exception> fail) : base(game)
            {
                this.step = step;
                this.fail = fail;
                UpdateOrder = int.MaxValue;
            }

            public override void Update(GameTime gameTime)
            {
                try
                {
                    step();
                }
                catch (Exception e)
                {
                    fail(e);
                    Game.Exit();
                }
            }
        }
    }
}
