using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Competition;
using GameServer;
using Xunit;

namespace Competition.Tests
{
    // Each test plays against its own stand-in server (stubs/GameServer, board in map.txt).
    public class GameTests
    {
        static int FreePort()
        {
            // Port 0 lets the system pick an unused port; it is released so the Server can bind
            // it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static async Task<Game> Start(int port)
        {
            var g = new Game("http://localhost:" + port);
            await g.Start();
            return g;
        }

        static Pole At(Game g, int x, int y)
        {
            // Players are skipped because they stand on cells too: the own player is on the base
            // at (1,0).
            return g.Plan.First(i => !(i is Hrac) && i.X == x && i.Y == y);
        }

        [Fact]
        public async Task StartParsesTheBoard()
        {
            int port = FreePort();
            // Disposing the Server closes its listener, which ends its serving thread.
            using (new Server(port))
            {
                var g = await Start(port);

                Assert.IsType<Zed>(At(g, 0, 0));
                Assert.True(((Zakladna)At(g, 1, 0)).Mine);
                Assert.False(((Zakladna)At(g, 1, 1)).Mine);
                Assert.Equal(30, ((Poklad)At(g, 5, 0)).Hodnota);
                Assert.Equal(8, ((Poklad)At(g, 1, 8)).Hodnota);
                Assert.Equal(6, g.Plan.OfType<Poklad>().Count());
                Assert.Equal(new[] { 1, 0 }, new[] { g.GetHrac().X, g.GetHrac().Y });
                Assert.Equal(new[] { 1, 1 }, new[] { g.GetHrac(true).X, g.GetHrac(true).Y });
                Assert.Equal(50, g.tahu);
                Assert.Equal(50, g.tahuCelkem);
            }
        }

        [Fact]
        public async Task TreasureIsCarriedHome()
        {
            int port = FreePort();
            using (new Server(port))
            {
                var g = await Start(port);
                var hrac = g.GetHrac();

                Assert.True(await g.Tah(Game.TahOpt.P));
                Assert.True(await g.Tah(Game.TahOpt.P));
                Assert.True(await g.Tah(Game.TahOpt.D));
                // Picking up a treasure turns its cell into "..", so no Poklad is left there.
                Assert.DoesNotContain(g.Plan, i => i is Poklad && i.X == 3 && i.Y == 1);
                Assert.Equal(new[] { 3, 1, 5, 0 }, new[] { hrac.X, hrac.Y, hrac.Poklad, hrac.Celkem });

                Assert.True(await g.Tah(Game.TahOpt.N));
                Assert.True(await g.Tah(Game.TahOpt.L));
                Assert.True(await g.Tah(Game.TahOpt.L));
                // Stepping onto the own base adds the carried 5 to Celkem and empties Poklad.
                Assert.Equal(new[] { 1, 0, 0, 5 }, new[] { hrac.X, hrac.Y, hrac.Poklad, hrac.Celkem });
                // 50 moves less the six taken: three out, three back.
                Assert.Equal(44, g.tahu);
            }
        }

        [Fact]
        public async Task RefusedMovesSpendNoMove()
        {
            int port = FreePort();
            using (new Server(port))
            {
                var g = await Start(port);

                // off the board, into a wall, onto the opponent's base with the opponent on it
                Assert.False(await g.Tah(Game.TahOpt.N));
                Assert.False(await g.Tah(Game.TahOpt.L));
                // From (1,0) a step down lands on (1,1), the opponent's base, where the opponent
                // stands at the start.
                Assert.False(g.CanExcuteTah(Game.TahOpt.D));
                Assert.False(await g.Tah(Game.TahOpt.D));
                Assert.Equal(50, g.tahu);
                Assert.Equal(new[] { 1, 0 }, new[] { g.GetHrac().X, g.GetHrac().Y });
            }
        }

        [Fact]
        public async Task MoveAfterTheLastEndsTheGame()
        {
            int port = FreePort();
            using (new Server(port, 1))
            {
                var g = await Start(port);

                Assert.True(await g.Tah(Game.TahOpt.P));
                Assert.False(g.GameEnded);
                Assert.Equal(0, g.tahu);
                Assert.True(await g.Tah(Game.TahOpt.P));
                Assert.True(g.GameEnded);
                Assert.StartsWith("Konec hry", g.GameEndedText);
            }
        }

        [Fact]
        public async Task AIReachesTheLockedTreasurePastAnother()
        {
            int port = FreePort();
            using (new Server(port))
            {
                var g = await Start(port);
                var ai = new AIGame() { g = g };
                ai.GetDefinitions();
                ai.locked = g.Plan.OfType<Poklad>().Single(p => p.Hodnota == 30);
                var hrac = g.GetHrac();

                // as Play walks it; the route passes the treasure 05 below (3,0)
                for (int i = 0; i < 10 && (hrac.X != 5 || hrac.Y != 0); i++)
                    await g.Tah(ai.GetNextStepTowardsTreasure());

                Assert.Equal(new[] { 5, 0, 30 }, new[] { hrac.X, hrac.Y, hrac.Poklad });
                // Four steps, the four columns between the base at (1,0) and the treasure at
                // (5,0).
                Assert.Equal(Enumerable.Repeat(Game.TahOpt.P, 4), ai.GetPathToHomeFromTreasure());

                // the 05 at (3,1) is taken after planning: its cell now has no step counts
                await g.Tah(Game.TahOpt.L);
                await g.Tah(Game.TahOpt.L);
                Assert.True(await g.Tah(Game.TahOpt.D));
                Assert.Equal(Game.TahOpt.N, ai.GetNextStepTowardsTreasure());
                Assert.Equal(Enumerable.Repeat(Game.TahOpt.P, 4), ai.GetPathToHomeFromTreasure());
            }
        }
    }
}
