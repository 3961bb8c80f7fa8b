namespace OptionalScoring {
    using Lucene.Net.Search;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Iterates only the required scorer. The optional scorer adds its score where it sits on the
    /// same document and never adds hits. For example, required 1.0 and optional 0.5 on doc 4 give
    /// 1.5.
    /// </summary>
    internal class OptionalScorer : Lucene.Net.Search.Scorer {
        private Lucene.Net.Search.Scorer required;
        private Lucene.Net.Search.Scorer optional;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OptionalScorer(Lucene.Net.Search.Scorer required, Lucene.Net.Search.Scorer optional) : base(null) {
            this.required = required;
            this.optional = optional;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int NextDoc() {
            return required.NextDoc();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int Advance(int target) {
            return required.Advance(target);
        }

        public override int DocID {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return required.DocID;
            }
        }

        public override int Freq {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return required.Freq;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override long GetCost() {
            return required.GetCost();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override float GetScore() {
            int doc = required.DocID;
            float score = required.GetScore();
            if (optional == null) {
                return score;
            }
            int optionalDoc = optional.DocID;
            // The optional scorer is moved only when behind, so repeated Score calls on one
            // document do not skip it. Once exhausted it is dropped for good.
            if (optionalDoc < doc && (optionalDoc = optional.Advance(doc)) == Lucene.Net.Search.DocIdSetIterator.NO_MORE_DOCS) {
                optional = null;
                return score;
            }
            if (optionalDoc != doc) {
                return score;
            }
            return score + optional.GetScore();
        }
    }
}
