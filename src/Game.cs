/*
 * Keeps a local copy of a 10×10 board fetched over HTTP and moves this player on it. Start must
 * run first: it reads the game id, the move count, the grid and the player lines, and builds Plan,
 * which GetHrac, CanExcuteTah and Tah all read. Tah checks a move locally and sends it with the
 * id. It then either stores the end-of-game text, or updates the move count, drops cleared cells
 * and refreshes both players.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Competition
{
    public class Game
    {
        System.Net.WebClient cli;
        string baseUrl;
        /// <summary>
        /// Holds every board item except empty cells, and this includes both players, so a lookup
        /// by position can return a Hrac.
        /// </summary>
        public List<Pole> Plan;
        public bool GameEnded = false;
        public string GameEndedText = "";
        string id;
        public int tahu;
        public int tahuCelkem;

        public Game(string burl)
        {
            cli = new System.Net.WebClient();
            baseUrl = burl;
        }

        public async Task Start()
        {
            GameEnded = false;
            var resultString = await cli.DownloadStringTaskAsync(new Uri(baseUrl + "/start"));
            // Response lines are 0 id, 1 move count, 2 to 11 grid rows, 12 this player and an
            // optional 13 for the opponent; blank lines are dropped before indexing.
            var data = resultString.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            id = data[0].Trim();
            tahuCelkem=tahu = int.Parse(data[1].Trim());
            Plan = new List<Pole>();
            Plan.Add(new Hrac() { Mine = true, Celkem = 0, Poklad = 0 });
            for (int i = 2; i < 12; i++)
            {
                // Each row holds ten two-character cells, so the cell at j=6 in row i=2 gets X=3
                // and Y=0.
                for (int j = 0; j < 10 * 2; j+=2)
                {
                    string cell = data[i].Substring(j, 2);
                    switch (cell)
                    {
                        case "++":Plan.Add(new Zakladna() { Mine = true, X = j / 2, Y = i-2 });break;
                        case "--":Plan.Add(new Zakladna() { Mine = false, X = j / 2, Y = i-2 });break;
                        case "..":break;
                        case "XX":Plan.Add(new Zed() { X = j / 2, Y = i-2 });break;
                        // Any other pair is parsed as a treasure value, so "05" gives Hodnota 5; a
                        // non-numeric pair makes int.Parse throw.
                        default: Plan.Add(new Poklad() { Hodnota = int.Parse( cell), X = j / 2, Y = i-2 });break;
                    }
                }
            }
            string[] hrac = data[12].Split(' ');
            var playe = GetHrac(false);
            // Server positions are one-based, so the line "3 7 2 10" gives X=2, Y=6, Poklad=2 and
            // Celkem=10.
            playe.X = int.Parse(hrac[0]) - 1;
            playe.Y = int.Parse(hrac[1]) - 1;
            playe.Poklad = int.Parse(hrac[2]);
            playe.Celkem = int.Parse(hrac[3]);
            // The opponent's Hrac is created only the first time its line appears.
            if (data.Length == 14)
            {
                string[] opponent = data[13].Split(' ');
                playe = GetHrac(true);
                if (playe == null)
                    Plan.Add(playe = new Hrac() { Mine = false, Celkem = 0, Poklad = 0 });
                playe.X = int.Parse(opponent[0]) - 1;
                playe.Y = int.Parse(opponent[1]) - 1;
                playe.Poklad = int.Parse(opponent[2]);
                playe.Celkem = int.Parse(opponent[3]);
            }
        }

        public Hrac GetHrac(bool opp=false)
        {
            // Matching on Mine == !opp means opp=false gives this player; the result is null if no
            // player matches, and an exception if two do.
            return Plan.SingleOrDefault(x => x is Hrac && ((x as Hrac).Mine==!opp)) as Hrac;
        }

        public enum TahOpt
        {
            N,D,L,P
        }

        public bool CanExcuteTah(TahOpt opt)
        {
            var hrac = GetHrac();
            int newX = hrac.X;
            int newY = hrac.Y;
            // D and N move along Y, and P and L move along X; the enum name is also the pohyb
            // value sent by Tah.
            switch (opt)
            {
                case TahOpt.D: newY++; break;
                case TahOpt.N: newY--; break;
                case TahOpt.P: newX++; break;
                case TahOpt.L: newX--; break;
            }
            bool inarea = newX >= 0 && newX < 10 && newY >= 0 && newY < 10;
            // Only the first item at the target is checked, so an opponent Hrac found there blocks
            // the move.
            var cell = Plan.FirstOrDefault(i => i.X == newX && i.Y == newY);
            // A move is allowed when the target is on the board and is empty, this player's own
            // base or a treasure. The trailing "cell is Poklad" clause is what admits a treasure,
            // which the left side rejects as a non-null cell that is not a Zakladna.
            return inarea && (!(cell != null && (!(cell is Zakladna) || !(cell as Zakladna).Mine)) || cell is Poklad);
        }

        public async Task<bool> Tah(TahOpt opt)
        {
            // A rejected move is never sent and returns false; true means the request went out,
            // whether or not the game ended.
            if (!CanExcuteTah(opt))
                return false;
            var resultString = await cli.DownloadStringTaskAsync(new Uri(baseUrl + "/tah?id=" + id + "&pohyb=" + opt));
            var data = resultString.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // A reply shorter than ten lines ends the game, and its raw text is kept.
            if (data.Length < 10)
            {
                GameEnded = true;
                GameEndedText = resultString;
                return true;
            }
            tahu = int.Parse(data[1].Trim());
            for (int i = 2; i < 12; i++)
            {
                Pole pole = null;
                for (int j = 0; j < 10 * 2; j += 2)
                {
                    string cell = data[i].Substring(j, 2);
                    switch (cell)
                    {
                        case "++":
                        case "--":
                        case "XX":
                            break;
                        // Only cells shown as empty are applied: the non-player item there, such
                        // as a collected treasure, is removed, and all other cells keep the state
                        // Start built.
                        case "..": pole = Plan.Where(x => !(x is Hrac)).SingleOrDefault(x => x.X == j/2 && x.Y == i-2);
                            if (pole != null)
                                Plan.Remove(pole);
                            break;
                        default: break;
                    }
                }
            }
            string[] hrac = data[12].Split(' ');
            var playe = GetHrac(false);
            playe.X = int.Parse(hrac[0]) - 1;
            playe.Y = int.Parse(hrac[1]) - 1;
            playe.Poklad = int.Parse(hrac[2]);
            playe.Celkem = int.Parse(hrac[3]);
            if (data.Length == 14)
            {
                string[] opponent = data[13].Split(' ');
                playe = GetHrac(true);
                if (playe == null)
                    Plan.Add(playe = new Hrac() { Mine = false, Celkem = 0, Poklad = 0 });
                playe.X = int.Parse(opponent[0]) - 1;
                playe.Y = int.Parse(opponent[1]) - 1;
                playe.Poklad = int.Parse(opponent[2]);
                playe.Celkem = int.Parse(opponent[3]);
            }
            return true;
        }
    }
}
