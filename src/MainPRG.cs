/*
 * Runs a tennis match between the keyboard player and the computer, with a title screen and a tour
 * of venues whose next venue is saved encrypted. Each frame Update reads the keys, turns Space
 * plus the arrows into a target sector for HumanSwing, and calls Step, which serves for the
 * computer, fires its planned answers and checks the ball's bounces against the times Launch
 * worked out. Every shot goes through Hit, which places the ball, calls Launch to fill the shared
 * flight fields and switches the players' statuses. PointTo scores, ends games and matches, and on
 * a human match win advances and saves the tour. Draw renders the court, the ball and the texts
 * from the same flight fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace AdvancedTennis
{
    /// <summary>
    /// The game: the title screen, a match against the computer at the tour's venue, and the
    /// tour's progress, saved encrypted. Ground x runs across the court, y along it, z up; the
    /// human plays the lower half (y &lt; 0), the computer the upper one.
    /// </summary>
    public class MainPRG : Game
    {
        // One row a player: 0 the human, 1..3 the computer at each venue difficulty.
        // Columns: power, agility, control, reflexes.
        public static int[,] player_stats = new int[,] {
            { 3, 3, 3, 3 }, { 1, 1, 1, 1 }, { 2, 3, 2, 3 }, { 4, 4, 4, 4 } };

        public const int COURT_HALF_WIDTH = 1400;
        public const int COURT_HALF_LENGTH = 4000;
        /// <summary>
        /// The nine target sectors form a 3 by 3 grid: SectorToX puts the columns at x -1000, 0 and
        /// 1000, and SectorToY puts the rows at 3200, 2200 and 1200 from the net into the far half.
        /// </summary>
        const int SECTOR_STEP_X = 1000;
        const int SECTOR_DEEP_Y = 3200;
        const int SECTOR_STEP_Y = 1000;
        const int NET_HALF_WIDTH = 1800;
        const int NET_HEIGHT = 300;
        const int SERVE_HEIGHT = 800;
        const int MIN_HIT_HEIGHT = 50;
        /// <summary>
        /// BOUNCE_LIFT is the share of the landing's downward speed the ball keeps upward after the
        /// first bounce, and BOUNCE_KEEP the share of its ground speed. MIN_GRAVITY floors the
        /// gravity after the bounce, so bounce2_time stays finite when the arc is nearly flat.
        /// </summary>
        const float BOUNCE_LIFT = 0.6f;
        const float BOUNCE_KEEP = 0.5f;
        const float MIN_GRAVITY = 2000;
        /// <summary>
        /// FillTimings samples the flight every TIMING_STEP ms.
        /// </summary>
        const int TIMING_STEP = 10;
        const int UNREACHABLE = 60000; // a slot for heights that the ball never passes
        const int PERFECT_WINDOW = 60; // ms from answer_timing
        const int GOOD_WINDOW = 130;
        /// <summary>
        /// A press within PERFECT_WINDOW ms on either side is perfect, within GOOD_WINDOW good, and
        /// within SWING_WINDOW poor; earlier than that loses the swing, and later is ignored.
        /// </summary>
        const int SWING_WINDOW = 300;
        /// <summary>
        /// Step waits CPU_SERVE_DELAY after the computer's serve status starts, and holds for
        /// POINT_PAUSE after a point or RESULT_PAUSE after a match before going on.
        /// </summary>
        const int CPU_SERVE_DELAY = 1500;
        const int POINT_PAUSE = 2000;
        const int RESULT_PAUSE = 4000;
        const int GAMES_TO_WIN = 3;

        /// <summary>
        /// LoadTour only accepts a save file of exactly 16 bytes.
        /// </summary>
        const string SAVE_TITLE = "AdvancedTennis";
        const string SAVE_FILE = "tour.sav";
        /// <summary>
        /// Both keys go to Cx.Crypto_Init in the constructor, before any save is read or written.
        /// </summary>
        const string CRYPTO_KEY_A = "Clay&Grass+Conc1";
        const string CRYPTO_KEY_B = "Deuce9Advantage!";

        // Texture ids 1..3 are the court surfaces, by field type.
        const int TEX_NET = 4, TEX_HUMAN = 5, TEX_CPU = 6, TEX_BALL = 7;
        /// <summary>
        /// Ids under which LoadContent registers content and under which it is later drawn or
        /// played; both ends must use the same number.
        /// </summary>
        const int MODEL_PLAYER = 0, MODEL_BALL = 1;
        const int VB_COURT = 0, VB_NET = 1;
        internal const int SND_HIT = 0, SND_BOUNCE = 1, SND_POINT = 2;
        internal const int MUSIC_TITLE = 0, MUSIC_MATCH = 1;
        const uint OUTDOOR_COLOR = 0x6FA8DCFF, INDOOR_COLOR = 0x202030FF;

        // Language items.
        const int TXT_TITLE = 1, TXT_NEXT_VENUE = 2, TXT_SURFACE = 3, TXT_CLAY = 4, TXT_INDOOR = 7, TXT_OUTDOOR = 8;
        /// <summary>
        /// Some items are found by offset: TXT_CLAY plus field type minus 1, TXT_EASY plus
        /// difficulty minus 1, TXT_KEYS plus 0..2, and TXT_LOVE plus points 0..3, so the items in
        /// each run must stay in order.
        /// </summary>
        const int TXT_DIFFICULTY = 9, TXT_EASY = 10, TXT_KEYS = 13, TXT_YOU = 16, TXT_COMPUTER = 17;
        const int TXT_LOVE = 18, TXT_DEUCE = 22, TXT_ADVANTAGE = 23, TXT_SCORE = 24, TXT_GAMES = 25;
        const int TXT_PERFECT = 26, TXT_GOOD = 27, TXT_BOO = 28, TXT_TOO_EARLY = 29, TXT_STREAK = 30;
        const int TXT_SUPER = 31, TXT_SERVES = 32, TXT_OUT = 33, TXT_GAME_TO = 35;
        internal const int TXT_POINT_TO = 34;
        const int TXT_MATCH_WON = 36, TXT_PAUSE = 37, TXT_VENUE = 38;

        public Canv Cx;
        internal MSound Snd;
        internal Language Lang;
        internal Smoke_ParticleSystem smoke;
        internal BallHit_ParticleSystem ball_hit;
        public Player human;
        public Player cpu;

        public int[] forehand_timings = new int[20];
        public int[] smash_timings = new int[20];
        /// <summary>
        /// Set by Launch from where the ball will first land; Step gives the point to the receiver
        /// at that bounce.
        /// </summary>
        public bool is_ball_going_out;
        /// <summary>
        /// The time of the last hit; the dt passed to BallX, BallY and BallZ is counted from it.
        /// </summary>
        public long shot_start_time;

        // The ball in flight: from (ball_x0, ball_y0) at height ball_h0 along (dir_x, dir_y) at
        // ball_speed a second. Its height follows ball_h0 + ball_slope * s - ball_curve * s * s
        // over the ground distance s until the first bounce, ball_range away at bounce1_time ms;
        // it leaves the ground at bounce_vz, slowed to after_speed, under after_gravity, and
        // bounces again at bounce2_time ms.
        double ball_x0, ball_y0, ball_h0, dir_x, dir_y, ball_speed, ball_range, ball_slope, ball_curve;
        double bounce_vz, after_speed, after_gravity;
        internal long bounce1_time, bounce2_time;
        internal bool ball_in_play;
        /// <summary>
        /// 0 until the first bounce and 1 after it, so Step handles each bounce only once.
        /// </summary>
        int bounces;
        internal Player hitter;
        internal Player server;
        /// <summary>
        /// Set by a press that comes too early and cleared by the next Hit, so the human gets one
        /// try at each shot.
        /// </summary>
        bool human_swing_lost;

        internal int venue;
        /// <summary>
        /// Set in PointTo and applied in Step after the result pause, so the finished match's venue
        /// stays on screen until then.
        /// </summary>
        int next_venue;
        internal bool in_match;
        internal bool point_over;
        internal bool match_over;
        long next_time;
        string message = "";
        string shot_text = "";
        /// <summary>
        /// The previous frame's keys, used by Pressed.
        /// </summary>
        KeyboardState old_keys;

        public MainPRG()
        {
            // Lang must exist before the human is made, because the human's name comes from it.
            // The particle systems join Components so that the base Game updates and draws them.
            Content.RootDirectory = "Content";
            Cx = new Canv(this);
            Snd = new MSound(this);
            Lang = new Language();
            Cx.Crypto_Init(CRYPTO_KEY_A, CRYPTO_KEY_B);
            human = new Player(0, false, this, Lang.Item(TXT_YOU));
            smoke = new Smoke_ParticleSystem(this, Content);
            ball_hit = new BallHit_ParticleSystem(this, Content);
            Components.Add(smoke);
            Components.Add(ball_hit);
        }

        protected override void Initialize()
        {
            // The file name goes in as the selector's state object, and SavePath later reads it
            // back from Cx.storage_state_obj.
            Cx.storage_state_obj = SAVE_FILE;
            // The selector returns at once; venue is only loaded when StorageDeviceSelected runs,
            // and until then it stays 0.
            Guide.BeginShowStorageDeviceSelector(StorageDeviceSelected, Cx.storage_state_obj);
            base.Initialize();
        }

        void StorageDeviceSelected(IAsyncResult result)
        {
            Cx.storage_device = Guide.EndShowStorageDeviceSelector(result);
            venue = LoadTour();
        }

        protected override void LoadContent()
        {
            Cx.InitScreen();
            Cx.effect = Content.Load<Effect>("effect");
            // Ids 1..3 follow the field types, so DrawCourt can pass
            // CourtDescriptions.GetFieldType(venue) directly as the texture id.
            Cx.LoadTexture(1, "image/court_clay");
            Cx.LoadTexture(2, "image/court_concrete");
            Cx.LoadTexture(3, "image/court_grass");
            Cx.LoadTexture(TEX_NET, "image/net");
            Cx.LoadTexture(TEX_HUMAN, "image/player_human");
            Cx.LoadTexture(TEX_CPU, "image/player_cpu");
            Cx.LoadTexture(TEX_BALL, "image/ball");
            Cx.LoadModel(MODEL_PLAYER, "model/player");
            Cx.LoadModel(MODEL_BALL, "model/ball");
            // The court spans 2800 across by 8000 along, centred on the net line at y = 0.
            Cx.CreateXYRectVertexBuffer(VB_COURT, -COURT_HALF_WIDTH, -COURT_HALF_LENGTH, COURT_HALF_WIDTH, COURT_HALF_LENGTH, 0);
            Cx.CreateXZRectVertexBuffer(VB_NET, -NET_HALF_WIDTH, 0, NET_HALF_WIDTH, NET_HEIGHT, 0, 0, 0, 1, 1);
            // The camera sits behind the human's half, 15000 back and 5000 up, with z as up.
            Cx.viewMatrix = Matrix.CreateLookAt(new Vector3(0, -15000, 5000), new Vector3(0, 500, 0), new Vector3(0, 0, 1));

            Snd.LoadSoundFX(SND_HIT, "sound/hit");
            Snd.LoadSoundFX(SND_BOUNCE, "sound/bounce");
            Snd.LoadSoundFX(SND_POINT, "sound/point");
            Snd.LoadMusic(MUSIC_TITLE, "music/title");
            Snd.LoadMusic(MUSIC_MATCH, "music/match");
            ShowTitle();
        }

        protected override void UnloadContent()
        {
            Snd.FreeSoundFX(SND_HIT);
            Snd.FreeSoundFX(SND_BOUNCE);
            Snd.FreeSoundFX(SND_POINT);
            Snd.FreeMusic(MUSIC_TITLE);
            Snd.FreeMusic(MUSIC_MATCH);
        }

        bool Pressed(KeyboardState keys, Keys key)
        {
            // With Cx.ActivateKeyRelease set, a key counts only on the frame it goes down;
            // otherwise it counts on every frame it is held.
            return keys.IsKeyDown(key) && (!Cx.ActivateKeyRelease || !old_keys.IsKeyDown(key));
        }

        protected override void Update(GameTime gameTime)
        {
            KeyboardState keys = Keyboard.GetState();
            if (Pressed(keys, Keys.Escape))
                Exit();
            if (!in_match)
            {
                if (Pressed(keys, Keys.Enter))
                    StartMatch();
            }
            else
            {
                if (Pressed(keys, Keys.P))
                    TogglePause();
                if (Pressed(keys, Keys.Space))
                {
                    // The arrows held with Space pick the sector: Up, none or Down give rows 0..2,
                    // and Left, none or Right give columns 0..2. Up with Right gives 0 * 3 + 2 + 1
                    // = 3, which targets (1000, 3200).
                    int row = keys.IsKeyDown(Keys.Up) ? 0 : keys.IsKeyDown(Keys.Down) ? 2 : 1;
                    int column = keys.IsKeyDown(Keys.Left) ? 0 : keys.IsKeyDown(Keys.Right) ? 2 : 1;
                    HumanSwing(row * 3 + column + 1);
                }
                Step();
            }
            // Stored after every check, so the next frame's Pressed compares against this frame.
            old_keys = keys;

            smoke.SetCamera(Cx.viewMatrix, Cx.projectionMatrix);
            ball_hit.SetCamera(Cx.viewMatrix, Cx.projectionMatrix);
            // While paused the components are not updated, so particles neither move nor age.
            if (!Cx.Pause)
                base.Update(gameTime);
        }

        void ShowTitle()
        {
            // With in_match false, Update waits for Enter and Draw shows the title.
            in_match = false;
            Snd.PlayMusic(MUSIC_TITLE, true);
        }

        internal void StartMatch()
        {
            // A new computer player is made for each match at the venue's difficulty. The human
            // object lasts across matches, so its score, games and combo are zeroed here. The
            // human serves first.
            cpu = new Player(CourtDescriptions.GetGameDifficult(venue), true, this, Lang.Item(TXT_COMPUTER));
            human.opponent = cpu;
            cpu.opponent = human;
            human.score = 0;
            human.games = 0;
            human.combo = 0;
            server = human;
            in_match = true;
            match_over = false;
            Snd.PlayMusic(MUSIC_MATCH, true);
            StartPoint();
        }

        internal void StartPoint()
        {
            long now = Cx.CurrentTime();
            // The ball goes back to the server's hand; Step's computer serve delay counts from
            // cpu.status_start_time.
            server.SetStatus(Player.STATUS_SERVE, now);
            server.opponent.SetStatus(Player.STATUS_SERVE_WAIT, now);
            ball_in_play = false;
            point_over = false;
            shot_text = "";
            message = string.Format(Lang.Item(TXT_SERVES), server.name);
        }

        internal void TogglePause()
        {
            // Music pauses and resumes with the game.
            if (Cx.Pause)
            {
                Cx.DeActivatePause();
                Snd.ResumeMusic();
            }
            else
            {
                Cx.ActivatePause();
                Snd.PauseMusic();
            }
        }

        /// <summary>
        /// Space: the human serves, or answers the computer's shot. How near the press falls to
        /// answer_timing gives the shot's quality; a press far too early loses the swing.
        /// </summary>
        internal void HumanSwing(int sector)
        {
            if (Cx.Pause || point_over)
                return;
            long now = Cx.CurrentTime();
            // Before the ball is in play, Space only serves, and only when the human is the
            // server; a serve is always a good shot.
            if (!ball_in_play)
            {
                if (server == human)
                {
                    human.SetAnswerShotSector(sector);
                    Hit(human, Player.COMBO_GOOD, now);
                }
                return;
            }
            // Only an answer to the computer's shot counts, once per shot, and not when the
            // human's answer type is a miss.
            if (hitter != cpu || human_swing_lost || human.GetAnswerShotType() == Player.SHOT_MISS)
                return;

            // early > 0 means the press came before answer_timing. At 100 ms early the miss of 100
            // is past PERFECT_WINDOW 60 but within GOOD_WINDOW 130, so the shot is good. At 200 ms
            // early it is poor, and at 400 ms early the swing is lost.
            long early = human.answer_timing - now;
            if (early > SWING_WINDOW)
            {
                human.input_too_early++;
                human_swing_lost = true;
                message = Lang.Item(TXT_TOO_EARLY);
                return;
            }
            // A press more than SWING_WINDOW late is ignored; the ball flies on and Step decides
            // the point at a bounce.
            if (early < -SWING_WINDOW)
                return;
            long miss = Math.Abs(early);
            human.SetAnswerShotSector(sector);
            Hit(human, (miss <= PERFECT_WINDOW) ? Player.COMBO_PERFECT
                     : (miss <= GOOD_WINDOW) ? Player.COMBO_GOOD : Player.COMBO_BOO, now);
        }

        /// <summary>
        /// One frame of the match at Cx.CurrentTime(): the computer's serve and answers, the
        /// players' runs, the ball's bounces and the points they end.
        /// </summary>
        internal void Step()
        {
            if (!in_match || Cx.Pause)
                return;
            long now = Cx.CurrentTime();
            // After a point, Step waits for next_time, then either returns to the title with
            // next_venue or starts the next serve.
            if (point_over)
            {
                if (now >= next_time)
                {
                    if (match_over)
                    {
                        venue = next_venue;
                        ShowTitle();
                    }
                    else
                        StartPoint();
                }
                return;
            }
            if (!ball_in_play)
            {
                // The computer serves CPU_SERVE_DELAY ms after its status started, and the wait so
                // far becomes its catch time. For example, 1500 ms with control 20 gives 1500 * 20
                // / 100 = 300, a good shot.
                if (server == cpu && now >= cpu.status_start_time + CPU_SERVE_DELAY)
                    Hit(cpu, ShotQuality_CPU(cpu.Control(), (int)(now - cpu.status_start_time)), now);
                return;
            }

            // Positions are brought up to date before the answer check.
            human.UpdatePlayerPosition(now);
            cpu.UpdatePlayerPosition(now);
            // The computer strikes at its planned answer_timing. That time, not now, is the hit
            // time, so the ball leaves from where it was then even if the frame came late.
            if (hitter == human && cpu.GetAnswerShotType() != Player.SHOT_MISS && now >= cpu.answer_timing)
            {
                // The time the computer stood waiting in place makes its shot.
                int slack = (cpu.status == Player.STATUS_DEFENDING_WAIT)
                          ? (int)(cpu.answer_timing - cpu.status_start_time) : 0;
                Hit(cpu, ShotQuality_CPU(cpu.Control(), slack), cpu.answer_timing);
                return;
            }

            // The else lets at most one bounce happen per frame, and bounces makes sure each is
            // handled once.
            long dt = now - shot_start_time;
            if (bounces == 0 && dt >= bounce1_time)
            {
                Bounce(ball_range);
                // An out first bounce gives the point to the receiver at once.
                if (is_ball_going_out)
                    PointTo(hitter.opponent, TXT_OUT, now);
            }
            else if (bounces == 1 && dt >= bounce2_time)
            {
                // A second bounce with no answer wins the point for the hitter. Its spot is the
                // first landing plus the ground run after it.
                Bounce(ball_range + after_speed * (bounce2_time - bounce1_time) / 1000.0);
                PointTo(hitter, TXT_POINT_TO, now);
            }
        }

        void Bounce(double distance)
        {
            bounces++;
            Snd.PlaySoundFX(SND_BOUNCE, false);
            // distance is measured from the hit point along the shot direction; the smoke sits on
            // the ground.
            Vector3 at = new Vector3((float)(ball_x0 + dir_x * distance), (float)(ball_y0 + dir_y * distance), 0);
            for (int i = 0; i < 10; i++)
                smoke.AddParticle(at, new Vector3(0, 0, 0));
        }

        /// <summary>
        /// p hits the ball at time: from the server's hand, or from where the ball then is,
        /// toward p's answer sector. The defender works out its answer, then the hitter
        /// goes back to guard.
        /// </summary>
        void Hit(Player p, int quality, long time)
        {
            int type = (int)p.GetAnswerShotType();
            int sector = (int)p.GetAnswerShotSector();
            // A serve leaves from the player's spot at SERVE_HEIGHT.
            double x = p.x, y = p.y, z = SERVE_HEIGHT;
            if (ball_in_play)
            {
                // A return leaves from the ball's place dt ms into the old flight, no lower than
                // MIN_HIT_HEIGHT, so Launch starts above the ground.
                long dt = time - shot_start_time;
                x = BallX((int)dt, dt < bounce1_time);
                y = BallY((int)dt, dt < bounce1_time);
                z = Math.Max(MIN_HIT_HEIGHT, BallZ(dt));
            }
            // -playing_side mirrors the target into the opponent's half. The quality sets the shot
            // angle, and the perfect angle sets how far a worse shot overshoots.
            Launch(x, y, z, SectorToX(sector), -p.playing_side * SectorToY(sector), p.Power(),
                p.GetShotAngle(quality, type), p.GetShotAngle(Player.COMBO_PERFECT, type), p.playing_side);
            // The hit time can be earlier than now for the computer's answer, and every later
            // flight time counts from it.
            shot_start_time = time;
            hitter = p;
            ball_in_play = true;
            bounces = 0;
            human_swing_lost = false;

            p.SetCombo(quality);
            // The receiver starts moving to defend, and the hitter becomes the attacker.
            p.opponent.SetStatus(Player.STATUS_DEFENDING_MOVING, time);
            p.SetStatus(Player.STATUS_ATTACKING, time);

            message = "";
            shot_text = string.Format(Lang.Item(TXT_SCORE), p.name, Lang.Item(
                (quality == Player.COMBO_PERFECT) ? TXT_PERFECT : (quality == Player.COMBO_GOOD) ? TXT_GOOD : TXT_BOO));
            Snd.PlaySoundFX(SND_HIT, false);
            for (int i = 0; i < 20; i++)
                ball_hit.AddParticle(new Vector3((float)x, (float)y, (float)z), new Vector3(0, 0, 0));
        }

        /// <summary>
        /// Sets the ball's flight. A shot at its type's perfect angle comes down on the target;
        /// a higher one climbs higher and carries further.
        /// </summary>
        void Launch(double x, double y, double z, int target_x, int target_y, int power, int angle,
            int perfect_angle, int side)
        {
            double dx = target_x - x, dy = target_y - y;
            // At least 1, so a target right under the ball does not divide by zero.
            double distance = Math.Max(1, Math.Sqrt(dx * dx + dy * dy));
            double slope = Math.Tan(angle * Math.PI / 180);

            ball_x0 = x;
            ball_y0 = y;
            ball_h0 = z;
            dir_x = dx / distance;
            dir_y = dy / distance;
            // The ground speed is the horizontal part of the power at this angle.
            ball_speed = power * Math.Cos(angle * Math.PI / 180);
            // An angle above the perfect one lengthens the flight by half the tangent difference
            // times the distance. For example, 6200 to the target at 20 degrees against a perfect
            // 10 gives 6200 * (1 + (0.364 - 0.176) / 2) ≈ 6783.
            ball_range = distance * (1 + (slope - Math.Tan(perfect_angle * Math.PI / 180)) / 2);
            // The slope is never steeper downward than a straight line to the landing point, which
            // keeps ball_curve at 0 or above.
            ball_slope = Math.Max(slope, -z / ball_range);
            // This makes the height reach 0 at ball_range, because h0 + slope * R - curve * R² =
            // 0. For example, z 800, slope 0.176 and R 6200 give curve ≈ 1893 / 38440000 ≈
            // 0.0000492.
            ball_curve = (z + ball_slope * ball_range) / (ball_range * ball_range);
            // The ms to cover the range; for example, 6200 at 3900 a second takes about 1589 ms.
            bounce1_time = (long)(1000 * ball_range / ball_speed);

            // The vertical speed at landing is the arc's time derivative at s = ball_range. It
            // works out to -(slope + 2z / R) times the speed, which is negative for any z above 0,
            // so bounce_vz is positive.
            double landing_vz = ball_speed * (ball_slope - 2 * ball_curve * ball_range);
            bounce_vz = -BOUNCE_LIFT * landing_vz;
            after_speed = BOUNCE_KEEP * ball_speed;
            // After the bounce, gravity matches the arc's vertical acceleration 2 * curve *
            // speed², floored at MIN_GRAVITY.
            after_gravity = Math.Max(MIN_GRAVITY, 2 * ball_curve * ball_speed * ball_speed);
            // The second bounce comes after the rise and fall of 2 * vz / g seconds.
            bounce2_time = bounce1_time + (long)(2000 * bounce_vz / after_gravity);

            double bx = x + dir_x * ball_range, by = y + dir_y * ball_range;
            // The ball is out unless it lands on the half whose sign is -side and inside both
            // court half sizes. A landing exactly on y = 0 has sign 0 and counts as out.
            is_ball_going_out = Math.Sign(by) != -side || Math.Abs(by) > COURT_HALF_LENGTH
                             || Math.Abs(bx) > COURT_HALF_WIDTH;
        }

        double BallDistance(long dt, bool is_before_bounce)
        {
            // The ball moves in a straight line at ball_speed before the bounce, then covers
            // ball_range plus after_speed over the time since the bounce.
            return is_before_bounce ? ball_speed * dt / 1000.0
                                    : ball_range + after_speed * (dt - bounce1_time) / 1000.0;
        }

        /// <summary>
        /// Where the ball is on the ground dt ms after shot_start_time, on its arc before or
        /// after the first bounce.
        /// </summary>
        public int BallX(int dt, bool is_before_bounce)
        {
            return (int)(ball_x0 + dir_x * BallDistance(dt, is_before_bounce));
        }

        public int BallY(int dt, bool is_before_bounce)
        {
            return (int)(ball_y0 + dir_y * BallDistance(dt, is_before_bounce));
        }

        internal double BallZ(long dt)
        {
            // Before the bounce, the height follows the arc by ground distance. After it, the ball
            // is thrown up from the ground at bounce_vz and held at 0 once it falls back, so past
            // bounce2_time it stays on the ground.
            if (dt <= bounce1_time)
            {
                double s = ball_speed * dt / 1000.0;
                return ball_h0 + ball_slope * s - ball_curve * s * s;
            }
            double t = (dt - bounce1_time) / 1000.0;
            return Math.Max(0, bounce_vz * t - after_gravity * t * t / 2);
        }

        /// <summary>
        /// Fills the slots with times after shot_start_time at which the ball is between the
        /// heights: the first MAX_DEFENSE_POSITIONS / 2 spread over the flight before the first
        /// bounce, the others over the flight between the bounces, earliest first. A slot whose
        /// part of the flight never passes those heights gets a time when the ball is far out of
        /// reach.
        /// </summary>
        public void ComputeShotTimings(int min_height, int max_height, ref int[] timings)
        {
            int before_slots = Player.MAX_DEFENSE_POSITIONS / 2;
            FillTimings(timings, 0, before_slots, 0, bounce1_time, min_height, max_height);
            // The second range starts 1 ms after the bounce, so the landing instant belongs only
            // to the first.
            FillTimings(timings, before_slots, timings.Length, bounce1_time + 1, bounce2_time, min_height, max_height);
        }

        void FillTimings(int[] timings, int first, int end, long from, long to, int min_height, int max_height)
        {
            List<int> times = new List<int>();
            // The flight is sampled every TIMING_STEP ms from from, and the last sample is
            // included when it falls exactly on to.
            for (long t = from; t <= to; t += TIMING_STEP)
            {
                double z = BallZ(t);
                if (z >= min_height && z <= max_height)
                    times.Add((int)t);
            }
            // Each slot picks one of a set of evenly spaced samples, with the first and last
            // included. For example, 5 slots over 41 samples take indices 0, 10, 20, 30 and 40. A
            // single slot takes the earliest sample, and with no sample every slot gets
            // UNREACHABLE.
            for (int i = first; i < end; i++)
                timings[i] = (times.Count == 0) ? UNREACHABLE
                           : times[(i - first) * (times.Count - 1) / Math.Max(1, end - first - 1)];
        }

        public int SectorToX(int sector)
        {
            // Sector 5, the centre one, gives x 0.
            return ((sector - 1) % 3 - 1) * SECTOR_STEP_X;
        }

        public int SectorToY(int sector)
        {
            return SECTOR_DEEP_Y - ((sector - 1) / 3) * SECTOR_STEP_Y;
        }

        /// <summary>
        /// The computer's shot: the better its control and the longer it was in place before
        /// the ball (catch_time, ms), the cleaner.
        /// </summary>
        public int ShotQuality_CPU(int control, int catch_time)
        {
            // For example, catch_time 500 with control 50 gives a margin of 250, a good shot; 800
            // would give 400, a perfect one.
            int margin = catch_time * control / 100;
            if (margin >= 400)
                return Player.COMBO_PERFECT;
            if (margin >= 150)
                return Player.COMBO_GOOD;
            return Player.COMBO_BOO;
        }

        /// <summary>
        /// The value percent of the way from a to b.
        /// </summary>
        public int blend(int a, int b, int percent)
        {
            // Integer math truncates: blend(100, 200, 25) = 125 and blend(0, 10, 15) = 1.
            return a + (b - a) * percent / 100;
        }

        internal void PointTo(Player winner, int text, long now)
        {
            Player loser = winner.opponent;
            winner.score++;
            ball_in_play = false;
            point_over = true;
            next_time = now + POINT_PAUSE;
            message = string.Format(Lang.Item(text), winner.name);
            Snd.PlaySoundFX(SND_POINT, false);

            // A game needs 4 points and a 2-point lead, so 4-2 and 5-3 win while 4-3 plays on. The
            // points reset and the serve passes to the other player.
            if (winner.score >= 4 && winner.score - loser.score >= 2)
            {
                winner.games++;
                winner.score = 0;
                loser.score = 0;
                server = server.opponent;
                message = string.Format(Lang.Item(TXT_GAME_TO), winner.name);
                // Each later message overwrites the earlier one, so only the biggest result shows.
                if (winner.games >= GAMES_TO_WIN)
                {
                    match_over = true;
                    next_time = now + RESULT_PAUSE;
                    message = string.Format(Lang.Item(TXT_MATCH_WON), winner.name);
                    next_venue = venue;
                    // Only a human win advances the tour, wrapping to venue 0 after the last
                    // venue, and saves it; a loss replays the same venue.
                    if (winner == human)
                    {
                        next_venue = (venue + 1) % CourtDescriptions.name.Length;
                        SaveTour(next_venue);
                    }
                }
            }
        }

        static string TourRecord(int venue_id)
        {
            // Venue 3, for example, gives "TOUR03" padded with dots to 16 characters.
            return string.Format("TOUR{0:D2}", venue_id).PadRight(16, '.');
        }

        string SavePath(StorageContainer container)
        {
            return Path.Combine(container.Path, (string)Cx.storage_state_obj);
        }

        void SaveTour(int venue_id)
        {
            StorageContainer container = Cx.storage_device.OpenContainer(SAVE_TITLE);
            File.WriteAllBytes(SavePath(container), Cx.Crypto_Encrypt(TourRecord(venue_id)));
            container.Dispose();
        }

        /// <summary>
        /// The saved venue; the first one when there is no save, or it is not a tour record.
        /// </summary>
        int LoadTour()
        {
            StorageContainer container = Cx.storage_device.OpenContainer(SAVE_TITLE);
            string path = SavePath(container);
            container.Dispose();
            if (!File.Exists(path))
                return 0;
            byte[] data = File.ReadAllBytes(path);
            if (data.Length != 16)
                return 0;
            string record = Cx.Crypto_Decrypt(data);
            int saved;
            // The two digits after TOUR must name a known venue and rebuild the exact record;
            // otherwise the tour starts from 0.
            if (int.TryParse(record.Substring(4, 2), out saved) && saved < CourtDescriptions.name.Length
                && record == TourRecord(saved))
                return saved;
            return 0;
        }

        protected override void Draw(GameTime gameTime)
        {
            bool indoor = CourtDescriptions.is_indoor[venue];
            // Indoor venues get the dark clear colour and no light in DrawCourt.
            Cx.Clear3d(indoor ? INDOOR_COLOR : OUTDOOR_COLOR);
            if (in_match)
                DrawCourt(indoor);
            // The particle components draw after the court and before the text.
            base.Draw(gameTime);

            Cx.SpriteDrawBegin();
            if (in_match)
                DrawMatchTexts();
            else
                DrawTitle();
            Cx.SpriteDrawEnd();
        }

        void DrawCourt(bool indoor)
        {
            Vector3 light = indoor ? Cx.no_light : Cx.default_light;
            Cx.DrawRectVertexBuffer(VB_NET, 0, 0, 0, 1, 0, TEX_NET, 1);
            Cx.DrawRectVertexBuffer(VB_COURT, 0, 0, 0, 1, 0, CourtDescriptions.GetFieldType(venue), 1);
            Cx.DrawModel(MODEL_PLAYER, human.x, human.y, 0, TEX_HUMAN, ref light, 1);
            Cx.DrawModel(MODEL_PLAYER, cpu.x, cpu.y, 0, TEX_CPU, ref light, 1);
            // In flight, the ball follows the current shot; otherwise it sits in the server's
            // hand.
            if (ball_in_play)
            {
                long dt = Cx.CurrentTime() - shot_start_time;
                Cx.DrawModel(MODEL_BALL, BallX((int)dt, dt < bounce1_time), BallY((int)dt, dt < bounce1_time),
                    (float)BallZ(dt), TEX_BALL, ref light, 1);
            }
            else
                Cx.DrawModel(MODEL_BALL, server.x, server.y, SERVE_HEIGHT, TEX_BALL, ref light, 1);
        }

        static readonly Color WHITE = new Color(255, 255, 255, 255);
        static readonly Color YELLOW = new Color(255, 230, 0, 255);

        void DrawTitle()
        {
            int difficulty = CourtDescriptions.GetGameDifficult(venue);
            Cx.Text(0, Lang.Item(TXT_TITLE), Canv.MinXSafe, Canv.MinYSafe, 0, YELLOW);
            Cx.Text(1, string.Format(Lang.Item(TXT_NEXT_VENUE), CourtDescriptions.name[venue]), Canv.MinXSafe, 200, 0, WHITE);
            Cx.Text(2, string.Format(Lang.Item(TXT_SURFACE), Lang.Item(TXT_CLAY + CourtDescriptions.GetFieldType(venue) - 1)),
                Canv.MinXSafe, 260, 0, WHITE);
            Cx.Text(2, Lang.Item(CourtDescriptions.is_indoor[venue] ? TXT_INDOOR : TXT_OUTDOOR), Canv.MinXSafe, 300, 0, WHITE);
            Cx.Text(2, string.Format(Lang.Item(TXT_DIFFICULTY), Lang.Item(TXT_EASY + difficulty - 1)), Canv.MinXSafe, 340, 0, WHITE);
            for (int i = 0; i < 3; i++)
                Cx.Text(3, Lang.Item(TXT_KEYS + i), Canv.MinXSafe, 460 + 40 * i, 0, WHITE);
        }

        string Points(Player p)
        {
            // Points 0, 1, 2 and 3 or more show as the items counted on from TXT_LOVE.
            return string.Format(Lang.Item(TXT_SCORE), p.name, Lang.Item(TXT_LOVE + Math.Min(p.score, 3)));
        }

        void DrawMatchTexts()
        {
            List<string> lines = new List<string>();
            lines.Add(string.Format(Lang.Item(TXT_VENUE), CourtDescriptions.name[venue]));
            // Once both players have 3 points or more, a level score shows as deuce and otherwise
            // as advantage to the leader.
            if (human.score >= 3 && cpu.score >= 3)
                lines.Add((human.score == cpu.score) ? Lang.Item(TXT_DEUCE)
                    : string.Format(Lang.Item(TXT_ADVANTAGE), (human.score > cpu.score ? human : cpu).name));
            else
            {
                lines.Add(Points(human));
                lines.Add(Points(cpu));
            }
            lines.Add(string.Format(Lang.Item(TXT_GAMES), human.games, cpu.games));
            lines.Add(message);
            lines.Add(shot_text);
            if (human.GetPerfectStreak() > 0)
                lines.Add(string.Format(Lang.Item(TXT_STREAK), human.GetPerfectStreak()));
            if (human.isSuperStatus())
                lines.Add(Lang.Item(TXT_SUPER));
            if (Cx.Pause)
                lines.Add(Lang.Item(TXT_PAUSE));

            int y = Canv.MinYSafe;
            foreach (string line in lines)
            {
                // Empty lines, such as a cleared message, take no row.
                if (line.Length == 0)
                    continue;
                Cx.Text(2, line, Canv.MinXSafe, y, 0, WHITE);
                y += 40;
            }
        }
    }
}
