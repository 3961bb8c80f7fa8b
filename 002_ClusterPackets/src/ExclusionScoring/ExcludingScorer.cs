namespace ExclusionScoring {
    using Lucene.Net.Search;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Wraps a scorer and skips every document that the exclusion iterator also holds. Scores come
    /// unchanged from the wrapped scorer. For example, hits 2, 5 and 7 with exclusion 5 yield 2 and
    /// 7.
    /// </summary>
    internal class ExcludingScorer : Lucene.Net.Search.Scorer {
        private Lucene.Net.Search.Scorer scorer;
        private Lucene.Net.Search.DocIdSetIterator exclusion;
        private int currentDoc;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExcludingScorer(Lucene.Net.Search.Scorer scorer, Lucene.Net.Search.DocIdSetIterator exclusion) : base(null) {
            // -1 means not yet positioned, and is what DocID reports before the first NextDoc or
            // Advance.
            currentDoc = -1;
            this.scorer = scorer;
            this.exclusion = exclusion;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int NextDoc() {
            if (scorer == null) {
                return currentDoc;
            }
            currentDoc = scorer.NextDoc();
            if (currentDoc == Lucene.Net.Search.DocIdSetIterator.NO_MORE_DOCS) {
                // Dropping the scorer makes later NextDoc calls return the stored NO_MORE_DOCS
                // without touching it again.
                scorer = null;
                return currentDoc;
            }
            if (exclusion == null) {
                return currentDoc;
            }
            return currentDoc = ToNonExcluded();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ToNonExcluded() {
            // Both iterators only move forward. An unstarted exclusion reports -1, so the first
            // pass always advances it up to doc.
            int excludedDoc = exclusion.DocID;
            int doc = scorer.DocID;
            while (true) {
                if (doc < excludedDoc) {
                    return doc;
                }
                if (doc > excludedDoc) {
                    if ((excludedDoc = exclusion.Advance(doc)) == Lucene.Net.Search.DocIdSetIterator.NO_MORE_DOCS) {
                        // An exhausted exclusion is dropped, so afterwards hits pass straight
                        // through.
                        exclusion = null;
                        return doc;
                    }
                    // The exclusion landed beyond doc, so doc is kept. If they are equal, control
                    // falls through to fetch the next hit.
                    if (excludedDoc > doc) {
                        return doc;
                    }
                }
                if ((doc = scorer.NextDoc()) == Lucene.Net.Search.DocIdSetIterator.NO_MORE_DOCS) {
                    scorer = null;
                    return Lucene.Net.Search.DocIdSetIterator.NO_MORE_DOCS;
                }
            }
        }

        public override int DocID {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return currentDoc;
            }
        }

        public override int Freq {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return scorer.Freq;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override long GetCost() {
            return scorer.GetCost();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override float GetScore() {
            // Valid only while positioned on a hit; after exhaustion the scorer field is null.
            return scorer.GetScore();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int Advance(int target) {
            if (scorer == null) {
                return currentDoc = Lucene.Net.Search.DocIdSetIterator.NO_MORE_DOCS;
            }
            if (exclusion == null) {
                return currentDoc = scorer.Advance(target);
            }
            // ToNonExcluded reads the new position from scorer.DocID, so this return value is only
            // checked for exhaustion.
            if (scorer.Advance(target) == Lucene.Net.Search.DocIdSetIterator.NO_MORE_DOCS) {
                scorer = null;
                return currentDoc = Lucene.Net.Search.DocIdSetIterator.NO_MORE_DOCS;
            }
            return currentDoc = ToNonExcluded();
        }
    }
}
