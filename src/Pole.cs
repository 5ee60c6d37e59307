/*
 * Board entries placed at a grid position; subclasses add a treasure value, an owner flag, and two
 * player counters.
 */
namespace Competition
{
    public class Pole
    {
        public int X, Y;
    }

    public class Zed:Pole
    {
    }

    public class Poklad : Pole
    {
        public int Hodnota;
    }

    public class Zakladna : Pole
    {
        public bool Mine;
    }

    public class Hrac : Pole
    {
        public bool Mine;
        public int Poklad { get; set; }
        public int Celkem { get; set; }
    }
}
