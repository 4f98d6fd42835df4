/*
 * Pairs one update's info and conditions with the file path they came from, exposing them as
 * concrete types and through IGufUpdate.
 */
using GenICamFwUpdateGui.Models;

namespace LibZenvobexBase2Cs {
    public class Update : IGufUpdate {
        public Info Info { get; }
        public Condition Condition { get; }

        /// <summary>
        /// The update file this update was read from.
        /// </summary>
        public string LocationPath { get; }

        /// <summary>
        /// These explicit implementations return the same objects as the concrete properties, typed
        /// as their interfaces.
        /// </summary>
        IUpdateInfo IGufUpdate.Info => Info;
        ICondition IGufUpdate.Condition => Condition;

        internal Update(Info info, Condition condition, string locationPath) {
            Info = info;
            Condition = condition;
            LocationPath = locationPath;
        }
    }
}
