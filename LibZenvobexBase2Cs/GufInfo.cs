/*
 * Collects the updates read from one update file, in read order. Only this assembly can add to it,
 * while callers see a read-only list view.
 */
using System.Collections.Generic;

namespace LibZenvobexBase2Cs {
    public class GufInfo {
        private readonly List<Update> _updates;
        public IReadOnlyList<Update> Updates => _updates;

        public GufInfo() {
            _updates = new List<Update>();
        }

        internal void AddUpdate(Update update) {
            _updates.Add(update);
        }
    }
}
