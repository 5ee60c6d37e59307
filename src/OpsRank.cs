namespace Competition
{
    /// <summary>
    /// A value paired with the rank that LockATreasure orders it by.
    /// </summary>
    public class OpsRank<TRank, TVal>
    {
        public TRank Rank;

        public TVal Val;

        public OpsRank(TRank rank, TVal val)
        {
            Rank = rank;
            Val = val;
        }
    }
}
