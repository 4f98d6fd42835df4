namespace LibZenvobexBase2Cs {
    /// <summary>
    /// Pairs the release entries with the device conditions of one update.
    /// </summary>
    public class Update {
        public Info Info { get; }
        public Condition Condition { get; }

        internal Update(Info info, Condition condition) {
            Info = info;
            Condition = condition;
        }
    }
}
