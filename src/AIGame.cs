/*
 * Plans moves for a computer player on a 10 by 10 game plan. GetDefinitions runs a depth-first
 * search from every treasure and records on each cell it reaches how many steps the search took to
 * get there. LockATreasure then picks the treasure with the best value per step among those that
 * both the player and its own base can reach within the remaining move count. Play walks greedily
 * toward that treasure one neighbouring cell at a time. It then retraces a greedy base-to-treasure
 * route backwards to carry the treasure home, and any failure ends it through its catch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Competition
{
    /// <summary>
    /// Step count recorded on one cell for one treasure; a cell next to the treasure gets 1.
    /// </summary>
    public class AIBonusDef
    {
        public Poklad Poklad;

        public int Steps;
    }

    /// <summary>
    /// One grid cell, holding a step count for each treasure whose search reached it.
    /// </summary>
    public class AIPole
    {
        public int X;
        public int Y;

        public List<AIBonusDef> Definitions = new List<AIBonusDef>();
    }

    public class AIGame
    {
        /// <summary>
        /// Target treasure set by LockATreasure; the step planners and ValidPole's planner mode
        /// read it, so LockATreasure must run before them.
        /// </summary>
        public Poklad locked;

        public List<AIPole> Pole = new List<AIPole>();
        /// <summary>
        /// Visited cells of the current depth-first search; GetDefinitions clears it before each
        /// treasure so every search starts fresh.
        /// </summary>
        private List<Tuple<int, int>> enumerated = new List<Tuple<int, int>>();

        public Game g;

        /// <summary>
        /// Rebuilds the 100 cells in X-major order, dropping any earlier step counts, then searches
        /// outward from each treasure on the plan.
        /// </summary>
        public void GetDefinitions()
        {
            Pole.Clear();

            for (int i = 0; i<10; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    Pole.Add(new AIPole() { X = i, Y = j });
                }
            }

            foreach(var pokl in g.Plan.OfType<Poklad>())
            {
                enumerated.Clear();
                EnumeratePole(pokl.X, pokl.Y, pokl);
            }
        }

        /// <summary>
        /// Each unvisited enterable neighbour, tried left, right, up, down, is marked, gets
        /// currSteps for pokl and is searched with one step more. Because visited cells are never
        /// entered again, a cell's count is the depth of the route by which the search first
        /// reached it.
        /// </summary>
        public void EnumeratePole(int startX, int startY, Poklad pokl, int currSteps = 1)
        {
            //levo
            enumerated.Add(new Tuple<int, int>(startX, startY));
            int x, y;
            x = startX - 1;
            y = startY;
            if (ValidPole(x, y))
            {
                // Marking before recursing keeps the deeper calls from coming back into this cell.
                enumerated.Add(new Tuple<int, int>(x, y));
                SaveDef((Pole.SingleOrDefault(t => t.X == x && t.Y == y)), pokl, currSteps);
                EnumeratePole(x, y, pokl, currSteps + 1);
            }

            //pravo
            x = startX + 1;
            y = startY;
            if (ValidPole(x, y))
            {
                enumerated.Add(new Tuple<int, int>(x, y));
                SaveDef((Pole.SingleOrDefault(t => t.X == x && t.Y == y)), pokl, currSteps);
                EnumeratePole(x, y, pokl, currSteps + 1);
            }

            //hore
            x = startX;
            y = startY - 1;
            if (ValidPole(x, y))
            {
                enumerated.Add(new Tuple<int, int>(x, y));
                SaveDef((Pole.SingleOrDefault(t => t.X == x && t.Y == y)), pokl, currSteps);
                EnumeratePole(x, y, pokl, currSteps + 1);
            }

            //dole
            x = startX;
            y = startY + 1;
            if (ValidPole(x, y))
            {
                enumerated.Add(new Tuple<int, int>(x, y));
                SaveDef((Pole.SingleOrDefault(t => t.X == x && t.Y == y)), pokl, currSteps);
                EnumeratePole(x, y, pokl, currSteps + 1);
            }
        }

        /// <summary>
        /// With suppEnumC set, the visited check is skipped and the locked treasure counts as
        /// enterable. This lets the move planner step onto the target treasure.
        /// </summary>
        private bool ValidPole(int x, int y, bool suppEnumC = false)
        {
            //ved a ne mozem uz ist
            if (x < 0 || y < 0 || x >= 10 || y >= 10)
                return false;

            //uz som tadial isiel
            if (!suppEnumC && enumerated.Any(j => j.Item1 == x && j.Item2 == y))
                return false;

            // Players are left out of the lookup, so a player never blocks a cell; SingleOrDefault
            // throws if two other objects share the cell.
            var cell = (g.Plan.Except(g.Plan.OfType<Hrac>())).SingleOrDefault(i => i.X == x && i.Y == y);

            //nedokazem sa tam dostat
            if (cell is Zed || (cell is Poklad && (!suppEnumC || cell != locked)) || cell is Zakladna && ((Zakladna)cell).Mine == false || cell is Hrac && ((Hrac)cell).Mine == false)
                return false;

            return true;
        }

        /// <summary>
        /// Keeps, per treasure, the smaller of the stored and the new step count; a first visit
        /// adds a new entry.
        /// </summary>
        public void SaveDef(AIPole aiPole, Poklad pokl, int currSteps)
        {
            var existing = aiPole.Definitions.SingleOrDefault(x => x.Poklad == pokl);

            if (existing != null)
            {
                if (existing.Steps > currSteps)
                {
                    existing.Steps = currSteps;
                }
            }
            else
            {
                aiPole.Definitions.Add(new AIBonusDef() { Poklad = pokl, Steps = currSteps });
            }
        }

        /// <summary>
        /// Any exception, including LockATreasure finding no target or a refused move, lands in the
        /// catch and shows the end message.
        /// </summary>
        public async Task Play()
        {
            try
            {
                GetDefinitions();

                LockATreasure();

                Hrac hrac = g.GetHrac();
                // A refused move or an ended game would leave the player where it is, so either ends
                // Play through its catch.
                while (hrac.X != locked.X || hrac.Y != locked.Y)
                {
                    if (!await g.Tah(GetNextStepTowardsTreasure()) || g.GameEnded)
                        throw new Exception();
                }

                // The route is planned from base to treasure, so it is reversed and each move
                // inverted: a planned P, P, D becomes N, L, L from the treasure back to the base.
                foreach(var t in GetPathToHomeFromTreasure().Reverse())
                {
                    var op = Game.TahOpt.N;
                    switch(t)
                    {
                        case Game.TahOpt.D: op = Game.TahOpt.N; break;
                        case Game.TahOpt.N: op = Game.TahOpt.D; break;
                        case Game.TahOpt.L: op = Game.TahOpt.P; break;
                        case Game.TahOpt.P: op = Game.TahOpt.L; break;
                    }
                    if (!await g.Tah(op) || g.GameEnded)
                        throw new Exception();
                }

                if (g.tahu <= 0) MessageBox.Show("Hra skon4ila");

            }
            catch { MessageBox.Show("hra skončila"); }
        }

        /// <summary>
        /// Only treasures with step counts at both the player's cell and the own base's cell count,
        /// and the two counts are summed as the cost of going there and home.
        /// </summary>
        public void LockATreasure()
        {
            var hrac = g.GetHrac();
            var bas = g.Plan.OfType<Zakladna>().SingleOrDefault(x => x.Mine);

            var fromPlayer = Pole.SingleOrDefault(x => x.X == hrac.X && x.Y == hrac.Y).Definitions;
            var fromBase = Pole.SingleOrDefault(x => x.X == bas.X && x.Y == bas.Y).Definitions;
            var inter = new List<AIBonusDef>();

            foreach(var i in fromBase)
            {
                var playerDef = fromPlayer.SingleOrDefault(x => x.Poklad == i.Poklad);
                if (playerDef != null)
                    inter.Add(new AIBonusDef() { Poklad = i.Poklad, Steps = i.Steps + playerDef.Steps });
            }

            // Treasures within g.tahu moves are ranked by integer value per step: value 50 over 10
            // steps ranks 5, value 30 over 4 ranks 7 and wins. A zero step total ranks 0, and on a
            // tie the one listed first at the base wins because the ordering is stable.
            var best = inter.Where(x => x.Steps <= g.tahu).Select(x => new OpsRank<int, AIBonusDef>(x.Steps != 0 ? x.Poklad.Hodnota / x.Steps : 0, x)).OrderByDescending(x => x.Rank).FirstOrDefault();

            if(best == null)
            {
                MessageBox.Show("Cannot find a treasure");
                // Play catches this and shows its own end message as well.
                throw new Exception();
            }

            locked = best.Val.Poklad;
        }

        /// <summary>
        /// Steps straight onto the locked treasure if it is a neighbour; otherwise onto the first
        /// neighbour holding the lowest step count for it. If no neighbour has a count, nstep is
        /// null and the dereference throws into Play's catch.
        /// </summary>
        public Game.TahOpt GetNextStepTowardsTreasure()
        {
            var hrac = g.GetHrac();
            // This overload lists enterable neighbours with the visited check off and the locked
            // treasure allowed.
            var path = EnumeratePole(hrac.X, hrac.Y);
            var inPath = path.Where(x => locked.X == x.X && locked.Y == x.Y);

            AIPole next;
            if (inPath.Count() > 0)
            {
                next = inPath.FirstOrDefault();
            }
            else
            {
                var nstep = (from x in path select x.Definitions.SingleOrDefault(y => y.Poklad == locked)).Where(x => x != null).OrderBy(x => x.Steps).FirstOrDefault();
                next = path.FirstOrDefault(x => x.Definitions.SingleOrDefault(y => y.Poklad == locked)?.Steps == nstep.Steps);
            }

            // next is an orthogonal neighbour, so exactly one branch matches; a larger Y maps to D
            // and a larger X to P.
            if (next.Y > hrac.Y) return Game.TahOpt.D;
            else if (next.Y < hrac.Y) return Game.TahOpt.N;
            else if (next.X > hrac.X) return Game.TahOpt.P;
            else if (next.X < hrac.X) return Game.TahOpt.L;

            throw new Exception();
        }

        /// <summary>
        /// Lazily walks from the own base toward the locked treasure, making the same greedy choice
        /// as GetNextStepTowardsTreasure. It yields one move per step and stops after the step onto
        /// the treasure.
        /// </summary>
        public IEnumerable<Game.TahOpt> GetPathToHomeFromTreasure()
        {
            var bas = g.Plan.OfType<Zakladna>().SingleOrDefault(x => x.Mine);
            int curX = bas.X, curY = bas.Y;

            while (true)
            {
                var path = EnumeratePole(curX, curY);
                var inPath = path.Where(x => locked.X == x.X && locked.Y == x.Y);
                
                AIPole next;
                if (inPath.Count() > 0)
                {
                    next = inPath.FirstOrDefault();
                }
                else
                {
                    var nstep = (from x in path select x.Definitions.SingleOrDefault(y => y.Poklad == locked)).Where(x => x != null).OrderBy(x => x.Steps).FirstOrDefault();
                    next = path.FirstOrDefault(x => x.Definitions.SingleOrDefault(y => y.Poklad == locked)?.Steps == nstep.Steps);
                }

                if (next.Y > curY)
                {
                    yield return Game.TahOpt.D;
                }
                if (next.Y < curY)
                {
                    yield return Game.TahOpt.N;
                }
                if (next.X >curX)
                {
                    yield return Game.TahOpt.P;
                }
                if (next.X < curX)
                {
                    yield return Game.TahOpt.L;
                }

                // Moves only the planning position; the player itself moves when Play sends the
                // yielded moves.
                curX = next.X;
                curY = next.Y;

                // Re-enumerates the lazy neighbour list; the loop ends once the step just taken
                // reached the treasure.
                if (inPath.Count() > 0) break;
            }
        }

        /// <summary>
        /// Yields the in-bounds, enterable neighbours of a cell in left, right, up, down order,
        /// checked again each time the result is enumerated.
        /// </summary>
        public IEnumerable<AIPole> EnumeratePole(int startX, int startY)
        {
            int x, y;

            //levo
            x = startX - 1;
            y = startY;
            if (ValidPole(x, y, true))
                yield return Pole.SingleOrDefault(t => t.X == x && t.Y == y);

            //pravo
            x = startX + 1;
            y = startY;
            if (ValidPole(x, y, true))
                yield return Pole.SingleOrDefault(t => t.X == x && t.Y == y);

            //hore
            x = startX;
            y = startY - 1;
            if (ValidPole(x, y, true))
                yield return Pole.SingleOrDefault(t => t.X == x && t.Y == y);

            //dole
            x = startX;
            y = startY + 1;
            if (ValidPole(x, y, true))
                yield return Pole.SingleOrDefault(t => t.X == x && t.Y == y);
        }
    }
}
