/*
 * Runs a 10x10 grid game in a window. The start button creates a Game from adresaBox's text,
 * awaits its Start and draws the board. Arrow keys and four buttons each send one move through
 * g.Tah, show a message when it returns false, then redraw. The AI path builds a fresh Game and
 * AIGame that share the same g and awaits Play. A further button advances one step toward the AI's
 * chosen treasure. Every start replaces g, so moves always go to the latest game.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Competition
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Stays null until a start button runs; the move handlers return early while it is null.
        /// </summary>
        Game g;
        /// <summary>
        /// Created up front so Button_Click can read aiGame.locked before any AI game has started;
        /// startAI replaces it.
        /// </summary>
        AIGame aiGame = new AIGame();

        public MainWindow()
        {
            InitializeComponent();
        }

        private async void startClick(object sender, RoutedEventArgs e)
        {
            g = new Game(adresaBox.Text);
            (sender as Button).Content = "začít novou hru";
            await g.Start();
            // The board is shown only after Start has been awaited, so DrawGame reads a populated
            // Plan.
            board.Visibility = Visibility.Visible;
            DrawGame();
        }

        private void DrawGame()
        {
            // Each redraw rebuilds every rectangle, so the old ones are removed first.
            gamePlac.Children.Clear();
            Rectangle r;
            for (int x = 0; x < 10; x++)
                for (int y = 0; y < 10; y++)
                {
                    r = new Rectangle();
                    // The cell size is a tenth of the canvas, e.g. a 500-wide canvas gives 50 px
                    // cells, and x = 3 gives a left edge of 150.
                    r.Width = gamePlac.Width / 10;
                    r.Height = gamePlac.Height / 10;
                    Canvas.SetLeft(r, x * r.Width);
                    Canvas.SetTop(r, y * r.Height);
                    // Players are excluded here so that a cell shared by a player and another
                    // field still shows the field; players are drawn afterwards. FirstOrDefault
                    // yields null for a cell with nothing on it.
                    Pole pole = g.Plan.Except(g.Plan.OfType<Hrac>()).FirstOrDefault(i => i.X == x && i.Y == y);

                    if (pole == null)
                    {
                        r.Fill = new SolidColorBrush(Colors.White);
                    }
                    if (pole is Zed)
                    {
                        r.Fill = new SolidColorBrush(Colors.Red);
                        gamePlac.Children.Add(r);
                    }
                    if(pole is Zakladna)
                    {
                        Zakladna z = pole as Zakladna;
                        // Mine chooses green for the own base and blue for any other.
                        r.Fill = new SolidColorBrush(z.Mine ? Colors.Green : Colors.Blue);
                        gamePlac.Children.Add(r);
                    }
                    if (pole is Poklad)
                    {
                        Poklad t = pole as Poklad;
                        // The VisualBrush paints a TextBlock, so the treasure's value appears as
                        // text stretched over an orange cell.
                        r.Fill = new VisualBrush(new TextBlock() { Text = t.Hodnota.ToString(), Background = new SolidColorBrush(Colors.Orange),  VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch });
                        gamePlac.Children.Add(r);
                    }
                }
            // Player rectangles are added after the grid, so they paint over fields at the same
            // position.
            foreach (var v in g.Plan.OfType<Hrac>())
            {
                r = new Rectangle();
                r.Width = gamePlac.Width / 10;
                r.Height = gamePlac.Height / 10;
                Canvas.SetLeft(r, v.X * r.Width);
                Canvas.SetTop(r, v.Y * r.Height);
                r.Fill = new VisualBrush(new TextBlock() { Text = "hrac", Background = new SolidColorBrush(v.Mine ? Colors.Green : Colors.Blue), VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch });
                gamePlac.Children.Add(r);
                // Only the player flagged Mine updates the two totals; without one, the previous
                // text stays.
                if (v.Mine)
                {
                    ziskanypoklad.Text = v.Celkem.ToString();
                    nesenypoklad.Text = v.Poklad.ToString();
                }

            }
            // Shown as "tahu/tahuCelkem", e.g. "3/50".
            tahu.Text = g.tahu.ToString() +"/"+ g.tahuCelkem.ToString();
        }

        private async void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Arrow keys before a game has started are ignored, as are the move buttons.
            if (g == null)
                return;
            // Other keys make no move and no redraw, but the GameEnded check below still runs.
            switch (e.Key)
            {
                case Key.Up:
                    // A false result means the move was rejected; the board is redrawn either way.
                    if (!await g.Tah(Game.TahOpt.N))
                        CantExc();
                    DrawGame();
                    break;
                case Key.Down:
                    if (!await g.Tah(Game.TahOpt.D))
                        CantExc();
                    DrawGame();
                    break;
                case Key.Left:
                    if (!await g.Tah(Game.TahOpt.L))
                        CantExc();
                    DrawGame();
                    break;
                case Key.Right:
                    if (!await g.Tah(Game.TahOpt.P))
                        CantExc();
                    DrawGame();
                    break;
            }
            // Checked after any key press, including non-arrow keys.
            if (g.GameEnded)
                MessageBox.Show(g.GameEndedText);
        }

        private void CantExc()
        {
            MessageBox.Show("Tah nelze provést");
        }



        /// <summary>
        /// The buttons mirror the arrow keys but do not check GameEnded.
        /// </summary>
        private async void PClick(object sender, RoutedEventArgs e)
        {
            if (g == null)
                return;
            if (!await g.Tah(Game.TahOpt.P))
                CantExc();
            DrawGame();
        }

        private async void DClick(object sender, RoutedEventArgs e)
        {
            if (g == null)
                return;
            if (!await g.Tah(Game.TahOpt.D))
                CantExc();
            DrawGame();
        }

        private async void LClick(object sender, RoutedEventArgs e)
        {
            if (g == null)
                return;
            if (!await g.Tah(Game.TahOpt.L))
                CantExc();
            DrawGame();
        }

        private async void NClick(object sender, RoutedEventArgs e)
        {
            if (g == null)
                return;
            if (!await g.Tah(Game.TahOpt.N))
                CantExc();
            DrawGame();
        }

        private async void startAI(object sender, RoutedEventArgs e)
        {
            board.Visibility = Visibility.Hidden;
            g = new Game(adresaBox.Text);
            (sender as Button).Content = "začít novou hru s AI";
            await g.Start();
            // A new AIGame gets the same g before Play, so both act on one game.
            aiGame = new AIGame();
            aiGame.g = g;
            await aiGame.Play();
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            // Before an AI game has chosen its treasure there is nothing to step towards.
            if (aiGame.locked == null)
                return;
            // The result of Tah is ignored here, so a rejected step shows no message.
            await g.Tah(aiGame.GetNextStepTowardsTreasure());
            DrawGame();
        }
    }
}
