/*
 * Shows a five-row high score table saved as XML through a shared EasyStorage save device, and
 * inserts the playing state's score when it ranks. Loading and saving are deferred: LoadHighScores
 * and SaveHighScores only set flags, and Update runs the matching Finish method once the device
 * reports IsReady. SaveHighScore waits until the table has loaded, ranks the score, shifts lower
 * rows down and requests a save. If no gamer is signed in, it opens the sign-in guide and runs
 * again from the SignedIn event. Draw shows the table only while AlwaysDisplay or newHighScore is
 * set, and otherwise pops this state.
 */
#region Using Statements

using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using EasyStorage;
using System.Xml.Serialization;

#endregion

namespace BorderDash
{
    public sealed class HighScoresState : BaseGameState, IHighScoresState
    {
        /// <summary>
        /// The three arrays run in parallel by rank and each has length Count. The fields are
        /// public so XmlSerializer can write and read them. Because entries is a struct, PlayerName
        /// stays null until a table is loaded or created, and the class treats that null as "not
        /// loaded yet".
        /// </summary>
        public struct HighScoreData
        {
            public string[] PlayerName;
            public int[] Score;
            public int[] Level;
            public int Count;
            public HighScoreData(int count)
            {
                PlayerName = new string[count];
                Score = new int[count];
                Level = new int[count];
                Count = count;
            }
        }

        readonly string highScoresFilename = "highscores.lst";
        readonly string containerName = "BorderDash";

        Texture2D texture;
        bool drawWarning = true;
        /// <summary>
        /// This is the row index of the score just inserted, which Draw highlights; -1 means no row
        /// is highlighted.
        /// </summary>
        int thisScore = -1;
        /// <summary>
        /// This counter advances on every Update and flips drawWarning whenever it is a multiple of
        /// 30. Because of the post-increment, the flips come at counts 0, 30, 60 and so on.
        /// </summary>
        int warningCounter = 0;
        HighScoreData entries;
        Color[] menuColors = { Color.Red, Color.Green, Color.White };

        IAsyncResult result;
        bool signingIn;
        bool doNotSave = false;
        bool needToLoadHighScores = false;
        bool needToSaveHighScores = false;
        /// <summary>
        /// This flag is set when a save was asked for before the table loaded. Update then retries
        /// the save once the names exist. While it is set, Draw also keeps the table on screen.
        /// </summary>
        bool newHighScore = false;
        /// <summary>
        /// This is true from the start of a save until SaveCompleted fires, and while it is set
        /// Draw shows the storage warning.
        /// </summary>
        bool showWarning = false;
        bool alwaysDisplay = false;

        public HighScoresState(Game game)
            : base(game)
        {
            // The state registers itself so other components can reach it through
            // IHighScoresState.
            game.Services.AddService(typeof(IHighScoresState), this);
        }

        protected override void LoadContent()
        {
            texture = Content.Load<Texture2D>(@"Textures\BorderDashHighScores");
            base.LoadContent();
        }

        public override void Initialize()
        {
            EasyStorageSettings.SetSupportedLanguages(Language.English);
            // The device is created only once and kept on the game object. The event handlers
            // below are therefore attached only by the first state that initializes.
            if (OurGame.storageDevice == null)
            {
                SharedSaveDevice storageDevice = new SharedSaveDevice();
                OurGame.Components.Add(storageDevice);
                OurGame.storageDevice = storageDevice;

                // Make sure to prompt the user when they
                // pick an invalid storage device.
                storageDevice.DeviceSelectorCanceled +=
                    new EventHandler<SaveDeviceEventArgs>
                        (delegate(object s, SaveDeviceEventArgs e)
                        { e.Response = SaveDeviceEventResponse.Force; });

                // Also make sure to prompt them when they
                // disconnect a storage device.
                storageDevice.DeviceDisconnected +=
                    new EventHandler<SaveDeviceEventArgs>
                        (delegate(object s, SaveDeviceEventArgs e)
                        { e.Response = SaveDeviceEventResponse.Force; });

                // Picking a device is asynchronous, so IsReady may stay false for many updates.
                // The pending flags cover that gap.
                storageDevice.PromptForDevice();
                OurGame.storageDevice.SaveCompleted +=
                    new SaveCompletedEventHandler(storageDevice_SaveCompleted);
            }
            base.Initialize();
        }

        void storageDevice_SaveCompleted(object sender, FileActionCompletedEventArgs args)
        {
            // The save has finished, so the storage warning is hidden.
            showWarning = false;
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        protected override void StateChanged(object sender, EventArgs e)
        {
            base.StateChanged(sender, e);

            // When you get into the High Score State
            if (GameManager.State == Value)
            {
                // Entering the state resets the sign-in and display flags.
                signingIn = false;         // guarenteed not to be signing in
                newHighScore = false;      // guarenteed not to need to save a new high score since this state is just tuning in
                alwaysDisplay = false;     // hidden the high score screen when tuning back in since there was a new high score

                doNotSave = false;
                // The table is loaded only on the first entry, since after that the struct already
                // holds names.
                if (entries.PlayerName == null)
                    LoadHighScores();
            }
        }

        public override void Update(GameTime gameTime)
        {
            PlayerIndex index;

            if (warningCounter++ % 30 == 0)
                drawWarning = !drawWarning;

            #region Signing in Logic

            // While the sign-in screen is up, no other input or storage work runs. Once it has
            // closed, signed in (SignedIn has ranked the score) or cancelled, the table goes on.
            if (signingIn == true)
            {               // if signing into LIVE
                if (Guide.IsVisible)   // the signing in screen is still up
                    return;
                // The guide has closed, so either SignedIn has run or the player cancelled, and
                // normal input resumes.
                signingIn = false;
            }
            #endregion

            if (Input.WasPressed(PlayerIndexInControl, Buttons.B, Keys.B, out index) ||
                Input.WasPressed(PlayerIndexInControl, Buttons.Back, Keys.Escape, out index))
            {
                // Popping does not return early, so pending storage work below still runs this
                // frame.
                GameManager.PopState();
            }

            // When the storage device is ready, finish any pending load or save
            if (OurGame.storageDevice.IsReady)
            {
                if (needToLoadHighScores)
                {
                    needToLoadHighScores = false;
                    FinishLoadingHighScores();
                }
                if (needToSaveHighScores)
                {
                    needToSaveHighScores = false;
                    FinishSavingHighScores();
                }
            }

            // This completes a save that SaveHighScore put off because the table had not loaded
            // yet.
            if (newHighScore && (entries.PlayerName != null))
            {
                SaveHighScore();
                newHighScore = false;
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {

            if (AlwaysDisplay || (newHighScore == true))
            {
                OurGame.SpriteBatch.Begin();

                Color c;

                // This centers the background texture in the viewport.
                Vector2 origin = new Vector2(
                    ((GraphicsDevice.Viewport.Width - texture.Width) / 2),
                    (GraphicsDevice.Viewport.Height - texture.Height) / 2);        // position of texture
                // Rows start 90 pixels right of the texture's left edge and 50 pixels above its
                // vertical middle.
                Vector2 pos = new Vector2(origin.X + 90, origin.Y + texture.Height / 2 - 50);

                Vector2 split = new Vector2(0, OurGame.gameFont.LineSpacing / 2);
                float titleScale = .8f;

                OurGame.SpriteBatch.Draw(texture, origin, Color.White);
                String[] menuNames = { "Name", "Attempts", "Score" };
                // These are the x positions of the Name, Attempts and Score headers.
                int[] menuOffsets = { 320, 570, 870 };

                if (showWarning)
                {
                    OurGame.SpriteBatch.DrawString(OurGame.gameFont, "** Do not Remove Storage Device **",
                        new Vector2(300, 625), Color.White);
                }

                if (entries.PlayerName != null)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        Vector2 enPos = new Vector2(menuOffsets[i], 260);
                        OurGame.SpriteBatch.DrawString(OurGame.gameFont, menuNames[i],
                            enPos - Vector2.One * 2, Color.Black, 0f, split,
                            titleScale, SpriteEffects.None, 0);
                        OurGame.SpriteBatch.DrawString(OurGame.gameFont, menuNames[i],
                            enPos, menuColors[i], 0f, split,
                            titleScale, SpriteEffects.None, 0);
                    }

                    // Each row places the name at pos.X, the level 330 pixels right of it and the
                    // score 590 right, with rows 40 pixels apart and shadows offset 1 pixel up and
                    // to the left.
                    pos.X -= 30;
                    for (int i = 0; i < entries.Count; i++)
                    {
                        Vector2 level = new Vector2(pos.X + 330, pos.Y);
                        Vector2 score = new Vector2(pos.X + 590, pos.Y);
                        Vector2 offset = new Vector2(pos.X - 1, pos.Y - 1);

                        Vector2 levelOffset = new Vector2(level.X - 1, level.Y - 1);
                        Vector2 scoreOffset = new Vector2(score.X - 1, score.Y - 1);
                        if (thisScore == i)
                            c = Color.Yellow;
                        else
                            c = Color.White;

                        OurGame.SpriteBatch.DrawString(OurGame.gameFont, entries.PlayerName[i],
                            offset, Color.Black, 0f, split,
                            titleScale, SpriteEffects.None, 0);
                        OurGame.SpriteBatch.DrawString(OurGame.gameFont, entries.PlayerName[i],
                            pos, c, 0f, split,
                            titleScale, SpriteEffects.None, 0);
                        OurGame.SpriteBatch.DrawString(OurGame.gameFont, entries.Level[i] + "",
                            levelOffset, Color.Black, 0f, split,
                            titleScale, SpriteEffects.None, 0);
                        OurGame.SpriteBatch.DrawString(OurGame.gameFont, entries.Level[i] + "",
                            level, c, 0f, split,
                            titleScale, SpriteEffects.None, 0);
                        OurGame.SpriteBatch.DrawString(OurGame.gameFont, entries.Score[i] + "",
                            scoreOffset, Color.Black, 0f, split,
                            titleScale, SpriteEffects.None, 0);
                        OurGame.SpriteBatch.DrawString(OurGame.gameFont, entries.Score[i] + "",
                            score, c, 0f, split,
                            titleScale, SpriteEffects.None, 0);
                        pos.Y += 40;
                    }
                }
                else
                {
                    // A null PlayerName means the asynchronous load has not delivered yet, so a
                    // placeholder is shown instead.
                    c = Color.Blue;

                    Vector2 offset = new Vector2(pos.X - 1, pos.Y - 1);
                    OurGame.SpriteBatch.DrawString(OurGame.gameFont, "Loading ...",
                        offset, Color.Black, 0f, split, titleScale, SpriteEffects.None, 0);
                    OurGame.SpriteBatch.DrawString(OurGame.gameFont, "Loading ...",
                        pos, c, 0f, split, titleScale, SpriteEffects.None, 0);
                }
                OurGame.SpriteBatch.End();
            }
            else
            {
                // Once nothing keeps the table visible, the state removes itself and stops all
                // sounds.
                GameManager.PopState();
                OurGame.sound.StopAll();
            }

            base.Draw(gameTime);
        }

        public bool AlwaysDisplay
        {
            get { return alwaysDisplay; }
            set { alwaysDisplay = value; }
        }

        void LoadHighScores()
        {
            needToLoadHighScores = true;
        }

        void SaveHighScores()
        {
            needToSaveHighScores = true;
        }

        void FinishLoadingHighScores()
        {
            #region Game on Xbox Live
            if (OurGame.storageDevice.IsReady)
            {
                try
                {
                    // With no saved file, the defaults become the table and nothing is read.
                    if (!OurGame.storageDevice.FileExists(containerName, highScoresFilename))
                    {
                        InitializeDefaultHighScores();

                        showWarning = false;

                        return;
                    }
                    // The callback fills entries when the read finishes, and until then Draw shows
                    // "Loading ...". Any exception is ignored, and entries keeps its previous
                    // value.
                    OurGame.storageDevice.LoadAsync(
                        containerName, highScoresFilename,
                        delegate(Stream stream)
                        {
                            // Deserialize the stored high score table
                            XmlSerializer serializer =
                                new XmlSerializer(typeof(HighScoreData));
                            entries = (HighScoreData)serializer.Deserialize(
                                stream);
                        });
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // The device is not ready, so the flag is set again and the load is retried on a
                // later Update.
                LoadHighScores();
            }
            #endregion
            showWarning = false;
        }

        void FinishSavingHighScores()
        {
            // The warning stays on until SaveCompleted clears it.
            showWarning = true;
            #region Game on XBOX
            if (OurGame.storageDevice.IsReady)
            {
                try
                {
                    OurGame.storageDevice.SaveAsync(
                        containerName, highScoresFilename,
                        delegate(Stream stream)
                        {
                            XmlSerializer serializer =
                                new XmlSerializer(typeof(HighScoreData));
                            serializer.Serialize(stream, entries);
                        });
                }
                catch (Exception)
                {
                }


            }
            else
            {
                SaveHighScore();
            }
            #endregion
        }

        /// <summary>
        /// The method ranks the playing state's current Score and MaxLevel against the table and,
        /// when the score places, inserts it and saves.
        /// </summary>
        public void SaveHighScore()
        {
            #region Not Loaded Yet
            // High Score hasn't been retrieved yet, so try to load it
            if (entries.PlayerName == null)
            {
                // This marks the save as pending; Update calls this method again once
                // entries.PlayerName is filled.
                newHighScore = true;
                return;
            }
            #endregion
            int pos = -1;          // if pos changes, there was a new highscore, else no new high score! >:)

            #region Ranks his score hischer!!

            // The score takes the first row it strictly beats, so ties rank below existing rows.
            // With the defaults 3,2,2,2,1, a score of 2 gets row 4, a score of 5 gets row 0, and a
            // score of 1 gets no row.
            for (int i = 0; i < entries.Count; i++)
            {
                if (OurGame.PlayingState.Score > entries.Score[i])
                {
                    pos = i;
                    break;
                }
            }
            #endregion

            #region Either insert the new high score or kill this comment ;)

            if (pos > -1)
            {
                AlwaysDisplay = true;

                // A score is inserted only while some gamer is signed in, since the row is named
                // after a gamertag.
                if (SignedInGamer.SignedInGamers.Count > 0)
                {
                    // Shifting from the bottom up drops the last row without overwriting any
                    // other. For pos 1 with five rows, rows 3→4, 2→3 and 1→2 are copied before row
                    // 1 is written.
                    for (int i = entries.Count - 1; i > pos; i--)
                    {
                        entries.PlayerName[i] = entries.PlayerName[i - 1];
                        entries.Score[i] = entries.Score[i - 1];
                        entries.Level[i] = entries.Level[i - 1];
                    }

                    try
                    {
                        // The gamertag is chosen through gamerIndex by the controlling player. Any
                        // lookup failure names the row "Player".
                        entries.PlayerName[pos] = SignedInGamer.SignedInGamers[OurGame.gamerIndex[
                            (int)OurGame.controllingPlayer]].Gamertag;
                    }
                    catch (System.Exception) { entries.PlayerName[pos] = "Player"; }

                    entries.Score[pos] = OurGame.PlayingState.Score;
                    entries.Level[pos] = OurGame.PlayingState.MaxLevel;

                    thisScore = pos;

                    SaveHighScores();
                }
                else
                {
                    // The method returns before the unsubscribe at the end, so the handler stays
                    // attached until a later pass completes. The guide opens with one pane and
                    // does not require an online profile.
                    SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
                    signingIn = true;
                    Guide.ShowSignIn(1, false);
                    return;
                }
            }
            else
                newHighScore = false;
            #endregion
            // Delegates with the same target and method compare equal, so a fresh delegate here
            // removes the handler attached earlier.
            SignedInGamer.SignedIn -= new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
        }

        void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            // A gamer is now signed in, so running SaveHighScore again takes the insertion branch.
            SaveHighScore();
        }

        void InitializeDefaultHighScores()
        {
            // The default table has five rows in descending score order, so the ranking loop's
            // scan from the top holds.
            entries = new HighScoreData(5);

            entries.PlayerName[0] = "Al";
            entries.Score[0] = 3;
            entries.Level[0] = 1;

            entries.PlayerName[1] = "Joe";
            entries.Score[1] = 2;
            entries.Level[1] = 1;

            entries.PlayerName[2] = "Dave";
            entries.Score[2] = 2;
            entries.Level[2] = 1;

            entries.PlayerName[3] = "Beth";
            entries.Score[3] = 2;
            entries.Level[3] = 1;

            entries.PlayerName[4] = "OOOOOOOOOOOOOOO";
            entries.Score[4] = 1;
            entries.Level[4] = 1;
        }
    }
}
