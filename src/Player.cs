/*
 * Models one tennis player: stats taken from a shared table, movement across the court, and the
 * choice of how to answer an incoming ball. SetStatus drives a small state machine: serves place
 * the player, attacking runs back toward the guard line, and defending calls PrecomputeDefense,
 * which scores candidate answers, packs the winner into answer_shot and runs toward the hit point.
 * UpdatePlayerPosition must be called each frame after RunTo to move the player and end the run.
 * Perfect-shot streaks kept in combo boost every stat accessor, and opponent must be assigned
 * before serving or defending, since those paths read its fields.
 */
namespace AdvancedTennis {
   using System;

   public class Player {
      /// <summary>
      /// Sideways gap kept between player and ball for forehand and lob answers; smashes use no
      /// offset, and the sign picks the side of the body.
      /// </summary>
      public const int BACKFOREHAND_PLAYER_OFFSET = 300;

      /// <summary>
      /// Ball-timing indices in the order defense tries them; an index below MAX_DEFENSE_POSITIONS
      /// / 2 (15 / 2 = 7 in integer math) is read as a hit before the bounce.
      /// </summary>
      public static readonly int[] best_defense_positions = {
         7, 12, 17, 11, 13, 16, 18, 10, 14, 15, 6, 8, 19, 5, 9
      };

      public static int MAX_DEFENSE_POSITIONS = best_defense_positions.Length;

      public const int STATUS_IDLE = 0;
      public const int STATUS_SERVE = 1;
      public const int STATUS_SERVE_WAIT = 2;
      public const int STATUS_ATTACKING = 3;
      public const int STATUS_DEFENDING_MOVING = 4;
      public const int STATUS_DEFENDING_WAIT = 5;

      public const int SHOT_MISS = 0;
      public const int SHOT_FOREHAND = 1;
      public const int SHOT_LOB = 2;
      public const int SHOT_SMASH = 3;

      /// <summary>
      /// Combo type flags sit above the low 16 bits of combo, which hold the perfect-shot count.
      /// </summary>
      public const int COMBO_BOO = 1 << 16;
      public const int COMBO_GOOD = 1 << 17;
      public const int COMBO_PERFECT = 1 << 18;

      public Avatar avatar;
      /// <summary>
      /// Court coordinates: y takes the sign of playing_side on this player's half, with 0 at the
      /// net.
      /// </summary>
      public int x, y;
      public int end_x, end_y;
      public int start_x, start_y;
      public int vx, vy;
      private int old_dist;
      /// <summary>
      /// Absolute time, computed as shot_start_time plus the chosen timing.
      /// </summary>
      public long answer_timing; // The correct time to hit the ball.
      /// <summary>
      /// playing_side is 1 for the upper half and -1 for the lower, and it is multiplied into y
      /// positions throughout.
      /// </summary>
      public int id, status, playing_side, score, games;

      public long status_start_time;
      /// <summary>
      /// y of the line the player returns to between shots: 4000 from the net normally, 700 when up
      /// at the net.
      /// </summary>
      private int guard_position_y;

      private MainPRG main_prg;
      private Canv Cx;
      public Player opponent;

      /// <summary>
      /// Packed answer: bits 0-7 timing index, 8-15 target sector, 16-19 shot type, and 20-23 all
      /// set when the offset was positive, which marks it as not a backshot.
      /// </summary>
      public uint answer_shot;

      public bool is_doing_backshot;
      private bool is_up_to_the_net;

      public int combo;
      public int input_too_early;

      public string name;
      private int _power = 7500;
      private int _agility = 2000;
      private int _control = 70;
      private int _reflexes_delay = 200;

      /// <summary>
      /// Milliseconds an attacking player waits after the status change before moving.
      /// </summary>
      public int shot_delay = 400;

      public Player(int _id, bool _isPlayingUpper, MainPRG _main_prg,
                    string _name) {
         id = _id;
         name = _name;
         playing_side = _isPlayingUpper ? 1 : -1;
         avatar = null;
         main_prg = _main_prg;
         Cx = main_prg.Cx;
         // Each stat is a linear map of the table value; for example a stat of 2 gives power 7600,
         // agility 1800, control 74 and a reflex delay of 220 ms.
         _power = MainPRG.player_stats[id, 0] * 800 + 6000;
         _agility = MainPRG.player_stats[id, 1] * 100 + 1600;
         _control = MainPRG.player_stats[id, 2] * 12 + 50;
         _reflexes_delay = 300 - 40 * (MainPRG.player_stats[id, 3]);
      }

      /// <summary>
      /// True after four or more perfect shots in a row, which scales the stats below.
      /// </summary>
      public Boolean isSuperStatus() {
         return (GetPerfectStreak() >= 4);
      }

      public int Power() {
         int reference = isSuperStatus() ? 15 : 10;

         return (_power * reference) / 10;
      }

      public int Agility() {
         int reference = isSuperStatus() ? 15 : 10;

         return (_agility * reference) / 10;
      }

      public int Control() {
         int reference = isSuperStatus() ? 15 : 10;

         return (_control * reference) / 10;
      }

      /// <summary>
      /// Super status shortens the delay to 70%, while the other stats grow to 150%.
      /// </summary>
      public int Reflexes_delay() {
         int reference = isSuperStatus() ? 7 : 10;

         return (_reflexes_delay * reference) / 10;
      }

      private int FastDist(int dx, int dy) {
         return Math.Abs(dx) + Math.Abs(dy);
      }

      public int Dist(int dx, int dy) {
         try {
            // Squares are taken in long so large coordinates cannot overflow int before the root.
            return (int)(Math.Sqrt((long)dx * dx + (long)dy * dy));
         } catch (ArithmeticException) {
            return 0;
         }
      }

      /**
      * The player will run to the specified coordinates.
      */
      public void RunTo(int _end_x, int _end_y) {
         // Records the start point and the initial distance so UpdatePlayerPosition can
         // interpolate from start and detect when the target is passed.
         start_x = x;
         start_y = y;
         end_x = _end_x;
         end_y = _end_y;
         int angle;

         int ddx = end_x - start_x;
         int ddy = end_y - start_y;

         angle = Cx.aTan(ddx, ddy);
         old_dist = Dist(ddx, ddy);

         // Speed along the heading scales with Agility; UpdatePlayerPosition applies it per 1000
         // ms of elapsed time.
         vx = Cx.Cos(angle) * Agility() / 100;
         vy = Cx.Sin(angle) * Agility() / 100;
      }

      // Calculate how much should I wait before leaving to catch the ball.
      private int CatchBallTime(int dt, int offset_x, bool is_before_bounce) {
         int iball_pos_x = main_prg.BallX(dt, is_before_bounce);
         int iball_pos_y = main_prg.BallY(dt, is_before_bounce);

         // Ball still on the opponent's half: returns a large slack instead of a travel estimate.
         if (iball_pos_y * playing_side < 0) {
            return 15000;
         }

         return dt - ((1000 * Dist(iball_pos_x - x - offset_x,
                                   iball_pos_y - y) / Agility()) +
                      Reflexes_delay());
      }

      // Estimate how hard it will be for the enemy to answer the shot.
      private int EnemyCatchBallHeuristic(int pl_x, int pl_y, int en_x, int en_y,
                                          int shot_type, int shot_sector) {
         int iball_pos_x, iball_pos_y, to_angle, enemy_ball_dist, player_ball_dist;

         iball_pos_x = main_prg.SectorToX(shot_sector);
         // The target lies on the opponent's half, hence the negated side.
         iball_pos_y = -playing_side * main_prg.SectorToY(shot_sector);
         to_angle =
             Math.Abs(Cx.aTan(en_x - pl_x, en_y - pl_y) -
                      Cx.aTan(iball_pos_x - pl_x, iball_pos_y - pl_y));
         enemy_ball_dist = FastDist(en_x - iball_pos_x, en_y - iball_pos_y);
         player_ball_dist = FastDist(pl_x - iball_pos_x, pl_y - iball_pos_y);

         if (shot_type == SHOT_LOB) {
            return to_angle * 100 + enemy_ball_dist * enemy_ball_dist / 1000 +
                                (3900 - Math.Abs(en_y)) * 2 -
                                player_ball_dist * (100 - Control()) / 100 +
                                ((Math.Abs(en_y) < 1000) ? 10000 : 0);
         } else {
            return to_angle * 300 + enemy_ball_dist * 3 +
                                ((shot_type == SHOT_SMASH) ? 30000 : 0) +
                                Math.Abs(iball_pos_y) * 4 *
                                    (200 - Control()) / 100;
         }
      }

      /// <summary>
      /// Returns the packed answer with the highest score over shot type, sector 1-9, timing step
      /// and body side. The first pass gets a 5000 bonus; the mirrored-side second pass runs only
      /// if no score reached 30000.
      /// </summary>
      private uint PrecomputeDefense_FindBestShot() {
         int shot = 0;
         int delta_score, best_shot = 0, best_score = 0;
         int backshot_check;

         // In two passes, check shots that can work and pass
         for (backshot_check = 0; backshot_check < 2 &&
                                  ((backshot_check < 1) || (best_score < 30000));
              backshot_check++) {
            for (int shot_type = 1; shot_type <= 3; shot_type++) {
               // For the human, the increment jumps from lob to smash, so only forehand and smash
               // are scored.
               if (main_prg.human == this && shot_type == SHOT_LOB) {
                  // skip Lob shot for the human player
                  shot_type++;
               }
               for (int shot_sector = 1; shot_sector < 10; shot_sector++) {
                  bool is_before_bounce;
                  bool reachable = false;
                  int step;
                  // Keeps stepping until a reachable timing is found or the list ends, but always
                  // tries at least the first three; only those three can set reachable.
                  for (step = 0;
                       (!reachable && (step < MAX_DEFENSE_POSITIONS)) ||
                       (step < 3);
                       step++) {
                     int t, shot_t;
                     int catch_time, time_precision;
                     int exact_bx, exact_by;
                     int guard_dist, guard_time, guard_percent;
                     int ipos_enemy_y;
                     int ipos_enemy_x;
                     int shot_offset;

                     t = best_defense_positions[step];

                     is_before_bounce = (t < MAX_DEFENSE_POSITIONS / 2);

                     shot_t = (shot_type == SHOT_SMASH) ? main_prg.smash_timings[t]
                                                        : main_prg.forehand_timings[t];

                     exact_bx = main_prg.BallX(shot_t, is_before_bounce);
                     exact_by = main_prg.BallY(shot_t, is_before_bounce);

                     // Delta Score changes based on what pass we are on
                     delta_score = ((1 - backshot_check) * 5000);

                     // Place the player beside the ball; the second pass tries
                     // the other side.
                     shot_offset = ((shot_type == SHOT_SMASH) ? 0 : Math.Sign(exact_bx) * BACKFOREHAND_PLAYER_OFFSET) *
                                       ((backshot_check == 0) ? 1 : (-1));

                     // Ignore balls out of range or on a wrong direction.
                     if ((Math.Sign(exact_by)) == playing_side &&
                         (Math.Abs(exact_by) < 7000)) {
                        catch_time = CatchBallTime(shot_t, shot_offset,
                                                   is_before_bounce);
                        time_precision = 0;
                        shot = t;
                        // |=  makes sense OR'ing the bits
                        shot |= shot_sector << 8;
                        // The type bits are set only when the ball can be reached in time, so an
                        // unreachable candidate keeps type 0 (a miss).
                        if (catch_time > 0) {
                           shot |= shot_type << 16;
                        }

                        if (shot_offset > 0) {
                           shot |= ((1 << 4) - 1) << 20;
                        }

                        if (catch_time > 0 && step < 3) {
                           reachable = true;
                        }

                        // Reachable balls earn a random term, a quality bonus (+50000 if not a
                        // BOO, otherwise the centre sector 5 or an even sector), a penalty that
                        // grows with agility relative to the ball's distance from the court
                        // centre, and the opponent-difficulty heuristic.
                        delta_score += (catch_time * 10) + 30000;
                        if (catch_time > 0) {
                           delta_score += Cx.Rand(10000);
                           if (main_prg.ShotQuality_CPU(Control(), catch_time) !=
                               COMBO_BOO) {
                              delta_score += 50000;
                           } else if (shot_sector == 5) {
                              // When in doubt, better catch the ball when on the
                              // sweet spot. middle
                              delta_score += 30000;
                           } else if (shot_sector % 2 == 0) {
                              delta_score += 10000;
                           }

                           time_precision = Agility() * 1000 /
                                            (Math.Abs(exact_bx) + Math.Abs(exact_by));
                           delta_score += 20000 - time_precision;

                           // Predicts where the opponent will be at hit time: the fraction of its
                           // trip to the guard point (x 0, guard_position_y) covered by shot_t,
                           // capped at 100%, blended between its current and guard positions.
                           ipos_enemy_y = opponent.y - opponent.guard_position_y;
                           guard_dist = Dist(opponent.x, ipos_enemy_y);

                           guard_time = Math.Max(1, 1000 * guard_dist / opponent.Agility());
                           guard_percent = Math.Min(100, (shot_t * 100) / guard_time);
                           ipos_enemy_x = main_prg.blend(opponent.x, 0, guard_percent);
                           ipos_enemy_y =
                               main_prg.blend(opponent.y, opponent.guard_position_y, guard_percent);

                           delta_score += EnemyCatchBallHeuristic(
                               exact_bx, exact_by, ipos_enemy_x, ipos_enemy_y,
                               shot_type, shot_sector);
                        }
                     }

                     if (delta_score > best_score) {
                        best_shot = shot;
                        best_score = delta_score;
                     }
                  }
               }
            }
         }

         // A winning shot of type 0 also has its side bits cleared, so it reads as a backshot.
         if ((best_shot & 0xF0000) == 0) {
            best_shot &= 0xFFFFF;
         }

         return ((uint)best_shot);
      }

      private bool isAnswerShotBackshot() {
         return ((answer_shot & 0xF00000u) >> 20) == 0u;
      }

      public uint GetAnswerShotType() {
         return (answer_shot & 0xF0000u) >> 16;
      }

      public uint GetAnswerShotSector() {
         return (answer_shot & 0xFF00u) >> 8;
      }

      public void SetAnswerShotSector(int sector) {
         // Replaces only bits 8-15, leaving timing index, type and side untouched.
         answer_shot = (answer_shot & 0xFFFF00FFu) | ((uint)(sector << 8));
      }

      private uint GetAnswerShotIDX() {
         return answer_shot & 0xFFu;
      }

      /// <summary>
      /// Launch angle by type (smash 355, lob 40, forehand 10), raised 20 for a BOO and 10 for a
      /// GOOD, wrapped at 360; for example, a smash BOO gives 375 % 360 = 15.
      /// </summary>
      public int GetShotAngle(int shot_quality, int shot_type) {
         int angle = (shot_type == SHOT_SMASH)  ? 355
                     : (shot_type == SHOT_LOB)  ? 40
                                                : 10;
         if (shot_quality == COMBO_BOO) {
            angle = (angle + 20) % 360;
         }
         if (shot_quality == COMBO_GOOD) {
            angle = (angle + 10) % 360;
         }

         return angle;
      }

      private int Clamp(int n, int min, int max) {
         return Math.Min(Math.Max(n, min), max);
      }

      private bool PrecomputeDefense() {
         int exact_bx, exact_by, shot_t;
         uint shot_sector, shot_type, idx;
         bool cpu_should_try_points = false;

         // Both timing tables are refilled before each search, because FindBestShot reads them by
         // index.
         main_prg.ComputeShotTimings(100, 400, ref main_prg.forehand_timings);
         main_prg.ComputeShotTimings(700, 900, ref main_prg.smash_timings);
         answer_shot = PrecomputeDefense_FindBestShot();

         if (this == main_prg.human) {
            // For the human the sector is cleared, so the target is left to be set afterwards
            // through SetAnswerShotSector.
            answer_shot &= 0xFFFF00FFu;
         }

         if (cpu_should_try_points || main_prg.is_ball_going_out) {
            // A ball going out gets type 0 (a miss) while timing, sector and side bits stay.
            answer_shot &= 0xF0FFFFu;
         }

         // NOTE: shot_type: 1 = forehand | 2 = lob | 3 = smash
         shot_type = GetAnswerShotType();
         shot_sector = GetAnswerShotSector();
         idx = GetAnswerShotIDX();

         // A miss (type 0) falls back to the forehand timings.
         shot_t = (shot_type == SHOT_SMASH) ? main_prg.smash_timings[idx]
                                            : main_prg.forehand_timings[idx];

         answer_timing = main_prg.shot_start_time + shot_t;
         exact_bx = main_prg.BallX(shot_t, idx < MAX_DEFENSE_POSITIONS / 2);
         exact_by = main_prg.BallY(shot_t, idx < MAX_DEFENSE_POSITIONS / 2);
         is_doing_backshot = isAnswerShotBackshot();
         // Moves the run target 300 to the right for a backshot and 300 to the left otherwise, so
         // the ball passes beside the player.
         exact_bx -= (shot_type == SHOT_SMASH)  ? 0
                     : is_doing_backshot ? -BACKFOREHAND_PLAYER_OFFSET
                                           : BACKFOREHAND_PLAYER_OFFSET;

         // Clamps the run target to 2700 sideways and 6200 deep.
         if (Math.Abs(exact_bx) > 2700) {
            exact_bx = Math.Sign(exact_bx) * 2700;
         }

         if (Math.Abs(exact_by) > 6200) {
            exact_by = Math.Sign(exact_by) * 6200;
         }

         if (cpu_should_try_points) {
            status = STATUS_IDLE;
         } else {
            RunTo(exact_bx, exact_by);
         }

         // Comes to the net when the hit point is within 2500 of it, or for the computer player
         // when the target sector is 1-3.
         if (Math.Abs(exact_by) < 2500 ||
             (shot_sector < 4 && shot_sector > 0 && this != main_prg.human)) {
            ComeUpToTheNet();
         }

         return true;
      }

      private void ResetGuardPosition() {
         guard_position_y = playing_side * 4000;
         is_up_to_the_net = false;
      }

      public void ComeUpToTheNet() {
         guard_position_y = 700 * playing_side;
         is_up_to_the_net = true;
      }

      private int CurrentTurn() {
         return (score + opponent.score);
      }

      public void SetStatus(int _status, long current_time) {
         status = _status;
         status_start_time = current_time;

         if (status == STATUS_SERVE) {
            // Alternates the serve side with the total points played: an even turn places the
            // server 300 toward -playing_side, an odd turn toward the other side.
            x = -playing_side * ((CurrentTurn() % 2 == 0) ? 1 : -1) *
                         BACKFOREHAND_PLAYER_OFFSET;
            y = playing_side * 4000;
            // A serve is always a smash with sector Cx.Rand(9) + 1 and timing index 0.
            answer_shot = (uint)(SHOT_SMASH << 16) | (uint)((Cx.Rand(9) + 1) << 8);
            ResetGuardPosition();
         } else if (status == STATUS_SERVE_WAIT) {
            x = -playing_side * ((CurrentTurn() % 2 == 0) ? 1 : -1) * 1000;
            y = playing_side * 4000;
            ResetGuardPosition();
         } else if (status == STATUS_ATTACKING) {
            // Returns to the guard line, halfway toward the opponent's target x when at the net,
            // otherwise to the centre.
            RunTo(is_up_to_the_net ? opponent.end_x / 2 : 0, guard_position_y);
         } else if (status == STATUS_DEFENDING_MOVING) {
            PrecomputeDefense();
         }
      }

      public void UpdatePlayerPosition(long current_time) {
         if (status != STATUS_ATTACKING &&
             status != STATUS_DEFENDING_MOVING) {
            return;
         }

         int real_time = (int)(current_time - this.status_start_time);
         int dist;

         // Movement starts only after the shot delay or the reflex delay; until then real_time is
         // clamped to 0 and the player stays at the start point.
         real_time -= (status == STATUS_ATTACKING ? shot_delay : Reflexes_delay());
         real_time = Math.Max(0, real_time);
         x = start_x + vx * real_time / 1000;
         y = start_y + vy * real_time / 1000;

         dist = Dist(end_x - x, end_y - y);

         // The distance growing since the last frame means the target was passed, so the run stops
         // where this frame left the player rather than snapping to the end point.
         if (dist > old_dist) {
            vx = 0; // Stop the player.
            vy = 0;
            SetStatus(status == STATUS_ATTACKING ? STATUS_IDLE : STATUS_DEFENDING_WAIT, current_time);
         }

         old_dist = dist;
      }

      /**
      * NOTE: The lower 16 bits are used to count the number of perfect shots. The
      * 17th, 18th and 19th bits hold the combo type.
      */
      public int GetPerfectStreak() {
         return combo & 0xFFFF;
      }

      /// <summary>
      /// A perfect following a perfect keeps the value and counts up; any other pair overwrites
      /// combo, which resets the count. For example, three perfects give PERFECT|3, and then a GOOD
      /// gives GOOD with count 0.
      /// </summary>
      public void SetCombo(int combo_type) {
         if ((combo & COMBO_PERFECT) == 0 || combo_type != COMBO_PERFECT) {
            this.combo = combo_type;
         }

         if ((combo & COMBO_PERFECT) != 0) {
            this.combo++;
         }
      }
   }  // class
}  // namespace
